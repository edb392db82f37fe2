/*
 * Gives this partial license provider class a static constructor that sets each static field it
 * touches to a starting value before the type is first used: two lock objects, two empty sorted
 * lists, empty and fixed-size zeroed byte arrays, empty strings, one null path and false flags.
 */
namespace Licensing
{
    using System.Collections;
    using System.ComponentModel;

    internal partial class CipherLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// NoInlining asks the JIT not to inline this constructor into any caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static CipherLicenseProvider()
        {
            // Two separate objects, so code locking one does not block code locking the other.
            CacheLock = new object();
            InstanceLock = new object();
            // Both non-generic SortedLists start empty and keep entries ordered by key.
            ValueCache = new SortedList();
            KeyCache = new SortedList();
            initialized2 = false;
            initialized = false;
            licenseBytes = new byte[0];

            // Unlike the empty arrays, these have fixed lengths of 32 and 16 bytes, all zero until
            // written.
            EncryptedPayload = new byte[32];
            SignatureBytes = new byte[16];

            LicenseKey = "";
            hashBytes = new byte[0];
            // The only field here set to null rather than an empty string.
            cachedPath = null;
            LicenseeName = "";
            LicenseeEmail = "";
            machineId = "";
            machineIdValid = false;
            trialToken = "";
            trialTokenValid = false;
            activationKey = "";
            activationValid = false;
            serverUrl = "";
            serverReachable = false;
            cacheFilePath = "";
            cacheLoaded = false;
            licenseInfo = "";
            registryFound = false;
            userName = "";
            userNameValid = false;
            licenseFileName = "";
            licenseFileFound = false;
            exportPath = "";
            exportEnabled = false;
        }
    }
}
