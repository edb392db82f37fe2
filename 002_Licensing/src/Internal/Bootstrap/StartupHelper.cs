namespace Internal.Bootstrap
{
    /// <summary>
    /// This assembly's startup hook: starts the licence provider once.
    /// </summary>
    internal static class StartupHelper
    {
        internal static void Initialize()
        {
            Licensing.CipherLicenseProvider.EnsureInitialized();
        }
    }
}
