/*
 * Plain data classes, one per static-data table, each filled by BaseEntity through reflection.
 * BaseEntity cuts the last two characters off the class name to pick the table, so CropVo reads
 * Crop and ItemVo reads Item. Each JSON key of a record is matched to a public instance field
 * declared on the class with exactly that name; keys with no field are logged and skipped, and
 * fields with no key keep 0 or null. Once list has been built, GetNew(id) returns the cached,
 * shared object for that id.
 */
using UnityEngine;
using LitJson;
using libs.core;
using libs.util;

#region VO

namespace entity
{
    /// <summary>
    /// Renaming the class changes the table it loads, and the name must keep a two-character suffix
    /// such as Vo.
    /// </summary>
    public class CropVo : BaseEntity<CropVo>
    {
        /// <summary>
        /// Int fields are set by calling int.Parse on the JSON value's text, so text such as 1.5
        /// throws and no object is returned for that record.
        /// </summary>
        public int id;
        public string name;
        public int unlock;
        /// <summary>
        /// String fields accept any JSON value: a non-string value only logs a warning and is
        /// stored as its text.
        /// </summary>
        public string shape1;
        public string shape2;
        public string shape3;
        public string shape4;
        public int time1;
        public int time2;
        public int time3;
        public int time4;
        public int hatime;
        public int hstime;
        public int price;
        public int sx;
        public int sy;
        public int itemId1;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Fields are matched to JSON keys case-sensitively, so lableId is filled only by a key spelled
    /// exactly lableId.
    /// </summary>
    public class ItemVo : BaseEntity<ItemVo>
    {
        public int id;
        public string name;
        public int typeId;
        public int lableId;
        public string icon;
        public int unlock;
        public int pileup;
        public int sell;
        public int stime;
        public int ctime;
        public int exp;
        public int diamond;
        public int buildId;
        public int effectId;
        /// <summary>
        /// Each useItem/useNum pair is a separate field filled from its own key; a pair missing
        /// from the record stays 0.
        /// </summary>
        public int useItem1;
        public int useNum1;
        public int useItem2;
        public int useNum2;
        public int useItem3;
        public int useNum3;
        public int useItem4;
        public int useNum4;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Numbered fields such as build1 and item1 are independent keys, not an array.
    /// </summary>
    public class LevelVo : BaseEntity<LevelVo>
    {
        public int id;
        public int level;
        public int exp;
        public int happly;
        public int diamond;
        public int gold;
        /// <summary>
        /// The only array field: its JSON value must be an array, converted element by element to
        /// strings, e.g. ["a","b"] gives a two-element array. A JSON object here leaves it null
        /// with a warning, and a scalar throws because string[] has no static Parse.
        /// </summary>
        public string[] reward;
        public int build1;
        public int build2;
        public int item1;
        public int item2;
        public int item3;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// otime is kept as raw text while etime must hold integer text.
    /// </summary>
    public class LotlabelVo : BaseEntity<LotlabelVo>
    {
        public int id;
        public string name;
        public int luckTotal;
        public string otime;
        public int etime;
        public int bind;
        public int priceType;
        public int price;
        public int numPriceType;
        public int numPrice;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Every field is an int, so each value in the record must parse with int.Parse.
    /// </summary>
    public class LotteryVo : BaseEntity<LotteryVo>
    {
        public int id;
        public int labelId;
        public int typeId;
        public string itemName;
        public int itemId;
        public int itemNum;
        public int odds;
        public int luckodds;
        public int needMoney;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Reads the table named Mapactive.
    /// </summary>
    public class MapactiveVo : BaseEntity<MapactiveVo>
    {
        public int id;
        public int type;
        public int x;
        public int y;
        public int refresh;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// text accepts any JSON value and stores its text.
    /// </summary>
    public class MsgVo : BaseEntity<MsgVo>
    {
        public int id;
        public int type;
        public string text;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Reads the table named Openqueue; id and price must be integer text.
    /// </summary>
    public class OpenqueueVo : BaseEntity<OpenqueueVo>
    {
        public int id;
        public int price;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// The five exp/gold pairs are separate keys; any pair absent from the record stays 0.
    /// </summary>
    public class OrderVo : BaseEntity<OrderVo>
    {
        public int id;
        public int unlock;
        public int uplock;
        public int itemId;
        public int exp1;
        public int gold1;
        public int exp2;
        public int gold2;
        public int exp3;
        public int gold3;
        public int exp4;
        public int gold4;
        public int exp5;
        public int gold5;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// sdate and edate are stored as plain strings; nothing here parses them as dates.
    /// </summary>
    public class PayVo : BaseEntity<PayVo>
    {
        public int id;
        public string name;
        public int money;
        public int getPriceType;
        public int getPrice;
        public int giveType;
        public int giveNum;
        public int firstDouble;
        public int isRecommend;
        public int isLimit;
        public string sdate;
        public string edate;
        public string icon;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Reads the table named Role; icon is stored as text.
    /// </summary>
    public class RoleVo : BaseEntity<RoleVo>
    {
        public int id;
        public string name;
        public int typeId;
        public int unlock;
        public int havemax;
        public string icon;
        public int taskExp;
        public int taskGold;
        public int sellExp;
        public int sellGold;
        public int yieldExp;
        public int yieldTime;
    }
}
#endregion

#region VO

namespace entity
{
    public class RolepriceVo : BaseEntity<RolepriceVo>
    {
        public int id;
        public int num;
        public int inctype;
        public int money;
    }
}
#endregion

#region VO

namespace entity
{
    public class SignVo : BaseEntity<SignVo>
    {
        public int id;
        public int day;
        public int type;
        public int rewardId;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// otime is a string field, unlike the int fields around it.
    /// </summary>
    public class StoreVo : BaseEntity<StoreVo>
    {
        public int id;
        public string name;
        public int typeId;
        public int itemId;
        public int lableId;
        public int order;
        public int priceType;
        public int price;
        public string otime;
        public int sustain;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// Reads the table named Storetype.
    /// </summary>
    public class StoretypeVo : BaseEntity<StoretypeVo>
    {
        public int id;
        public string name;
        public string icon;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// desc accepts any JSON value and is stored as its text.
    /// </summary>
    public class TaskVo : BaseEntity<TaskVo>
    {
        public int id;
        public string name;
        public string desc;
        public int level;
        public int require;
        public int type;
        public int target;
        public int args1;
        public int args2;
        public int exp;
        public int gold;
        public int diamond;
        public int itemId;
    }
}
#endregion

#region VO

namespace entity
{
    /// <summary>
    /// All fields except desc are ints, so their values must be integer text.
    /// </summary>
    public class VipVo : BaseEntity<VipVo>
    {
        public int id;
        public int level;
        public int money;
        public string desc;
        public int itemId;
        public int itemNum;
        public int helper;
        public int anchor;
        public int farmSpeed;
        public int buildSpeed;
        public int workSpeed;
        public int farmOutput;
        public int workOutput;
    }
}
#endregion
