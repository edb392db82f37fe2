namespace Jalvitor.OrgChart.Utils
{
    /// <summary>
    /// The list internal names the model helpers look item values up by, and the not-found
    /// message.
    /// </summary>
    internal static class Translate
    {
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
