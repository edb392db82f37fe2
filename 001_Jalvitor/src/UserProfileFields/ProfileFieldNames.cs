/*
 * String constants naming user profile properties. The class is internal, so only code in its own
 * assembly can use them.
 */
namespace UserProfileFields
{
    internal class ProfileFieldNames
    {
        /// <summary>
        /// Besides naming the Id property, this value is the placeholder that
        /// OrgChartFieldValue.Validate replaces with a field's display name, so changing it changes
        /// which token validation message templates must contain.
        /// </summary>
        public const string IdPropertyName = "Id";
        public const string FullNamePropertyName = "FullName";
        public const string FirstNamePropertyName = "FirstName";
        public const string LastNamePropertyName = "LastName";
        public const string ManagerPropertyName = "Manager";
        public const string JobTitlePropertyName = "JobTitle";
        public const string DepartmentPropertyName = "Department";
        public const string PhotoUrlPropertyName = "PhotoUrl";
        public const string ProfileUrlPropertyName = "ProfileUrl";
        public const string WorkEmailPropertyName = "WorkEmail";
        public const string WorkPhonePropertyName = "WorkPhone";
        public const string OfficePropertyName = "Office";
    }
}
