namespace Jalvitor.OrgChart.Configuration
{
    /// <summary>
    /// Where the people come from.
    /// </summary>
    public enum DataProviderType
    {
        SPList,
        SPProfiles,
        JsonFile
    }
}
