using System;
using System.Collections;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvitor.OrgChart.Tests
{
    /// <summary>
    /// A request to a site of its own on the stand-in farm, signed in as a site admin, with
    /// Server.MapPath working and the shared cache emptied.
    /// </summary>
    internal class TestSite : SimpleWorkerRequest
    {
        private static int count;
        private readonly string host;

        private TestSite(string host) : base("default.aspx", "", new StringWriter())
        {
            this.host = host;
        }

        public override string GetServerName()
        {
            return host;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return index == HeaderHost ? host : base.GetKnownRequestHeader(index);
        }

        /// <summary>
        /// Opens a new site and returns its URL.
        /// </summary>
        public static string Open(string login = "i:0#.w|example\\admin", bool isAdmin = true)
        {
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", Path.Combine(Path.GetTempPath(), "orgchart-test-app") + "/");
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            var site = new TestSite("site" + Interlocked.Increment(ref count) + ".test");
            HttpContext.Current = new HttpContext(site);
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(login), new string[0]);
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath("_layouts/15/Jalvitor.OrgChart/Licenses/"));
            Microsoft.SharePoint.SPContext.Current.Web.EnsureUser(login).IsSiteAdmin = isAdmin;
            foreach (DictionaryEntry entry in HttpRuntime.Cache)
            {
                HttpRuntime.Cache.Remove((string)entry.Key);
            }
            return Microsoft.SharePoint.SPContext.Current.Web.Url;
        }
    }
}
