namespace Jalvitor.OrgChart.Configuration
{
    /// <summary>
    /// The org chart field names of the default fields, as the default mappings store them.
    /// </summary>
    public static class FieldConstants
    {
        public const string Login = "{text11-id}";
        public const string FullName = "{text11-name}";
        public const string FirstName = "{text11-firstname}";
        public const string LastName = "{text11-lastname}";
        public const string JobTitle = "{text11-job}";
        public const string Department = "{text11-department}";
        public const string Office = "{text11-location}";
        public const string WorkPhone = "{text11-phone}";
        public const string Email = "{text11-email}";
        public const string Manager = "{text11-manager}";
        public const string PhotoUrl = "{text11-image}";
        public const string ProfileUrl = "{link11-link}";
    }
}
