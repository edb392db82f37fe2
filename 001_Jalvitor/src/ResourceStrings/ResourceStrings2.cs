/*
 * Six public static string fields, mutable, that stay null until something assigns them.
 */
namespace ResourceStrings
{
    internal static class ResourceStrings2
    {
        public static string LookupText1;
        public static string LookupText2;
        public static string LookupText3;
        public static string LookupText4;
        public static string LookupText5;
        public static string LookupText6;
    }
}
