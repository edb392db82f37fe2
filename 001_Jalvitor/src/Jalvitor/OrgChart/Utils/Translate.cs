using Jalvitor.OrgChart.Configuration;

namespace Jalvitor.OrgChart.Utils
{
    /// <summary>
    /// Names the model helpers look values up by: org chart field names for mapped values, and
    /// list internal names for item values.
    /// </summary>
    internal static class Translate
    {
        public const string id = FieldConstants.Login;
        public const string Id = FieldConstants.Login;
        public const string FullName = FieldConstants.FullName;
        public const string ManagerType = FieldConstants.Manager;
        public const string Job_x0020_Title = FieldConstants.JobTitle;
        public const string Department = FieldConstants.Department;
        public const string SPS_x002d_Picture = FieldConstants.PhotoUrl;
        public const string picture = FieldConstants.ProfileUrl;
        public const string WorkEmail = FieldConstants.Email;
        public const string CellPhone = FieldConstants.WorkPhone;
        public const string Office = FieldConstants.Office;

        public const string Person = "Person";
        public const string First_x0020_name = "First_x0020_name";
        public const string Last_x0020_name = "Last_x0020_name";
        public const string Title = "Title";
        public const string Position = "Position";
        public const string Work_x0020_email = "Work_x0020_email";
        public const string Cellular_x0020_phone = "Cellular_x0020_phone";
        public const string Work_x0020_phone = "Work_x0020_phone";
        public const string Location = "Location";

        public const string FormatPersonNotFoundInTheDataSource = "Person '{0}' is not found in the data source.";
    }
}
