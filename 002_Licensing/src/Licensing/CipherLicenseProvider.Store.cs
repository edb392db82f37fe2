namespace Licensing
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;

    internal partial class CipherLicenseProvider : LicenseProvider
    {
        private static object CacheLock, InstanceLock;
        private static SortedList ValueCache, KeyCache;
        private static bool initialized2, initialized, machineIdValid, trialTokenValid, activationValid, serverReachable, cacheLoaded, registryFound, userNameValid, licenseFileFound, exportEnabled;
        private static byte[] licenseBytes, EncryptedPayload, SignatureBytes, hashBytes;
        private static string LicenseKey, cachedPath, LicenseeName, LicenseeEmail, machineId, trialToken, activationKey, serverUrl, cacheFilePath, licenseInfo, userName, licenseFileName, exportPath;
        private static int CheckValue;
        private static DateTime lastCheckTime;

        // xorshift128: the first state word comes from the seed, the other three are its standard seeds.
        private const uint RngMultiplierA = 842502087, RngMultiplierB = 3579807591, RngOffset = 273326509, HighBitMask = 0x80000000;
        private const double IntToDoubleScale = 1.0 / (int.MaxValue + 1.0), UIntToDoubleScale = 1.0 / (uint.MaxValue + 1.0);
        private uint rngStateA, rngStateB = RngMultiplierA, rngStateC = RngMultiplierB, rngStateD = RngOffset, bitMask = 1, rngLastValue;

        /// <summary>
        /// Public: System.ComponentModel.LicenseManager creates the provider named by the attribute.
        /// </summary>
        public CipherLicenseProvider()
        {
        }

        /// <summary>
        /// Checks a licence file through the licence server. The key material is not in these
        /// sources and the server stand-in refuses, so every file is refused.
        /// </summary>
        internal static bool CheckLicenseFile(string path, out LicenseStatus.LicenseHandler status)
        {
            status = LicenseStatus.LicenseHandler.Invalid;
            return TryValidateLicense(EncryptedPayload, SignatureBytes, File.ReadAllBytes(path), new LicenseFailureInfo(), new LicenseFailureInfo(), ref status);
        }

        /// <summary>
        /// Hands out the licence object while the store holds a licence or a trial, expired or not:
        /// LicenseManager judges expiry from the trial's days. The options after allowExceptions
        /// are fixed defaults at every call site and change nothing here.
        /// </summary>
        private License ValidateLicense(LicenseContext context, Type type, object instance, bool allowExceptions, bool option1, bool option2, bool option3, string text1, string text2, object data, bool option4, bool option5, bool option6)
        {
            LicenseStatus.LicenseHandler state = ProtectionHost.LicenseStore.GetCurrent().GetState();
            if (state == LicenseStatus.LicenseHandler.Valid || state == LicenseStatus.LicenseHandler.Trial || state == LicenseStatus.LicenseHandler.Development)
            {
                return new TrialLicense(this, LicenseKey);
            }
            if (allowExceptions)
            {
                throw new LicenseException(type, instance);
            }
            return null;
        }

        private static string ComputeMachineFingerprint(bool useProxy, bool allowTrial, bool logErrors, bool forceRefresh, bool requireSignature, bool compressPayload)
        {
            return ComputeFingerprint(useProxy, allowTrial, logErrors, forceRefresh, requireSignature, compressPayload);
        }

        private static string ComputeFingerprintV2(bool useProxy, bool allowTrial, bool logErrors, bool forceRefresh, bool requireSignature, bool compressPayload)
        {
            return ComputeFingerprint(useProxy, allowTrial, logErrors, forceRefresh, requireSignature, compressPayload);
        }

        /// <summary>
        /// Six groups of four hex digits, one per machine fact, "0000" for a disabled one, in the
        /// order that CheckLicenseFields compares them.
        /// </summary>
        private static string ComputeFingerprint(bool useProxy, bool allowTrial, bool logErrors, bool forceRefresh, bool requireSignature, bool compressPayload)
        {
            return string.Join("-", FingerprintGroup(requireSignature, Environment.MachineName), FingerprintGroup(useProxy, Environment.ProcessorCount), FingerprintGroup(allowTrial, Environment.OSVersion),
                FingerprintGroup(logErrors, Environment.UserDomainName), FingerprintGroup(forceRefresh, Environment.Is64BitOperatingSystem), FingerprintGroup(compressPayload, Environment.SystemPageSize));
        }

        private static string FingerprintGroup(bool enabled, object fact)
        {
            return enabled ? (ComputeMd5Hex("" + fact) + "0000").Substring(0, 4) : "0000";
        }

        /// <summary>
        /// No window on a server: the message goes to the log.
        /// </summary>
        private static void ShowMessage(string message)
        {
            Jalvitor.OrgChart.Utils.Logger.LogError(message);
        }

        /// <summary>
        /// No window on a server to disable.
        /// </summary>
        private static bool EnableWindow(IntPtr window, bool enable)
        {
            return false;
        }

        private static IntPtr GetCurrentProcess()
        {
            return Process.GetCurrentProcess().Handle;
        }

        private static bool TerminateProcess(IntPtr process, uint exitCode)
        {
            Environment.Exit((int)exitCode);
            return true;
        }

        private sealed class TrialLicense : License
        {
            private readonly string key;

            public TrialLicense(CipherLicenseProvider provider, string key)
            {
                this.key = key;
            }

            public override string LicenseKey => key;

            public override void Dispose()
            {
            }
        }

        internal class LicenseEventArgs : EventArgs
        {
        }

        private partial class LicenseFailureInfo
        {
            internal bool ShowInvalidMessage;
            internal string MachineCode;

            /// <summary>
            /// The signing key is not in these sources, so no signature verifies.
            /// </summary>
            internal bool VerifySignature(byte[] data) => false;
        }

        private sealed class ExpiryWatchdog
        {
            internal static System.Threading.Timer ActiveTimer;

            internal void OnTick(object state) => TerminateProcess(GetCurrentProcess(), 1);
        }

        private sealed class ValidationSession
        {
            internal static ValidationSession Current;
            internal System.Threading.Timer RefreshTimer;
            private readonly Guid sessionId;
            private readonly string server;

            public ValidationSession(ulong nonce, byte[] fingerprint, Guid sessionId, int sessionValue, string server, int refreshSeconds, LicenseFailureInfo info)
            {
                this.sessionId = sessionId;
                this.server = server;
            }

            internal void OnRefresh(object state) => ProtectionHost.LicenseStore.Refresh();

            internal void Close()
            {
                if (RefreshTimer != null)
                {
                    RefreshTimer.Dispose();
                    RefreshTimer = null;
                }
            }
        }

        private sealed class LicenseSession
        {
            internal void Run() => EnsureInitialized();
        }

        private sealed class LicenseRefresher
        {
            internal void Refresh() => ProtectionHost.LicenseStore.Refresh();
        }

        private sealed class LicenseValidator
        {
            internal void Validate() => ProtectionHost.LicenseStore.Refresh();
        }

        private sealed class LicenseActivator
        {
            // No key can be activated here: the state is re-read and stays the trial's.
            internal void Activate() => ProtectionHost.LicenseStore.Refresh();
        }
    }
}
