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
        public static IOrderedEnumerable<IUpgradeStep> GetSortedUpgradeSteps(string version)
        {
            List<IUpgradeStep> availableUpgrades = new List<IUpgradeStep>();

            // Add new upgrade steps here; those not above the installed version (null: none yet) are left out.
            availableUpgrades.Add(new OrgChartCollapseConfigurator()); // the upgrade step classes
          
            // Steps run in ascending Version compared as strings, not numerically, so "10.0"
            // sorts before "9.0"; the installed version is compared the same way.
            return availableUpgrades.Where(x => version == null || string.Compare(x.Version, version) > 0).OrderBy(x => x.Version);
        }
    }
}
