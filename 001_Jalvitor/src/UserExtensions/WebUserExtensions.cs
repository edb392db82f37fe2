using Microsoft.SharePoint;
using SharePointExtensions;
using StringExtensions;
using System.Web;

namespace UserExtensions
{
    internal static class WebUserExtensions
    {
        /// <summary>
        /// Uses to get the correct login depending on the current user
        /// </summary>
        /// <param name="web">Specifies the web.</param>
        public static string GetCurrentUserLogin(this SPWeb web)
        {
            if (SPContext.Current.Web.CurrentUser.ID == SPContext.Current.Web.Site.SystemAccount.ID)
            {
                return System.Web.HttpContext.Current.User.Identity.Name.LastSegment();


            }
            else
            {
                return UserLoginExtensions.GetNormalizedLoginName(SPContext.Current.Web.CurrentUser);
            }

        }
    }
}
