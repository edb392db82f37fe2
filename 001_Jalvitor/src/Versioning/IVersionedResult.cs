namespace Versioning
{
    /// <summary>
    /// One upgrade step: the version it brings a configuration to, and the work that does it.
    /// </summary>
    internal interface IVersionedResult
    {
        string ResultVersion { get; }

        void ValidateResult(string configurationKey);
    }
}
