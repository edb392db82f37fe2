using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.SharePoint;
using System.Diagnostics;
using Jalvitor.OrgChart.Utils;
using OrgChartSorting;
using Versioning;

namespace OrgChartVersionUpgrade
{
    internal static class UpgradeHelper
    {
        /// <summary>
        /// One property-bag entry per config key, e.g. configKey "Main" is stored under
        /// "JalvitorOrgChartVersMain".
        /// </summary>
        private const string JalvitorOrgChartVersionKey = "JalvitorOrgChartVers{0}";

        /// <summary>
        /// Initializes the versioning
        /// </summary>
        /// <param name="configKey">key of the configuration the version upgrades are applied to</param>
        public static void EnsureUpgraded(string configKey)
        {
            // The running assembly's file version is the target, so deploying a new build is what
            // starts an upgrade.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            var fileVersion = fileVersionInfo.FileVersion;

            //get version stored in props bag
            var lastInstalledVersion = GetLastInstalledVersion(SPContext.Current.Web, configKey);

            //check versions
            bool isUpToDate = fileVersion.Equals(lastInstalledVersion, StringComparison.OrdinalIgnoreCase);
            // True when the stored version matches the assembly file version, ignoring case; then
            // nothing runs. A missing entry reads as null, which never matches.
            if (isUpToDate)
                return; //same version, do nothing

            //the site url required to open site with member access list
            string currentWebUrl = SPContext.Current.Web.Url;

            // The URL is read first because the site is reopened under the elevated identity.
            // Objects from SPContext keep the current user's rights.
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                using (SPSite site = new SPSite(currentWebUrl))
                using (SPWeb web = site.OpenWeb())
                {
                    //get required upgrades
                    IEnumerable<IUpgradeStep> upgrades = VersionSorter.GetSortedUpgradeSteps(lastInstalledVersion);

                    // With no steps to run, the assembly version is stored directly.
                    if (upgrades.Count() == 0)
                    {
                        //no upgrades required, just save new version
                        SaveLastInstalledVersion(web, configKey, fileVersion);
                    }
                    else
                    {
                        //apply pending upgrades
                        foreach (IUpgradeStep versionUpgrade in VersionSorter.GetSortedUpgradeSteps(lastInstalledVersion))
                        {
                            try
                            {
                                versionUpgrade.Upgrade(configKey);
                                // The version is stored after each step returns, so a later
                                // failure leaves the last completed step recorded.
                                SaveLastInstalledVersion(web, configKey, versionUpgrade.Version);
                            }
                            catch(Exception e)
                            {
                                Logger.LogError("Error executing version upgrade", e);
                                // Rethrown so the remaining steps are skipped and the caller sees
                                // the failure.
                                throw;
                            }
                        }
                    }
                }
            });
        }

        private static string GetLastInstalledVersion(SPWeb web, string configKey)
        {
            string key = string.Format(JalvitorOrgChartVersionKey, configKey);
            return web.Properties[key];
        }

        private static void SaveLastInstalledVersion(SPWeb web, string configKey, string newVersion)
        {
            try
            {
                web.AllowUnsafeUpdates = true;
                string key = string.Format(JalvitorOrgChartVersionKey, configKey);
                web.Properties[key] = newVersion;
                web.Properties.Update();
            }
            finally
            {
                // Reset in finally so the web is not left allowing unsafe updates if Update
                // throws.
                web.AllowUnsafeUpdates = false;
            }
        }
    }
}
