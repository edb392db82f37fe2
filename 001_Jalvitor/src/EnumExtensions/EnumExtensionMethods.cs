/*
 * Tests whether all bits of one enum value are set in another of the same type.
 */
using System;

namespace EnumExtensions
{
    static class EnumExtensionMethods
    {
        public static Boolean IsFlagSet(this System.Enum e, System.Enum x)
        {
            if(e.GetType() != x.GetType())
            {
                throw new ArgumentException(Jalvitor.OrgChart.Resources2.NativeMemoryHelper.DecodePayloadString(2426));
            }
            var ei = Convert.ToUInt64(x);
            var ef = Convert.ToUInt64(e);
            // Zero flag: ei=0 always matches.
            return(ef & ei) == ei;
        }
    }
}
