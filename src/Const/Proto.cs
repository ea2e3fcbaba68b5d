/*
 * Protocol numbers as named constants, each held as an int under an N name or as a string under an
 * S name.
 */
namespace Const
{
    public struct Proto
    {
        public const int N9001 = 9001;
        public const int N9004 = 9004;
        public const int N9006 = 9006;
        public const int N9007 = 9007;
        public const int N9010 = 9010;
        public const string S9001 = "9001";
        public const string S9003 = "9003";
    }
}
