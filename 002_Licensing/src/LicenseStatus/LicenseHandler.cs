namespace LicenseStatus
{
    /// <summary>
    /// The licence store's state. Invalid comes first, so an unset value never reads as Valid.
    /// </summary>
    public enum LicenseHandler
    {
        Invalid,
        Valid,
        Development,
        Trial,
        Expired
    }
}
