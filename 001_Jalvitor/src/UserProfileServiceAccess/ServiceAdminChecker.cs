/*
 * Decides whether a login holds the ViewPage central-administration right on the service
 * application whose name is in the constant, as seen from the current site's web application.
 * UserHasCentralAdminRight gets the application through GetServiceApplication, then scans that
 * application's administration access-control entries for one matching the user that grants the
 * right. GetServiceApplication logs any lookup failure and returns null, which makes the check
 * return false.
 */
namespace UserProfileServiceAccess {
    using System;
    using System.Linq;
    using System.Reflection;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.Administration.AccessControl;
    using Jalvitor.OrgChart.Utils;
    using StringExtensions;
    using EnumExtensions;

    class ServiceAdminChecker {
        const string ServiceApplicationName = "User Profile Service Application";
        const string ServiceApplicationId = "72057594037927937";

        public static bool UserHasCentralAdminRight(string userLogin) {
            SPServiceApplication serviceApplication = GetServiceApplication(ServiceApplicationName);
            if (serviceApplication == null) {
                return false;
            }

            SPCentralAdministrationSecurity security = serviceApplication.GetAdministrationAccessControl();
            var acl = security.ToAcl();

            SPCentralAdministrationRights requiredRight = GetRequiredRight();
            // The loop returns true at the first entry whose principal matches the user and whose
            // grant mask includes the required right. A matching entry without the right does not
            // end the search, and no match at all gives false.
            foreach (var ace in acl) {
                var principalName = StringExtensions2.LastSegment(ace.PrincipalName);
                var userName = StringExtensions2.LastSegment(userLogin);
                // Both sides are cut with LastSegment before a case-insensitive ordinal
                // comparison.
                var isSameUser = principalName.Equals(userName, StringComparison.OrdinalIgnoreCase);
                var hasRight = EnumExtensionMethods.IsFlagSet(ace.GrantRightsMask, requiredRight);

                if (isSameUser) {
                    if (hasRight) {
                        return true;
                    }

                }
            }


            return false;
        }

        private static SPCentralAdministrationRights GetRequiredRight() {
            // The right is parsed from its name on every call and yields the same value as the
            // ViewPage member.
            return (SPCentralAdministrationRights)Enum.Parse(typeof(SPCentralAdministrationRights), "ViewPage");
        }

        private static SPServiceApplication GetServiceApplication(string name) {
            try {
                var proxies = Microsoft.SharePoint.SPContext.Current.Site.WebApplication.ServiceApplicationProxyGroup.Proxies;
                // Proxy names are compared ordinally and case-sensitively, unlike the user
                // comparison above.
                var matchingProxies = proxies.Where(x => x.Name.Equals(name));
                var proxyCount = matchingProxies.Count();
                if (proxyCount == 0) {
                    Logger.LogError(string.Format("Service application '{0}' not found.", name));
                    return null;
                } else if (proxyCount > 1) {
                    Logger.LogWarning(string.Format("There are multiple service application proxies tied to this web application with name '{0}'. Registry SPServiceApplicationProxy.Instance returned. ", matchingProxies.First().Name));
                }
                // When several proxies share the name, the first in collection order is used.
                var proxy = matchingProxies.First();

                var type = proxy.GetType();
                // If no such method exists, GetMethod returns null, and the Invoke call then
                // throws. The catch below turns that into a logged error and a null result.
                MethodInfo method = type.GetMethod("Instance", BindingFlags.NonPublic | BindingFlags.Instance);
                var application = (SPServiceApplication)method.Invoke(proxy, null);
                return application;
            }
            catch (Exception exc) {
                Logger.LogError(string.Format("Error occured while getting list of service applications with name '{0}'.", name), exc);
                return null;
            }
        }
    }
}
