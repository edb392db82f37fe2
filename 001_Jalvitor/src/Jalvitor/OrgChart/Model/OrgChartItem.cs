using System;
using System.Collections.Generic;
using System.Linq;
using Jalvitor.OrgChart.Utils;
using Jalvitor.OrgChart.Validation;

namespace Jalvitor.OrgChart.Model
{
    /// <summary>
    /// One person's mapped field values, as the forms and the data providers exchange them.
    /// </summary>
    public class OrgChartItem
    {
        public List<OrgChartFieldValue> FieldValues { get; set; }

        /// <summary>
        /// The value mapped to the org chart's id field, or null when there is none.
        /// </summary>
        public string ID
        {
            get
            {
                var value = FieldValues.FirstOrDefault(x => x.FieldMapping != null && Constants.OrgChartFields.Id.Equals(x.FieldMapping.OrgChartFieldName, StringComparison.OrdinalIgnoreCase));
                return value != null ? value.Value : null;
            }
        }

        /// <summary>
        /// The value whose mapping has this internal field name; throws when there is none.
        /// </summary>
        public OrgChartFieldValue this[string internalName]
        {
            get { return FieldValues.First(x => IsNamed(x, internalName)); }
        }

        public OrgChartItem()
        {
            FieldValues = new List<OrgChartFieldValue>();
        }

        public string GetStringValueByInternalName(string internalName)
        {
            var value = FieldValues.FirstOrDefault(x => IsNamed(x, internalName));
            return value != null ? value.Value : null;
        }

        /// <summary>
        /// The failed checks only, so an empty result means every value is valid.
        /// </summary>
        public IEnumerable<ValidationResult> ValidateFields()
        {
            return FieldValues.Select(x => x.Validate()).Where(x => !x.IsValid).ToList();
        }

        private static bool IsNamed(OrgChartFieldValue value, string internalName)
        {
            return value.FieldMapping != null && string.Equals(value.FieldMapping.InternalFieldName, internalName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
