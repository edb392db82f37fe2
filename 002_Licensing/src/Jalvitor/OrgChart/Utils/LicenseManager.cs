namespace Jalvitor.OrgChart.Utils
{
    using System;
    using System.Security.Cryptography;
    using System.Web;
    using System.IO;
    using Microsoft.SharePoint;
    using System.Runtime.Serialization.Json;
    using ProtectionHost;
    using LicenseStatus;

    public static class LicenseManager
    {
        public static License LicenseInfo
        {
            get
            {
                var result = new License();

                if (LicenseStore.GetCurrent().GetState() == LicenseHandler.Valid)
                {
                    result.Type = LicenseType.Production;
                    return result;
                }

                //Check production licenses
                var licenses = Directory.GetFiles(HttpContext.Current.Server.MapPath("~/_layouts/15/Jalvitor.OrgChart/Licenses/"), "*.lic");
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    foreach (var license in licenses)
                    {
                        LicenseStore.LoadLicense(license);

                        if (LicenseStore.GetCurrent().GetState() == LicenseHandler.Valid) break;
                    }
                });

                if (LicenseStore.GetCurrent().GetState() == LicenseHandler.Valid)
                {
                    result.Type = LicenseType.Production;
                    return result;
                }

                //Check trial license
                if (LicenseStore.GetCurrent().GetState() == LicenseHandler.Development || LicenseStore.GetCurrent().GetState() == LicenseHandler.Trial)
                {
                    result = new License();
                    result.Type = LicenseType.Trial;
                    result.RemainingDays = LicenseStore.GetCurrent().ExpirationDays - LicenseStore.GetCurrent().GetTotalDays();
                    return result;
                }

                throw new Exception("Something went totally wrong. There's no license at all");
            }
        }

        public static void ThrowIfIsInvalid()
        {
            if (LicenseInfo.IsValid == false)
            {
                var message = "License is invalid";
                Logger.LogError(message);

                throw new Exception(message);
            }
        }
    }
}
