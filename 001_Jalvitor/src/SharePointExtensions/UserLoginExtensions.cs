/*
 * Returns an SPUser's login name reduced to whatever StringExtensions2.LastSegment yields for it.
 */
using Microsoft.SharePoint;
using StringExtensions;

namespace SharePointExtensions
{
    internal static class UserLoginExtensions
    {
        public static string GetNormalizedLoginName(this SPUser spUser)
        {
            return StringExtensions2.LastSegment(spUser.LoginName);
        }
    }
}
