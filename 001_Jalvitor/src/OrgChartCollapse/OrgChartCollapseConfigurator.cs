/*
 * Upgrade step that enables collapsing in a stored org chart configuration. It loads the
 * configuration for the given key, sets the collapsing flag and saves it back under that same key.
 */
namespace OrgChartCollapse
{
    using Jalvitor.OrgChart.Configuration;

    internal class OrgChartCollapseConfigurator
        : Versioning.IUpgradeStep
    {

        public string Version
        {
            get
            {
                return Jalvitor.OrgChart.Resources2.NativeMemoryHelper.DecodePayloadString(11680);
            }
        }

        public void Upgrade(string configurationKey)
        {
            OrgChartCaching.ConfigurationStore configurationStore = new OrgChartCaching.ConfigurationStore();
            OrgChartConfiguration configuration = configurationStore.LoadConfiguration(configurationKey);
            // When the load returns null, the step changes and saves nothing, so an absent
            // configuration stays absent.
            if (configuration != null)
            {
                configuration.VisualConfiguration.IsCollapsingEnabled = true;
                configurationStore.SaveConfiguration(configuration, configurationKey);
            }
        }

        public OrgChartCollapseConfigurator()
        {
            Bootstrap.Initializer.Start();
        }
    }
}
