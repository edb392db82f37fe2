namespace Versioning
{
    /// <summary>
    /// One upgrade step: the version it brings a configuration to, and the work that does it.
    /// </summary>
    internal interface IUpgradeStep
    {
        string Version { get; }

        void Upgrade(string configurationKey);
    }
}
