using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Jalvitor.OrgChart.Utils;
using ProtectionHost;
using Xunit;

namespace Jalvitor.OrgChart.Tests
{
    [Collection("Licence")]
    public class LicenseTests
    {
        /// <summary>
        /// Runs the body in a request whose Server.MapPath works, with the trial's first day set
        /// (no record when null), and puts the old record back after.
        /// </summary>
        private static void WithTrial(DateTime? firstDay, Action<string> body)
        {
            string record = LicenseStore.RecordPath;
            string saved = File.Exists(record) ? File.ReadAllText(record) : null;
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", Path.Combine(Path.GetTempPath(), "orgchart-licence-app") + "/");
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            string licenses = HttpContext.Current.Server.MapPath("_layouts/15/Jalvitor.OrgChart/Licenses/");
            Directory.CreateDirectory(licenses);
            Directory.CreateDirectory(Path.GetDirectoryName(record));
            try
            {
                File.Delete(record);
                if (firstDay != null)
                {
                    File.WriteAllText(record, firstDay.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                body(licenses);
            }
            finally
            {
                HttpContext.Current = null;
                if (saved == null)
                {
                    File.Delete(record);
                }
                else
                {
                    File.WriteAllText(record, saved);
                }
            }
        }

        [Fact]
        public void FreshTrialIsValidWithItsDays()
        {
            WithTrial(null, licenses =>
            {
                var info = LicenseManager.LicenseInfo;
                Assert.True(info.IsValid);
                Assert.True(info.IsTrial);
                Assert.Equal(30, info.RemainingDays);
                LicenseManager.ThrowIfIsInvalid();
            });
        }

        [Fact]
        public void TrialPastItsDaysIsInvalid()
        {
            WithTrial(DateTime.Today.AddDays(-31), licenses =>
            {
                Assert.False(LicenseManager.LicenseInfo.IsValid);
                foreach (var type in new[] { Configuration.DataProviderType.SPList, Configuration.DataProviderType.SPProfiles })
                {
                    var provider = DataProviders.DataProviderFactory.Create(new Configuration.OrgChartConfiguration { DataProviderType = type });
                    Assert.Equal("License is invalid", Assert.Throws<Exception>(() => provider.GetPersons(true)).Message);
                    Assert.Equal("License is invalid", Assert.Throws<Exception>(() => provider.FindEmployeesInDataSource("carter")).Message);
                }
            });
        }

        [Fact]
        public void LicenceFileIsRefused()
        {
            WithTrial(DateTime.Today.AddDays(-5), licenses =>
            {
                string file = Path.Combine(licenses, "test.lic");
                File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
                try
                {
                    var info = LicenseManager.LicenseInfo;
                    Assert.Equal(LicenseType.Trial, info.Type);
                    Assert.Equal(25, info.RemainingDays);
                    Assert.Equal(LicenseStatus.LicenseHandler.Trial, LicenseStore.GetCurrent().GetState());
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }
    }
}
