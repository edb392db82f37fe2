using System;
using System.Linq;
using StringExtensions;
using Jalvitor.OrgChart.Resources2;

namespace Filtering
{
    internal class FilterMatcher
    {
        public static bool Matches(string value, string filter)
        {
            if (filter.Contains(NativeMemoryHelper.DecodePayloadString(3406)))
            {
                return !String.IsNullOrEmpty(value);
            }
            else
            {
                if (String.IsNullOrEmpty(value)) return true;

                var s1 = filter.IndexOf('\'');
                var s2 = filter.LastIndexOf('\'');

                var imgDate = filter.Substring(s1 + 1, s2 - s1 - 1);

                return StringExtensions2.ContainsIgnoreCase(value, imgDate);
            }
        }
    }
}
