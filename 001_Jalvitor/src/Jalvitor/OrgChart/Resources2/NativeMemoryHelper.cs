// Stand-in for the reader of the strings the shipped build hid: that payload is not in these sources, so nothing is decoded.
namespace Jalvitor.OrgChart.Resources2
{
    internal static class NativeMemoryHelper
    {
        /// <summary>
        /// A placeholder made from the id alone: distinct for each id and free of braces.
        /// </summary>
        public static string DecodePayloadString(int id)
        {
            return "hidden-" + id;
        }

        /// <summary>
        /// There is no payload here to disagree, so every header check passes.
        /// </summary>
        public static bool VerifyPayloadHeader(int id)
        {
            return true;
        }
    }
}
