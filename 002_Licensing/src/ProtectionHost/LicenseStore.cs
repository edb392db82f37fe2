namespace ProtectionHost
{
    using System;
    using System.Globalization;
    using System.IO;
    using Jalvitor.OrgChart.Utils;
    using LicenseStatus;

    /// <summary>
    /// The licence state. No licence can be accepted here (the key material is not in these
    /// sources), so the product runs as a trial counted in whole days from its first use.
    /// </summary>
    public class LicenseStore
    {
        private const string DateFormat = "yyyy-MM-dd";

        private static readonly LicenseStore current = new LicenseStore();

        /// <summary>
        /// The trial's first day, kept where a restart does not lose it. Fixed: a movable record
        /// would restart the trial.
        /// </summary>
        internal static readonly string RecordPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalvitor.OrgChart", "trial.dat");

        public static bool LicenseRequested;

        public readonly int ExpirationDays = 30;

        private LicenseHandler state = LicenseHandler.Trial;

        public static LicenseStore GetCurrent()
        {
            return current;
        }

        public LicenseHandler GetState()
        {
            return state;
        }

        /// <summary>
        /// Re-reads the state: with no accepted licence it is the trial's.
        /// </summary>
        public static void Refresh()
        {
            current.state = LicenseHandler.Trial;
        }

        /// <summary>
        /// Checks a licence file through the provider. Each file is refused, and a refused file
        /// leaves the state as it was.
        /// </summary>
        public static void LoadLicense(string path)
        {
            LicenseHandler status;
            if (!Licensing.CipherLicenseProvider.CheckLicenseFile(path, out status))
            {
                Logger.LogWarning(string.Format("The licence file {0} was refused ({1}).", path, status));
            }
        }

        /// <summary>
        /// Whole days since the recorded first day, recording today when there is no record yet.
        /// A first day after today (the clock turned back) or a record that can't be read or
        /// written counts as the trial run out.
        /// </summary>
        public int GetTotalDays()
        {
            DateTime today = DateTime.Today;
            DateTime firstDay;
            try
            {
                if (!File.Exists(RecordPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(RecordPath));
                    File.WriteAllText(RecordPath, today.ToString(DateFormat, CultureInfo.InvariantCulture));
                }
                firstDay = DateTime.ParseExact(File.ReadAllText(RecordPath).Trim(), DateFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Logger.LogError("The trial record " + RecordPath + " can't be read or written.", ex);
                return ExpirationDays;
            }
            return firstDay > today ? ExpirationDays : (today - firstDay).Days;
        }
    }
}
