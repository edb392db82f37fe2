/*
 * String helpers for login names and case-insensitive containment checks.
 */
using System;
using System.Linq;

namespace StringExtensions
{
    internal static class StringExtensions2
    {
        public static string LastSegment(this string login)
        {
            // Returns the text after the last pipe, so "a|b|c" gives "c". With no pipe, the whole
            // string is returned.
            return login.Split(new[] { '|' }).Last();
        }

        public static bool ContainsIgnoreCase(this string str, string compareString)
        {
            if (str == null)
            {
                return false;
            }
            // A null str gives false, but a null compareString throws.
            return str.ToLower().Contains(compareString.ToLower());
        }
    }
}
