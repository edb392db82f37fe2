/*
 * Provides static helpers that each cast an object argument to one concrete type and forward a
 * single call, property set or library call, plus a nested cipher class for license fields.
 * LicenseCipher turns its fields into text (tag, separator, value, separator, tag, and so on) in a
 * fixed order, encrypts that text with Rijndael in CBC mode, and Base64-encodes the result.
 * DecryptFields reverses those steps and then pairs the split text back into fields in any order.
 * All field tags and separators come from Loader.PayloadLoader.ReadDataString, so the cipher
 * depends on LicenseFieldNames' static constructor having run. LicenseFailureInfo only holds
 * settings as fields.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Licensing
{
    [DesignTimeVisible(false)]
    internal partial class CipherLicenseProvider : LicenseProvider
    {
        #region Invoked Methods

        /// <summary>
        /// Every wrapper from here to SetStrictMode casts its object argument to
        /// Protection.LicenseState before forwarding. A different type throws InvalidCastException,
        /// and a null argument passes the cast but throws NullReferenceException on the member
        /// access. NoInlining keeps each wrapper as its own call frame rather than letting the JIT
        /// fold it into the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInstances(object state, int instances)
        {
            ((
 Protection.LicenseState)state).Instances = instances;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDesignTimeFlag(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetDesignTime(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRuntime(object state, int runtime)
        {
            ((
 Protection.LicenseState)state).Runtime = runtime;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetComponentState(object
 state)
        {
            // Whatever GetState returns comes back typed as object, so a value-type result is
            // boxed and callers must cast it back.
            return ((
 Protection.LicenseState)state).GetState();
        }
        /// <summary>
        /// The list argument must be a System.Collections.SortedList, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object
 list)
        {
            ((
 System.Collections.SortedList)list).Clear();
        }
        /// <summary>
        /// SortedList.Add rejects a duplicate key with ArgumentException and a null key with
        /// ArgumentNullException. Keys that cannot be compared with the keys already present make
        /// the insert throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToSortedList(object list, object key, object value)
        {
            ((
 System.Collections.SortedList)list).Add(key, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyValidation(object state, bool value)
        {
            ((
 Protection.LicenseState)state).Validate(value);
        }
        /// <summary>
        /// The server argument is cast to string, so null is passed through as null and any
        /// non-string throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseServer(object state, object server)
        {
            ((
 Protection.LicenseState)state).LicenseServer = (string)server;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFloatingLicense(object state, bool value)
        {
            ((
 Protection.LicenseState)state).FloatingLicense = value;
        }
        /// <summary>
        /// The key is cast to string before ApplyKey sees it: null stays null and a non-string
        /// throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicenseKey(object state, object key)
        {
            ((
 Protection.LicenseState)state).ApplyKey((string)key);
        }
        /// <summary>
        /// Same string cast rule as the key and server setters: null passes through and any other
        /// non-string type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHardwareId(object state, object hardwareId)
        {
            ((
 Protection.LicenseState)state).HardwareID = (string)hardwareId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRequireInternet(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetRequireInternet(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDesignTimeMode(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetDesignMode(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCachingEnabled(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetCaching(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLoggingEnabled(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetLogging(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrialMode(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetTrial(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOfflineMode(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetOffline(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetExtendedMode(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetExtended(value);
        }
        /// <summary>
        /// The count goes to SetRetries unchanged, with no range check here, so zero or negative
        /// values reach LicenseState as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRetryCount(object state, int count)
        {
            ((
 Protection.LicenseState)state).SetRetries(count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStrictMode(object state, bool value)
        {
            ((
 Protection.LicenseState)state).SetStrict(value);
        }
        /// <summary>
        /// Holds the tag strings that name each serialized license field, shared by Encrypt when
        /// writing and DecryptFields when matching.
        /// </summary>
        internal class LicenseFieldNames
        {
            internal static string KeyTag01;
            internal static string KeyTag02;
            internal static string KeyTag03;
            internal static string KeyTag04;
            internal static string KeyTag05;
            internal static string KeyTag06;
            internal static string KeyTag07;
            internal static string KeyTag08;
            internal static string KeyTag09;
            internal static string KeyTag10;
            internal static string KeyTag11;
            internal static string KeyTag12;
            internal static string KeyTag13;
            internal static string KeyTag14;
            internal static string KeyTag15;
            internal static string KeyTag16;
            internal static string KeyTag17;
            internal static string KeyTag18;
            internal static string KeyTag19;
            internal static string KeyTag20;
            internal static string KeyTag21;
            internal static string KeyTag22;
            internal static string KeyTag23;
            internal static string KeyTag24;
            internal static string KeyTag25;
            /// <summary>
            /// InstancesTag through ValidTag are the ten tags that Encrypt writes and DecryptFields
            /// recognizes. Changing one of these values changes both the written format and what
            /// older encrypted text can be read back.
            /// </summary>
            internal static string InstancesTag;
            internal static string RuntimeTag;
            internal static string VersionTag;
            internal static string ModeTag;
            internal static string ProductIdTag;
            internal static string StartDateTag;
            internal static string ReferenceDateTag;
            internal static string PayloadTag;
            internal static string ExpiryDateTag;
            internal static string ValidTag;
            internal static string KeyTag26;
            internal static string KeyTag27;
            public LicenseFieldNames()
            {
            }
            /// <summary>
            /// Runs once, before the first access to any tag, and fills every field from the
            /// payload at the given offsets. If a read throws here, the type fails to initialize
            /// and every later use of LicenseFieldNames throws TypeInitializationException.
            /// </summary>
            static LicenseFieldNames()
            {
                KeyTag01 =
     Loader.PayloadLoader.ReadDataString(4840);
                KeyTag02 =
     Loader.PayloadLoader.ReadDataString(4886);
                KeyTag03 =
     Loader.PayloadLoader.ReadDataString(4902);
                KeyTag04 =
     Loader.PayloadLoader.ReadDataString(4952);
                KeyTag05 =
     Loader.PayloadLoader.ReadDataString(4992);
                KeyTag06 =
     Loader.PayloadLoader.ReadDataString(5024);
                KeyTag07 =
     Loader.PayloadLoader.ReadDataString(5062);
                KeyTag08 =
     Loader.PayloadLoader.ReadDataString(5104);
                KeyTag09 =
     Loader.PayloadLoader.ReadDataString(5146);
                KeyTag10 =
     Loader.PayloadLoader.ReadDataString(5184);
                KeyTag11 =
     Loader.PayloadLoader.ReadDataString(5222);
                KeyTag12 =
     Loader.PayloadLoader.ReadDataString(5268);
                KeyTag13 =
     Loader.PayloadLoader.ReadDataString(5302);
                KeyTag14 =
     Loader.PayloadLoader.ReadDataString(5364);
                KeyTag15 =
     Loader.PayloadLoader.ReadDataString(5396);
                KeyTag16 =
     Loader.PayloadLoader.ReadDataString(5422);
                KeyTag17 =
     Loader.PayloadLoader.ReadDataString(5452);
                KeyTag18 =
     Loader.PayloadLoader.ReadDataString(5476);
                KeyTag19 =
     Loader.PayloadLoader.ReadDataString(5514);
                KeyTag20 =
     Loader.PayloadLoader.ReadDataString(5546);
                KeyTag21 =
     Loader.PayloadLoader.ReadDataString(5588);
                KeyTag22 =
     Loader.PayloadLoader.ReadDataString(5624);
                KeyTag23 =
     Loader.PayloadLoader.ReadDataString(5662);
                KeyTag24 =
     Loader.PayloadLoader.ReadDataString(5696);
                KeyTag25 =
     Loader.PayloadLoader.ReadDataString(5732);
                InstancesTag =
     Loader.PayloadLoader.ReadDataString(5760);
                RuntimeTag =
     Loader.PayloadLoader.ReadDataString(5766);
                VersionTag =
     Loader.PayloadLoader.ReadDataString(5772);
                ModeTag =
     Loader.PayloadLoader.ReadDataString(5778);
                ProductIdTag =
     Loader.PayloadLoader.ReadDataString(5784);
                StartDateTag =
     Loader.PayloadLoader.ReadDataString(5790);
                ReferenceDateTag =
     Loader.PayloadLoader.ReadDataString(5796);
                PayloadTag =
     Loader.PayloadLoader.ReadDataString(5802);
                ExpiryDateTag =
     Loader.PayloadLoader.ReadDataString(5808);
                ValidTag =
     Loader.PayloadLoader.ReadDataString(5814);
                KeyTag26 =
     Loader.PayloadLoader.ReadDataString(5820);
                KeyTag27 =
     Loader.PayloadLoader.ReadDataString(5828);
            }
        }
        /// <summary>
        /// Casts to the nested LicenseSession type and calls Run. A wrong type throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunSession(object session)
        {
            ((
 Licensing.CipherLicenseProvider.LicenseSession)session).Run();
        }
        /// <summary>
        /// Casts to LicenseRefresher and forwards to Refresh, following the same cast rule as the
        /// other wrappers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RefreshLicense(object
 refresher)
        {
            ((
 Licensing.CipherLicenseProvider.LicenseRefresher)refresher).Refresh();
        }
        /// <summary>
        /// Casts to LicenseValidator and forwards to Validate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValidateLicense(object
 validator)
        {
            ((
 Licensing.CipherLicenseProvider.LicenseValidator)validator).Validate();
        }
        /// <summary>
        /// Casts to LicenseActivator and forwards to Activate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ActivateLicense(object
 activator)
        {
            ((
 Licensing.CipherLicenseProvider.LicenseActivator)activator).Activate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object
 process)
        {
            // The argument must be a System.Diagnostics.Process. Reading ProcessName on a process
            // that has exited throws InvalidOperationException.
            return ((
 System.Diagnostics.Process)process).ProcessName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindProcessesByName(object
 name)
        {
            // Returns a Process[] typed as object. When no process has that name, the array is
            // empty rather than null.
            return System.Diagnostics.Process.GetProcessesByName((string)name);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AbsoluteValue(int value)
        {
            // Math.Abs throws OverflowException for int.MinValue, because its positive value does
            // not fit in an int.
            return System.Math.Abs(value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareDates(DateTime first, DateTime second)
        {
            // Returns a negative number, zero or a positive number as first is earlier than, equal
            // to or later than second. The comparison uses ticks only and ignores DateTime.Kind.
            return System.DateTime.Compare(first, second);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOnOrAfter(DateTime first, DateTime second)
        {
            // True when first is equal to or later than second. Like Compare, this compares ticks
            // only and does not check DateTime.Kind.
            return first >= second;
        }
        internal static bool IsTrue()
        {
            // Constant result, with no inputs and no state.
            return true;
        }
        internal static bool IsFalse()
        {
            // Constant result, the counterpart of IsTrue.
            return false;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Carries one license's values, encrypts them to a Base64 string with Encrypt, and reads
        /// them back with DecryptFields. The same key and IV must be used in both directions for
        /// the text to decrypt.
        /// </summary>
        internal class LicenseCipher
        {
            #region Fields
            /// <summary>
            /// Written and read under StartDateTag. Dates are serialized as year, month and day
            /// only, so any time of day is lost on a round trip.
            /// </summary>
            internal DateTime
            StartDate;
            internal DateTime ReferenceDate;
            /// <summary>
            /// Serialized under ExpiryDateTag, not under a tag of its own name; DecryptFields fills
            /// it from that tag.
            /// </summary>
            internal DateTime LastCheckDate;
            /// <summary>
            /// MaxInstances, RuntimeLimit, Mode and ProductId start at zero and keep that value
            /// unless DecryptFields finds their tags.
            /// </summary>
            internal int MaxInstances;
            internal int RuntimeLimit;
            internal int Version;
            internal ulong ProductId;
            internal int Mode;
            internal string Payload;
            internal bool IsValid;
            /// <summary>
            /// Working buffer shared by Encrypt, AppendField and AppendValue. After Encrypt it
            /// holds the Base64 result, not the plain text.
            /// </summary>
            private
 string serializedText;
            #endregion
            #region Constructors and Destructors
            /// <summary>
            /// Sets defaults that stay in place for any tag the decrypted text lacks.
            /// </summary>
            public LicenseCipher()
            {
                // Builds today's local date with the time part at midnight, matching the day-only
                // precision used by the serializer.
                StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ReferenceDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                LastCheckDate = new DateTime(1700, 1, 1);
                Version = 1;
                Payload = "";
                IsValid = true;
                // Encrypt clears this buffer again before writing, so this start value only
                // matters if AppendField or AppendValue is called first.
                serializedText = "";

            }
            #endregion
            #region Utils
            //Decryption algorithm
            internal bool DecryptFields(string text, byte[] key, byte[] iv)
            {
                // Convert.FromBase64String runs before the try block, so text that is not valid
                // Base64 throws FormatException to the caller instead of making the method return
                // false.
                byte[] cipherBytes =
 Convert.FromBase64String(text);
                // RijndaelManaged uses a 128-bit block and PKCS7 padding by default. The key must
                // be 16, 24 or 32 bytes and the IV 16 bytes, or CreateDecryptor throws.
                System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                // FlushFinalBlock removes the padding. A wrong key or IV usually makes this throw
                // CryptographicException, which also escapes the method rather than giving false.
                cryptoStream.FlushFinalBlock();
                byte[] plainBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                // Decodes as UTF-16 to match Encrypt's Encoding.Unicode. Using another encoding on
                // either side would garble every tag.
                text = System.Text.Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
                try
                {
                    // Splits on '|' and reads the pieces as name/value pairs. For example,
                    // "A|1|B|2" gives four parts and two pairs, A→1 and B→2. A trailing unpaired
                    // part is ignored, unknown names are skipped, and a repeated tag keeps its
                    // last value.
                    string[] parts = text.Split('|');
                    for (int index = 0; index < parts.Length / 2; index++)
                    {
                        // Tags match by exact, case-sensitive string equality against the loaded
                        // LicenseFieldNames values.
                        if (parts[index * 2] ==
 LicenseFieldNames.InstancesTag)
                            MaxInstances = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.RuntimeTag)
                            RuntimeLimit = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.VersionTag)
                            Version = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.ModeTag)
                            Mode = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.ProductIdTag)
                            ProductId = ParseULong(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.StartDateTag)
                            StartDate = ParseDate(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.ReferenceDateTag)
                            ReferenceDate = ParseDate(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.ExpiryDateTag)
                            LastCheckDate = ParseDate(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.ValidTag)
                            IsValid = ParseBool(parts[index * 2 + 1]);
                        else if (parts[index * 2] ==
 LicenseFieldNames.PayloadTag)
                            Payload = parts[index * 2 + 1];
                    }
                }
                catch
                {
                    // A parse failure returns false, but fields set from earlier pairs keep their
                    // new values, so the object can be left partly updated.
                    return false;
                }
                return true;

            }
            /// <summary>
            /// Only an exact match with the loaded string counts as true. Every other text,
            /// including different casing, gives false, and so does null.
            /// </summary>
            internal bool ParseBool(string text)
            {
                if (text ==
 Loader.PayloadLoader.ReadDataString(5834))
                    return true;
                else
                    return false;

            }
            internal int ParseInt(string text)
            {
                // Convert.ToInt32 turns null into 0. Non-numeric text throws FormatException and
                // values beyond int range throw OverflowException; DecryptFields turns both into
                // false.
                return Convert.ToInt32(text);
            }
            internal ulong ParseULong(string text)
            {
                // A negative number throws OverflowException, because ulong has no sign.
                return Convert.ToUInt64(text);
            }
            internal DateTime ParseDate(string text)
            {
                // Expects a fixed year, month, day layout at character positions 0-3, 4-5 and 6-7.
                // Text shorter than eight characters throws ArgumentOutOfRangeException, and
                // characters after position 7 are ignored.
                string year = text.Substring(0, 4);
                string month = text.Substring(4, 2);
                string day = text.Substring(6, 2);
                // An out-of-range month or day, such as month 13, makes the DateTime constructor
                // throw ArgumentOutOfRangeException.
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }

            /// <summary>
            /// Writes the ten fields in a fixed order, each one as AppendField and then
            /// AppendValue, then encrypts the UTF-16 bytes and returns them as Base64.
            /// DecryptFields does not depend on this order, because it matches by tag.
            /// </summary>
            internal string Encrypt(byte[] key, byte[] iv)
            {
                // Clearing first is required. Without it, a second call would append fields after
                // the previous Base64 output and produce text that cannot be parsed.
                serializedText = "";
                AppendField(LicenseFieldNames.InstancesTag);
                AppendValue(MaxInstances);
                AppendField(LicenseFieldNames.RuntimeTag);
                AppendValue(RuntimeLimit);
                AppendField(LicenseFieldNames.VersionTag);
                AppendValue(Version);
                AppendField(LicenseFieldNames.ModeTag);
                AppendValue(Mode);
                AppendField(LicenseFieldNames.ProductIdTag);
                // ProductId is a ulong, so AppendValue takes its ulong branch. A cast to int here
                // would lose values above int.MaxValue.
                AppendValue(ProductId);
                AppendField(LicenseFieldNames.StartDateTag);
                AppendValue(StartDate);
                AppendField(LicenseFieldNames.ReferenceDateTag);
                AppendValue(ReferenceDate);
                AppendField(LicenseFieldNames.ExpiryDateTag);
                AppendValue(LastCheckDate);
                AppendField(LicenseFieldNames.ValidTag);
                AppendValue(IsValid);
                AppendField(LicenseFieldNames.PayloadTag);
                // A null Payload fails every type check in AppendValue and throws. A Payload
                // containing '|' would shift the name/value pairing when DecryptFields splits the
                // text.
                AppendValue(Payload);

                //Encryption algorithm
                byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(serializedText);
                System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                // FlushFinalBlock adds the PKCS7 padding and must run before ToArray, or the last
                // partial block would be missing.
                cryptoStream.FlushFinalBlock();
                byte[] cipherBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                // The Base64 result is stored back in serializedText as well as being returned.
                serializedText = Convert.ToBase64String(cipherBytes);
                return serializedText;

            }
            internal void AppendField(string name)
            {
                // The separator is added only when the buffer is not empty, so the output never
                // starts with a separator.
                if (serializedText.Length > 0)
                    serializedText = serializedText + Loader.PayloadLoader.ReadDataString(5840);
                serializedText = serializedText + name;

            }
            internal void AppendValue(object value)
            {
                // A separator always goes between a name and its value. DecryptFields can only
                // pair the text back if both separators loaded here and in AppendField split as
                // '|'.
                serializedText = serializedText + Loader.PayloadLoader.ReadDataString(5846);
                // Checks the boxed value's exact type: int, DateTime, ulong, string, then bool.
                // Any other type, or a null value, reaches the final throw, and a long or a short
                // matches none of these branches.
                if (value is int)
                    serializedText = serializedText + ((int)value).ToString();
                else if (value is DateTime)
                    serializedText = serializedText + ((DateTime)value).Year.ToString(Loader.PayloadLoader.ReadDataString(5852)) + ((DateTime)value).Month.ToString(Loader.PayloadLoader.ReadDataString(5860)) + ((DateTime)value).Day.ToString(Loader.PayloadLoader.ReadDataString(5868));
                else if (value is ulong)
                    serializedText = serializedText + ((ulong)value).ToString();
                else if (value is string)
                    serializedText = serializedText + value.ToString();
                else if (value is bool)
                    if ((bool)value)
                        serializedText = serializedText + Loader.PayloadLoader.ReadDataString(5876);
                    else
                        serializedText = serializedText + Loader.PayloadLoader.ReadDataString(5882);
                else
                    throw new Exception(Loader.PayloadLoader.ReadDataString(5888));

            }
            #endregion
        }
        private partial class LicenseFailureInfo
        {
            /// <summary>
            /// Plain data holder with no logic of its own. Reference fields such as ProductName and
            /// ChildEntries start as null, and value fields start at false, 0 or DateTime.MinValue
            /// until assigned.
            /// </summary>
            internal string ProductName;
            /// <summary>
            /// ArrayList is untyped, so any element type can be stored and readers must cast each
            /// entry.
            /// </summary>
            internal ArrayList
            ChildEntries;
            internal bool AllowOffline;
            internal bool AllowRoaming;
            internal bool AutoActivate;
            internal bool CheckOnStartup;
            internal bool ShowNotice;
            internal string SupportEmail;
            internal bool EnableTelemetry;
            internal bool ForceRefresh;
            internal bool UseProxy;
            internal bool AllowTrial;
            internal bool RequireSignature;
            internal bool CompressPayload;
            internal bool EncryptStorage;
            internal bool ShowDialogs;
            internal string ContactUrl;
            internal bool LogErrors;
            internal bool TrackUsage;
            internal bool ValidateOnline;
            internal string ProxyAddress;
            internal bool ProxyAuthentication;
            internal int MaxRetries;
            internal string ProxyUser;
            internal int GraceDays;
            internal int WarningDays;
            internal bool NotifyExpiry;
            internal bool KeepHistory;
            internal int TimeoutSeconds;
            internal bool UseCache;
            /// <summary>
            /// Defaults to DateTime.MinValue until assigned, not to the current date.
            /// </summary>
            internal DateTime LastSyncDate;
            internal bool AllowRebind;
            internal int PollInterval;
            internal bool ReadOnly;
            internal int Priority;
            internal bool AllowDowngrade;
            internal int BufferSize;
            internal bool AllowMultiUser;
            internal int Port;
            internal bool UseSsl;
            internal bool IgnoreErrors;
            internal bool VerifyHash;
            internal bool CheckRevocation;
            internal bool AutoUpdate;
            internal bool AllowReinstall;
            internal bool HideInTray;
            internal bool StartMinimized;
            internal bool EnableDebugLog;
            internal bool AllowNetworkless;
            internal bool LockMachine;
            internal bool AllowExport;
            internal bool AllowImport;
            internal bool LegacyMode;
            internal bool SilentMode;
            internal bool Persistent;
            internal bool RememberChoice;
            internal string ServerUrl;
            internal string ClientId;
            internal string Tenant;
            internal string UserName;
            internal string Secret;
            internal string Region;
            internal string Environment;
            internal string Locale;
            internal string Theme;
            internal string Department;
            internal string Company;
            internal string Email;
            internal string Notes;
            /// <summary>
            /// A Hashtable keyed by object: duplicate keys throw on Add but are overwritten through
            /// the indexer, and a null key throws ArgumentNullException.
            /// </summary>
            internal Hashtable ExtraProperties;
        }
        #endregion
    }
}
