/*
 * Checks a single field value against the validation mask of its field mapping and builds a
 * readable failure message when the value does not match.
 */
using Filtering;
using UserProfileFields;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Validation;

namespace Jalvitor.OrgChart.Model
{
    public class OrgChartFieldValue
    {
        public string Value { get; set; }
        public FieldMapping FieldMapping { get; set; }

        /// <summary>
        /// FieldMapping must be set, because it is dereferenced before any check.
        /// </summary>
        public ValidationResult Validate()
        {
            var vr = new ValidationResult();
            vr.ResultMessage = string.Empty;

            // With no mask there is nothing to check, so the value passes and the message stays
            // empty.
            if (string.IsNullOrEmpty(this.FieldMapping.ValidationMask))
            {
                vr.IsValid = true;
                return vr;
            }

            vr.IsValid = FilterMatcher.Matches(this.Value, this.FieldMapping.ValidationMask);

            if (!vr.IsValid)
            {
                // Every "Id" token in the template becomes the display name, so "Id is invalid"
                // with DisplayName "Phone" becomes "Phone is invalid".
                vr.ResultMessage = this.FieldMapping.ValidationMessageTemplate.Replace(ProfileFieldNames.IdPropertyName, this.FieldMapping.DisplayName);
            }

            return vr;
        }
    }
}
