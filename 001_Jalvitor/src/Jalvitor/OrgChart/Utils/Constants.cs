using Jalvitor.OrgChart.Configuration;

namespace Jalvitor.OrgChart.Utils
{
    internal static class Constants
    {
        /// <summary>
        /// The org chart fields that hold a person's id and the id of their manager.
        /// </summary>
        internal static class OrgChartFields
        {
            public const string Id = FieldConstants.Login;
            public const string ParentId = FieldConstants.Manager;
        }
    }
}
