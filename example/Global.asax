<%@ Application Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Security.Principal" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration.AccessControl" %>
<%@ Import Namespace="Microsoft.Office.Server.UserProfiles" %>
<script runat="server">
    // The host's part: SharePoint signs the user in and holds the user profiles before the product's code runs.
    const string DemoUser = "i:0#.w|example\\admin";
    static readonly HashSet<string> SeededSites = new HashSet<string>();

    // An on-premises farm: SharePoint Server is among its installed products.
    void Application_Start(object sender, EventArgs e)
    {
        SPFarm.Local.Products.Add(new Guid("3FDFBCC8-B3E4-4482-91FA-122C6432805C"));
    }

    // A site is the URL's authority, known at the first request to it: fill its profiles and make the demo user its admin.
    void Application_BeginRequest(object sender, EventArgs e)
    {
        string siteUrl = Request.Url.GetLeftPart(UriPartial.Authority);
        lock (SeededSites)
        {
            if (!SeededSites.Add(siteUrl))
            {
                return;
            }
            using (var site = new SPSite(siteUrl))
            {
                site.RootWeb.EnsureUser(DemoUser).IsSiteAdmin = true;
                // The User Profile Service's proxy in the web application's group, the demo user one of its administrators.
                var userProfileService = new SPServiceApplication("User Profile Service Application");
                userProfileService.GetAdministrationAccessControl().SetAccessRule(DemoUser, SPCentralAdministrationRights.ViewPage);
                site.WebApplication.ServiceApplicationProxyGroup.Proxies.Add(new SPServiceApplicationProxy(userProfileService.Name, "User Profile Service Application Proxy", userProfileService));
                var profiles = new UserProfileManager(SPServiceContext.GetContext(site));
                // profiles.txt: a header of profile property names, then one profile a line, values split by '|'.
                string[] lines = File.ReadAllLines(Server.MapPath("~/App_Data/profiles.txt")).Where(l => l.Trim().Length > 0).ToArray();
                string[] names = lines[0].Split('|');
                foreach (string[] values in lines.Skip(1).Select(l => l.Split('|')))
                {
                    UserProfile profile = profiles.CreateUserProfile(values[0]);
                    for (int i = 1; i < names.Length && i < values.Length; i++)
                    {
                        if (values[i].Length > 0)
                        {
                            profile[names[i]].Value = values[i];
                        }
                    }
                    profile.Commit();
                }
            }
        }
    }

    void Application_AuthenticateRequest(object sender, EventArgs e)
    {
        Context.User = new GenericPrincipal(new GenericIdentity(DemoUser), new string[0]);
    }
</script>
