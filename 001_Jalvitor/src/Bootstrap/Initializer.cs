using System.Runtime.CompilerServices;
using Jalvitor.OrgChart.Utils;

namespace Bootstrap
{
    /// <summary>
    /// Part 001's startup hook: validates the licence before anything else runs.
    /// </summary>
    internal static class Initializer
    {
        public static void Start()
        {
            // License's static constructor validates it through its licence provider, once per process.
            RuntimeHelpers.RunClassConstructor(typeof(License).TypeHandle);
        }
    }
}
