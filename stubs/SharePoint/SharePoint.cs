// Stands in for SharePoint 2013's server object model (Microsoft.SharePoint): an in-memory farm of sites, webs, users and permissions.
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    /// <summary>The SharePoint context of the current HTTP request; null outside a request.</summary>
    public class SPContext
    {
        private static readonly object ItemKey = new object();

        public SPSite Site { get; private set; }

        public SPWeb Web { get; private set; }

        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                {
                    return null;
                }

                var context = http.Items[ItemKey] as SPContext;
                if (context == null)
                {
                    var site = new SPSite(http.Request.Url.ToString());
                    context = new SPContext { Site = site, Web = site.RootWeb };
                    http.Items[ItemKey] = context;
                }
                return context;
            }
        }
    }

    /// <summary>What one site (one URL authority) keeps in the farm: its single web's properties, lists and users.</summary>
    internal class SiteData
    {
        public const string SystemLogin = "SHAREPOINT\\system";

        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<SPList> Lists = new List<SPList>();
        public readonly Dictionary<string, SPUser> Users = new Dictionary<string, SPUser>(StringComparer.OrdinalIgnoreCase);
        public readonly SPWebApplication WebApplication = new SPWebApplication();
        public int LastUserId;
        public string Title;

        public SiteData(string url)
        {
            Title = new Uri(url).Host;
            Users[SystemLogin] = new SPUser(1073741823, SystemLogin, "System Account") { IsSiteAdmin = true };
        }
    }

    public class SPSite : IDisposable
    {
        private static readonly Dictionary<string, SiteData> Farm = new Dictionary<string, SiteData>(StringComparer.OrdinalIgnoreCase);
        private SPWeb rootWeb;

        /// <summary>Opens the site of the URL's authority, creating it in the farm on first use.</summary>
        public SPSite(string requestUrl)
        {
            Url = new Uri(requestUrl).GetLeftPart(UriPartial.Authority);
            lock (Farm)
            {
                if (!Farm.TryGetValue(Url, out SiteData data))
                {
                    Farm[Url] = data = new SiteData(Url);
                }
                Data = data;
            }
        }

        internal SiteData Data { get; private set; }

        public string Url { get; private set; }

        public SPWeb RootWeb
        {
            get { return rootWeb ?? (rootWeb = OpenWeb()); }
        }

        public SPWebApplication WebApplication
        {
            get { return Data.WebApplication; }
        }

        public SPUser SystemAccount
        {
            get { lock (Data.Users) { return Data.Users[SiteData.SystemLogin]; } }
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(this);
        }

        public void Dispose()
        {
            // The data lives in the farm, not in this object.
        }
    }

    public class SPWeb : IDisposable
    {
        private const SPBasePermissions ReadMask = SPBasePermissions.ViewListItems | SPBasePermissions.OpenItems
            | SPBasePermissions.ViewVersions | SPBasePermissions.ViewFormPages | SPBasePermissions.Open
            | SPBasePermissions.ViewPages | SPBasePermissions.BrowseUserInfo | SPBasePermissions.UseRemoteAPIs;

        private SPPropertyBag properties;

        internal SPWeb(SPSite site)
        {
            Site = site;
        }

        public SPSite Site { get; private set; }

        public string Url
        {
            get { return Site.Url; }
        }

        public string Title
        {
            get { return Site.Data.Title; }
            set { Site.Data.Title = value; }
        }

        /// <summary>Changes are seen by this web at once and by other webs after Update.</summary>
        public SPPropertyBag Properties
        {
            get { return properties ?? (properties = new SPPropertyBag(Site.Data.Properties)); }
        }

        public bool AllowUnsafeUpdates { get; set; }

        public SPListCollection Lists
        {
            get { return new SPListCollection(this); }
        }

        /// <summary>The request's signed-in user, or the system account when there is none.</summary>
        public SPUser CurrentUser
        {
            get
            {
                string name = HttpContext.Current?.User?.Identity?.Name;
                return string.IsNullOrEmpty(name) ? Site.SystemAccount : EnsureUser(name);
            }
        }

        public SPUser EnsureUser(string logonName)
        {
            SiteData data = Site.Data;
            lock (data.Users)
            {
                if (!data.Users.TryGetValue(logonName, out SPUser user))
                {
                    data.Users[logonName] = user = new SPUser(++data.LastUserId, logonName, logonName);
                }
                return user;
            }
        }

        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            SPBasePermissions granted = CurrentUser.IsSiteAdmin ? SPBasePermissions.FullMask : ReadMask;
            return (granted & permissionMask) == permissionMask;
        }

        public void Dispose()
        {
            // Saved data lives in the farm; unsaved property changes go with this object.
        }
    }

    public class SPPropertyBag
    {
        private readonly Dictionary<string, string> stored;
        private readonly Dictionary<string, string> changed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal SPPropertyBag(Dictionary<string, string> stored)
        {
            this.stored = stored;
        }

        public string this[string key]
        {
            get
            {
                if (changed.TryGetValue(key, out string value))
                {
                    return value;
                }
                lock (stored)
                {
                    return stored.TryGetValue(key, out value) ? value : null;
                }
            }
            set { changed[key] = value; }
        }

        public void Update()
        {
            lock (stored)
            {
                foreach (KeyValuePair<string, string> pair in changed)
                {
                    stored[pair.Key] = pair.Value;
                }
            }
            changed.Clear();
        }
    }

    public class SPUser
    {
        internal SPUser(int id, string loginName, string name)
        {
            ID = id;
            LoginName = loginName;
            Name = name;
            Email = string.Empty;
        }

        public int ID { get; private set; }

        public string LoginName { get; private set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool IsSiteAdmin { get; set; }
    }

    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0x0,
        ViewListItems = 0x1,
        AddListItems = 0x2,
        EditListItems = 0x4,
        DeleteListItems = 0x8,
        ApproveItems = 0x10,
        OpenItems = 0x20,
        ViewVersions = 0x40,
        DeleteVersions = 0x80,
        ManageLists = 0x800,
        ViewFormPages = 0x1000,
        Open = 0x10000,
        ViewPages = 0x20000,
        AddAndCustomizePages = 0x40000,
        ManagePermissions = 0x2000000,
        BrowseDirectories = 0x4000000,
        BrowseUserInfo = 0x8000000,
        ManageWeb = 0x40000000,
        UseRemoteAPIs = 0x2000000000,
        FullMask = 0x7FFFFFFFFFFFFFFF
    }

    public sealed class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>Runs the code at once; this farm has no identities to switch.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    /// <summary>The service context of a site, through which its user profile store is reached.</summary>
    public class SPServiceContext
    {
        private SPServiceContext(string siteUrl)
        {
            SiteUrl = siteUrl;
        }

        internal string SiteUrl { get; private set; }

        public static SPServiceContext GetContext(SPSite site)
        {
            return new SPServiceContext(site.Url);
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        public static string ConcatUrls(string firstPart, string secondPart)
        {
            return firstPart.TrimEnd('/') + "/" + secondPart.TrimStart('/');
        }
    }
}
