using System;
using System.Collections.Generic;
using System.Linq;
using Jalvitor.OrgChart.Exceptions;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Provider;
using Jalvitor.OrgChart.Utils;
using System.Runtime.Serialization;
using NCalc;

namespace Jalvitor.OrgChart.Configuration
{
    /// <summary>
    /// Only [DataMember] properties are serialized. ConfigKey and the computed mappings are not, so
    /// ConfigKey is null after a round trip. DataContract deserialization runs no constructor, so
    /// absent members stay null.
    /// </summary>
    [DataContract]
    public class OrgChartConfiguration
    {
        #region Class Members

        /// <summary>
        /// Gets or sets the type of the data provider.
        /// </summary>
        /// <value>
        /// The type of the data provider.
        /// </value>
        [DataMember]
        public DataProviderType DataProviderType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is cache enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cache enabled; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsCacheEnabled { get; set; }
        /// <summary>
        /// Gets or sets the SharePoint list settings.
        /// </summary>
        /// <value>
        /// The SharePoint list settings.
        /// </value>
        [DataMember]
        public ListDataSourceSettings ListDataSourceSettings { get; set; }
        /// <summary>
        /// Gets or sets the user profiles settings.
        /// </summary>
        /// <value>
        /// The user profiles settings.
        /// </value>
        [DataMember]
        public UserProfilesDataSourceSettings UserProfilesDataSourceSettings { get; set; }
        /// <summary>
        /// Gets or sets the fields mapping.
        /// </summary>
        /// <value>
        /// The fields mapping.
        /// </value>
        [DataMember]
        public List<FieldMapping> FieldsMapping { get; set; }
        /// <summary>
        /// Gets or sets the root node rule.
        /// </summary>
        /// <value>
        /// The root node rule.
        /// </value>
        [DataMember]
        public string RootNodeRule { get; set; }
        /// <summary>
        /// Gets or sets the filtration rule.
        /// </summary>
        /// <value>
        /// The filtration rule.
        /// </value>
        [DataMember]
        public string FiltrationRule { get; set; }
        /// <summary>
        /// Gets or sets the visual configuration.
        /// </summary>
        /// <value>
        /// The visual configuration.
        /// </value>
        [DataMember]
        public VisualConfiguration VisualConfiguration { get; set; }
        /// <summary>
        /// Gets or sets the last installed version.
        /// </summary>
        /// <value>
        /// The last installed version.
        /// </value>
        [DataMember]
        public string LastInstalledVersion { get; set; }
        /// <summary>
        /// Gets or sets the configuration key.
        /// </summary>
        /// <value>
        /// The configuration key.
        /// </value>
        public string ConfigKey { get; set; }

        /// <summary>
        /// Gets the item identifier mapping.
        /// </summary>
        /// <value>
        /// The item identifier mapping.
        /// </value>
        public FieldMapping ItemIdMapping
        {
            get
            {
                // Returns null when no mapping targets the Id field, and throws if FieldsMapping
                // itself is null. Names match case-insensitively, and if several match, only the
                // first in list order counts.
                return this.FieldsMapping.FirstOrDefault(x => x.OrgChartFieldName.Equals(Constants.OrgChartFields.Id, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Gets the item manager mapping.
        /// </summary>
        /// <value>
        /// The item manager mapping.
        /// </value>
        public FieldMapping ItemManagerMapping
        {
            get
            {
                // Same rules as ItemIdMapping, but for the ParentId field: null when no entry
                // matches, and the first match wins on duplicates.
                return this.FieldsMapping.FirstOrDefault(x => x.OrgChartFieldName.Equals(Constants.OrgChartFields.ParentId, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Gets the field mapping by its internal name.
        /// </summary>
        /// <param name="fieldInternalName">The field's internal name.</param>
        /// <returns></returns>
        public FieldMapping GetFieldMappingByInternalName(string fieldInternalName)
        {
            // A null argument matches nothing and yields null. Any entry whose InternalFieldName
            // is null makes the search throw before a match is reached.
            return this.FieldsMapping.FirstOrDefault(x => x.InternalFieldName.Equals(fieldInternalName, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Gets the field mapping by its org chart field name.
        /// </summary>
        /// <param name="orgChartName">The org chart field name.</param>
        /// <returns></returns>
        public FieldMapping GetFieldMappingByOrgChartName(string orgChartName)
        {
            // Any entry with a null OrgChartFieldName makes this throw before a later match is
            // reached. Comparison ignores case.
            return this.FieldsMapping.FirstOrDefault(x => x.OrgChartFieldName.Equals(orgChartName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion 
    }
}
