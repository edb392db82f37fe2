/*
 * Exposes one application-wide Guid, parsed from a decoded string.
 */
using System;

namespace Identifiers
{
    internal class SharedIdentifiers
    {
        public static Guid AppGuid = new Guid(Jalvitor.OrgChart.Resources2.NativeMemoryHelper.DecodePayloadString(3330));
    }
}
