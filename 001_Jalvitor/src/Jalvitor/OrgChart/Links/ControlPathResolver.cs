using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Jalvitor.OrgChart.Links
{
    /// <summary>
    /// Turns the product's app-relative ("~/") paths into what the page needs.
    /// </summary>
    internal static class ControlPathResolver
    {
        /// <summary>
        /// The virtual path of a control template under the web application.
        /// </summary>
        public static string Resolve(string path)
        {
            return VirtualPathUtility.ToAbsolute(path);
        }

        /// <summary>
        /// The address of a page under the current web, e.g. "~/_layouts/a.aspx" in web
        /// "http://host/sites/a" gives "http://host/sites/a/_layouts/a.aspx".
        /// </summary>
        public static string ResolveUrl(string path)
        {
            return SPUtility.ConcatUrls(SPContext.Current.Web.Url, path.TrimStart('~', '/'));
        }
    }
}
