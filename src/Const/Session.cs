namespace Const
{
    /// <summary>
    /// All fields start at -1 until assigned. Recv.time_save saves only while userId equals viewId.
    /// </summary>
    public struct Session
    {
        /// <summary>
        /// 玩家等级
        /// </summary>
        public static int level = -1;
        /// <summary>
        /// 玩家编号
        /// </summary>
        public static int userId = -1;
        /// <summary>
        /// 好友编号
        /// </summary>
        public static int viewId = -1;
    }
}
