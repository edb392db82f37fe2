/*
 * Builds the org chart data provider that matches the configuration's provider type, and gives the
 * same configuration object to whichever provider it creates. Only the list and profiles types are
 * handled.
 */
using Microsoft.SharePoint;
using OrgChartData;
using Jalvitor.OrgChart.Configuration;
using System;
using ListProvisioning;
using Jalvitor.OrgChart.Provider;

namespace DataProviders
{
    internal static class DataProviderFactory
    {
        public static IOrgChartDataProvider Create(OrgChartConfiguration config)
        {
            switch (config.DataProviderType)
            {
                case DataProviderType.SPList:
                    return DataProviderFactory.CreateListProvider(config);
                case DataProviderType.SPProfiles:
                    return DataProviderFactory.CreateProfilesProvider(config);
                default:
                    // Any other provider type throws at once instead of returning null.
                    throw new NotSupportedException("Not supported data provider type: " + config.DataProviderType);
            }
        }

        public static IOrgChartDataProvider CreateListProvider(OrgChartConfiguration config)
        {
            return new ListProvider { Configuration = config };
        }

        public static IOrgChartDataProvider CreateProfilesProvider(OrgChartConfiguration config)
        {
            // Needs SPContext.Current for the web URL, so it works only within a SharePoint
            // request. The cache flag goes to the constructor, and the configuration is assigned
            // afterwards.
            return new ProfilesProvider(SPContext.Current.Web.Url, config.IsCacheEnabled) { Configuration = config };
        }
    }
}
