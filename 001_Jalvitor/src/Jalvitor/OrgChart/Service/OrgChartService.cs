/*
 * Exposes org chart operations as a WCF service with JSON endpoints over HTTP. Each search call
 * loads the stored configuration for the given key, builds a data provider from it through
 * DataProviderFactory, runs the query and disposes the provider when the call ends. Configuration
 * calls use a new ConfigurationStore on each request to save, clear or load the configuration
 * under that key. The service keeps no state between calls.
 */
using Microsoft.SharePoint.Client.Services;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web;
using Microsoft.SharePoint;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using OrgChartData;
using OrgChartCaching;
using DataProviders;

namespace Jalvitor.OrgChart.Service
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceContract(Namespace = "http:www.vendor.example/Vendor/OrgChartService", Name = "OrgChartService")]
    [BasicHttpBindingServiceMetadataExchangeEndpoint]
    public class OrgChartService
    {
        #region WebInvoke

        /// <summary>
        /// GET endpoint where configKey comes from the path and keyword from the query string; the
        /// Wrapped body style wraps the JSON result in an object named after the operation.
        /// </summary>
        [WebInvoke(Method = "GET",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/FindEmployeesInTree/{configKey}?keyword={keyword}")]
        [OperationContract]
        public List<PersonInfo> FindEmployeesInTree(string configKey, string keyword)
        {
            // The using block disposes the provider even when the search throws, and the returned
            // List is already built, so disposing it does not affect the result.
            using(var dataProvider = CreateDataProvider(configKey))
                return dataProvider.FindEmployeesInTree(keyword);
        }

        [WebInvoke(Method = "GET",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/FindEmployeesInDataSource/{configKey}?keyword={keyword}")]
        [OperationContract]
        public List<PersonInfo> FindEmployeesInDataSource(string configKey, string keyword)
        {
            using (var dataProvider = CreateDataProvider(configKey))
                return dataProvider.FindEmployeesInDataSource(keyword);
        }

        /// <summary>
        /// With a Wrapped request, the JSON body must be an object whose configuration member holds
        /// the settings, while configKey comes from the URI.
        /// </summary>
        [WebInvoke(Method = "PUT",
            UriTemplate = "/UpdateConfiguration/{configKey}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        [OperationContract]
        public void UpdateConfiguration(OrgChartConfiguration configuration, string configKey)
        {
            var configurationStore = new ConfigurationStore();
            configurationStore.SaveConfiguration(configuration, configKey);
        }

        /// <summary>
        /// Takes no body and removes whatever configuration is stored under the key.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT",
           UriTemplate = "/ResetConfiguration/{configKey}",
           RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.Wrapped)]
        public void ResetConfiguration(string configKey)
        {
            var configurationStore = new ConfigurationStore();
            configurationStore.ClearConfiguration(configKey);
        }

        [WebInvoke(Method = "GET",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/GetConfiguration/{configKey}")]
        [OperationContract]
        public OrgChartConfiguration GetConfiguration(string configKey)
        {
            var configurationStore = new ConfigurationStore();
            return configurationStore.LoadConfiguration(configKey);
        }
        #endregion
        
        /// <summary>
        /// Returns the data service for existing configuration on the site
        /// </summary>
        /// <param name="configKey">The name of the configuration</param>
        private IOrgChartDataProvider CreateDataProvider(string configKey)
        {
            // The caller owns the returned provider and must dispose it, as both search methods do
            // with using.
            var configurationStore = new ConfigurationStore();
            var configuration = configurationStore.LoadConfiguration(configKey);
            return DataProviderFactory.Create(configuration);
        }
    }
}
