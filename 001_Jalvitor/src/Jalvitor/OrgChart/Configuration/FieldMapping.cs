/*
 * Holds one field's mapping between an internal field name and an org chart field name, with its
 * form visibility, validation settings and read-only flag. Members marked DataMember are written
 * and read by data contract serialization, while DisplayName and IsReadOnly are not. DisplayName
 * turns OrgChartFieldName into a localized label from Resources and throws for any name outside
 * the twelve FieldConstants cases. The constructor gives the three name strings empty values and
 * turns ShowInEditForm on.
 */
using System.Runtime.Serialization;
using Jalvitor.OrgChart.Properties;

namespace Jalvitor.OrgChart.Configuration
{
    [DataContract]
    public class FieldMapping
    {
        private string internalFieldName;
        private string orgChartFieldName;
        private string fieldType;
        private bool showInEditForm;
        private bool showInNewForm;
        private string validationMask;
        private string validationMessageTemplate;
        private bool isReadOnly;

        [DataMember]
        public string InternalFieldName
        {
            get
            {
                return internalFieldName;
            }
            set
            {
                internalFieldName = value;
            }
        }

        [DataMember]
        public string OrgChartFieldName
        {
            get
            {
                return orgChartFieldName;
            }
            set
            {
                orgChartFieldName = value;
            }
        }

        [DataMember]
        public string FieldType
        {
            get
            {
                return fieldType;
            }
            set
            {
                fieldType = value;
            }
        }

        /// <summary>
        /// Has no setter and no DataMember, so the label is looked up on every read and never
        /// serialized; for example, an OrgChartFieldName equal to FieldConstants.Email returns
        /// Resources.WorkEmailFieldLabel.
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (this.OrgChartFieldName) {
                    case FieldConstants.Login:
                        return Resources.LoginFieldLabel;
                    case FieldConstants.FullName:
                        return Resources.FullNameFieldLabel;
                    case FieldConstants.FirstName:
                        return Resources.FirstNameFieldLabel;
                    case FieldConstants.LastName:
                        return Resources.LastNameFieldLabel;
                    case FieldConstants.JobTitle:
                        return Resources.JobTitleFieldLabel;
                    case FieldConstants.Department:
                        return Resources.DepartmentFieldLabel;
                    case FieldConstants.Office:
                        return Resources.OfficeFieldLabel;
                    case FieldConstants.WorkPhone:
                        return Resources.WorkPhoneFieldLabel;
                    case FieldConstants.Email:
                        return Resources.WorkEmailFieldLabel;
                    case FieldConstants.Manager:
                        return Resources.ManagerFieldLabel;
                    case FieldConstants.PhotoUrl:
                        return Resources.PhotoUrlFieldLabel;
                    case FieldConstants.ProfileUrl:
                        return Resources.ProfileUrlFieldLabel;
                    // Any other value lands here, including the constructor's empty string and
                    // null, since a string switch with no null case falls to default; null
                    // concatenates as empty, so the message then shows two spaces after "Field
                    // name".
                    default:
                        throw new System.NotSupportedException("Field name " + this.OrgChartFieldName + " is not recognized default field");
                }
            }
        }

        [DataMember]
        public bool ShowInEditForm
        {
            get
            {
                return showInEditForm;
            }
            set
            {
                showInEditForm = value;
            }
        }

        [DataMember]
        public bool ShowInNewForm
        {
            get
            {
                return showInNewForm;
            }
            set
            {
                showInNewForm = value;
            }
        }

        /// <summary>
        /// Has no default in the constructor, so it stays null until set or deserialized; the same
        /// holds for ValidationMessageTemplate.
        /// </summary>
        [DataMember]
        public string ValidationMask
        {
            get
            {
                return validationMask;
            }
            set
            {
                validationMask = value;
            }
        }

        [DataMember]
        public string ValidationMessageTemplate
        {
            get
            {
                return validationMessageTemplate;
            }
            set
            {
                validationMessageTemplate = value;
            }
        }

        /// <summary>
        /// Lacks DataMember, so it is neither saved nor restored by data contract serialization,
        /// and a deserialized mapping keeps false here.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }

        /// <summary>
        /// Data contract serializers do not run this constructor when deserializing, so these
        /// defaults apply only to instances created in code; members missing from serialized data
        /// keep null or false.
        /// </summary>
        public FieldMapping()
        {
            this.internalFieldName = string.Empty;
            this.orgChartFieldName = string.Empty;
            this.fieldType = string.Empty;
            // ShowInNewForm is not set and stays false, so a new mapping shows in the edit form
            // only.
            this.showInEditForm = true;
        }
    }
}
