namespace Jalvitor.OrgChart.Utils
{
    public enum LicenseType
    {
        Trial,
        Production
    }
}
