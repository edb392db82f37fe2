/*
 * Decides whether a value passes a text filter: a filter containing a decoded marker accepts any
 * non-empty value, and any other filter accepts empty values or values containing its quoted text.
 */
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

                var firstQuote = filter.IndexOf('\'');
                var lastQuote = filter.LastIndexOf('\'');

                // Takes the text between the outermost single quotes; for example, "Name eq 'ab'"
                // yields ab.
                var quotedValue = filter.Substring(firstQuote + 1, lastQuote - firstQuote - 1);

                return StringExtensions2.ContainsIgnoreCase(value, quotedValue);
            }
        }
    }
}
