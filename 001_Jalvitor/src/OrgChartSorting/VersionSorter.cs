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

            // Add new upgrade steps here; those not above the installed version (null: none yet) are left out.
            availileUpgrades.Add(new OrgChartCollapseConfigurator()); //create upgarde class
          
            // Steps run in ascending ResultVersion compared as strings, not numerically, so "10.0"
            // sorts before "9.0"; the installed version is compared the same way.
            return availileUpgrades.Where(x => version == null || string.Compare(x.ResultVersion, version) > 0).OrderBy(x => x.ResultVersion);
        }
    }
}
