internal class ILLicenseModule
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ILLicenseModule"/> class.
    /// </summary>
    public ILLicenseModule()
    {
        // Each new instance runs the bootstrap step before anything else.
        Bootstrap.Initializer.Start();
    }
}
