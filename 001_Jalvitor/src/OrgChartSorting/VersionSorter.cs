using Microsoft.SharePoint;
using Jalvitor.OrgChart.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using OrgChartCollapse;
using Versioning;

namespace OrgChartSorting
{
    internal static class VersionSorter
    {
        public static IOrderedEnumerable<IVersionedResult> GetSortedUpgradeSteps(string version)
        {
            List<IVersionedResult> availileUpgrades = new List<IVersionedResult>();

            // Every registered step is returned; add new upgrade steps here.
            availileUpgrades.Add(new OrgChartCollapseConfigurator()); //create upgarde class
          
            // Steps run in ascending ResultVersion compared as strings, not numerically, so "10.0"
            // sorts before "9.0".
            return availileUpgrades.OrderBy(x => x.ResultVersion);
        }
    }
}
