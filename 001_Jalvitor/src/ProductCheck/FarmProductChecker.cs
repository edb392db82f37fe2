/*
 * Decides whether the current site runs on an on-premises farm or on SharePoint Online. It looks
 * for any of four listed product IDs among the farm's installed products, reopening the current
 * site with elevated privileges to reach the farm.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;

namespace ProductCheck
{
    internal static partial class FarmProductChecker
    {
        /// <summary>
        /// Each is compared as text with every farm product GUID, and a match on any one marks the
        /// farm on-premises.
        /// </summary>
        private const string FarmToken = "B7D84C2B-0754-49E4-B7BE-7EE321DCE0A9";
        private const string OfficeSearchToken = "C5D855EE-F32B-4A1C-97A8-F0A28CE02F9C";
        private const string SharePointServerToken = "3FDFBCC8-B3E4-4482-91FA-122C6432805C";
        private const string SharePointFoundationToken = "D5595F62-449B-4061-B0B2-0CBAD410BB51";

        public static ProductLevel GetProductLevel()
        {
            // Online is the fallback and stays the result when none of the listed products is
            // found.
            ProductLevel result = ProductLevel.Online;
            // The URL is read before elevating so that the SPSite is created inside the elevated
            // delegate.
            string siteUrl = SPContext.Current.Site.Url;

            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (SPSite site = new SPSite(siteUrl))
                {
                    SPFarm farm = site.WebApplication.Farm;
                    foreach (Guid productId in farm.Products)
                    {
                        string product = productId.ToString();
                        // The comparison ignores case. Once a match sets OnPremises, later
                        // products cannot change it back.
                        if (product.Equals(FarmToken, StringComparison.CurrentCultureIgnoreCase)
                            || product.Equals(OfficeSearchToken, StringComparison.CurrentCultureIgnoreCase)
                            || product.Equals(SharePointServerToken, StringComparison.CurrentCultureIgnoreCase)
                            || product.Equals(SharePointFoundationToken, StringComparison.CurrentCultureIgnoreCase))
                        {
                            result = ProductLevel.OnPremises;
                        }
                    }
                }
            });

            return result;
        }
    }
}
