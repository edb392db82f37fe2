namespace Protection
{
    /// <summary>
    /// Holds the options that the provider's wrappers set. A key is kept but validates nothing.
    /// </summary>
    internal class LicenseState
    {
        private bool designTime, requireInternet, designMode, caching, logging, trial, offline, extended, strict, validated;
        private int retries;
        private string key;

        public int Instances { get; set; }

        public int Runtime { get; set; }

        public string LicenseServer { get; set; }

        public bool FloatingLicense { get; set; }

        public string HardwareID { get; set; }

        public void SetDesignTime(bool value) => designTime = value;

        public void SetRequireInternet(bool value) => requireInternet = value;

        public void SetDesignMode(bool value) => designMode = value;

        public void SetCaching(bool value) => caching = value;

        public void SetLogging(bool value) => logging = value;

        public void SetTrial(bool value) => trial = value;

        public void SetOffline(bool value) => offline = value;

        public void SetExtended(bool value) => extended = value;

        public void SetRetries(int count) => retries = count;

        public void SetStrict(bool value) => strict = value;

        public void Validate(bool value) => validated = value;

        public void ApplyKey(string value) => key = value;

        public LicenseStatus.LicenseHandler GetState() => ProtectionHost.LicenseStore.GetCurrent().GetState();
    }
}
