using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using Microsoft.SharePoint;
using OrgChartCaching;
using OrgChartVersionUpgrade;
using Xunit;

namespace Jalvitor.OrgChart.Tests
{
    [Collection("Licence")]
    public class RulesTests
    {
        [Fact]
        public void FieldsWithAMaskMustHoldItsQuotedTextAndOthersAreValid()
        {
            var email = new FieldMapping { OrgChartFieldName = FieldConstants.Email, ValidationMask = "contains '@'", ValidationMessageTemplate = "Id must hold @" };
            var item = new OrgChartItem();
            item.FieldValues.Add(new OrgChartFieldValue { FieldMapping = email, Value = "alice.example" });
            item.FieldValues.Add(new OrgChartFieldValue { FieldMapping = new FieldMapping { OrgChartFieldName = FieldConstants.FullName }, Value = "" });

            Assert.Equal("Work e-mail must hold @", Assert.Single(item.ValidateFields()).ResultMessage);
            item.FieldValues[0].Value = "alice@contoso.example";
            Assert.Empty(item.ValidateFields());
        }

        [Fact]
        public void UpgradeStepSwitchesOnCollapsingOnceAndTheBuildsVersionIsKept()
        {
            TestSite.Open();
            var store = new ConfigurationStore();
            store.SaveConfiguration(new OrgChartConfiguration { DataProviderType = DataProviderType.SPProfiles }, "upgraded");

            UpgradeHelper.EnsureUpgraded("upgraded");
            var configuration = new ConfigurationStore().LoadConfiguration("upgraded");
            Assert.True(configuration.VisualConfiguration.IsCollapsingEnabled);

            configuration.VisualConfiguration.IsCollapsingEnabled = false;
            store.SaveConfiguration(configuration, "upgraded");
            UpgradeHelper.EnsureUpgraded("upgraded");
            Assert.False(new ConfigurationStore().LoadConfiguration("upgraded").VisualConfiguration.IsCollapsingEnabled);
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(UpgradeHelper).Assembly.Location).FileVersion, SPContext.Current.Web.Properties["JalvitorOrgChartVersupgraded"]);
        }

        [Fact]
        public void UnreadableSettingsAreLoggedAndReadAsMissing()
        {
            var log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SP_LOG_FILE", log);
            try
            {
                TestSite.Open();
                SPContext.Current.Web.Properties["JalvitorOrgChartbroken"] = "<not xml";
                SPContext.Current.Web.Properties.Update();

                Assert.Null(new ConfigurationStore().LoadConfiguration("broken"));
                Assert.Contains("Error on loading setting using key broken", File.ReadAllText(log));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SP_LOG_FILE", null);
                File.Delete(log);
            }
        }
    }
}
