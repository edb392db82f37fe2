/*
 * Decides which License a caller gets, runs an online license check, compares machine codes, and
 * supplies a seeded pseudo-random generator and assembly-metadata helpers. GetLicense uses the
 * initialized2 flag to stop re-entrant requests: while a validation is pending, callers get a
 * TrialLicense. The real work runs either synchronously or through an asynchronous delegate whose
 * callback clears the flag and refreshes the license store; CacheLock serializes the delegate,
 * that callback and EnsureInitialized. TryValidateLicense sends a nonce-tagged request, decrypts
 * and verifies the reply, and on success replaces ValidationSession.Current. The Next* methods all
 * advance the same four rngState words, so their calls share one sequence.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Timers;
using Metadata.Tokens;

namespace Licensing
{
    internal partial class CipherLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Delegate target for the asynchronous path in GetLicense; taking CacheLock makes
        /// background validation wait for EnsureInitialized and EndLicenseRequest rather than
        /// overlap them, and it passes the same fixed arguments as the synchronous path.
        /// </summary>
        private License GetLicenseLocked(LicenseContext context, Type type, Object instance, bool allowExceptions)
        {
            lock (CacheLock)
            {
                return ValidateLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
        }

        /// <summary>
        /// GetLicense compares this result against a second read of CheckValue, and the
        /// asynchronous branch is taken only when the two reads differ.
        /// </summary>
        private static int GetCheckValue()
        {
            return CheckValue;
        }

        /// <summary>
        /// Completion callback for the delegate started in GetLicense. EndInvoke finishes the call
        /// and discards its License, which the original caller never sees because it already got a
        /// TrialLicense. Clearing initialized2 lets the next GetLicense validate again, and Refresh
        /// lets the store pick up what the validation produced.
        /// </summary>
        private void EndLicenseRequest(IAsyncResult result)
        {
            lock (CacheLock)
            {
                // The IAsyncResult passed to a delegate's callback is a remoting AsyncResult,
                // which is how the original delegate is recovered for EndInvoke.
                AsyncResult asyncResult = (AsyncResult)result;
                LicenseCreatorHandler handler = (LicenseCreatorHandler)asyncResult.AsyncDelegate;
                handler.EndInvoke(result);
                initialized2 = false;
                ProtectionHost.LicenseStore.Refresh();
            }
        }

        /// <summary>
        /// initialized2 acts as an in-progress flag: any call that arrives while it is set,
        /// including a nested call made during ValidateLicense itself, gets a TrialLicense with an
        /// empty string instead of recursing.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            ProtectionHost.LicenseStore.LicenseRequested = true;
            if (initialized2)
            {
                return new TrialLicense(this, "");
            }
            initialized2 = true;
            if (GetCheckValue() != CheckValue)
            {
                LicenseCreatorHandler handler = new LicenseCreatorHandler(GetLicenseLocked);
                handler.BeginInvoke(context, type, instance, allowExceptions, new AsyncCallback(EndLicenseRequest), null);
                // The caller receives a trial license at once; the real result from the background
                // validation is dropped in EndLicenseRequest.
                return new TrialLicense(this, "");
            }
            License license = ValidateLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            // Only reached when ValidateLicense returns normally; if it throws, initialized2 stays
            // set and every later call receives a TrialLicense.
            initialized2 = false;
            ProtectionHost.LicenseStore.Refresh();
            return license;
        }

        /// <summary>
        /// One-shot start-up validation: initialized is set before taking the lock, so a second
        /// call returns immediately even while the first is still validating. The type checked is
        /// resolved from a metadata token through TokenResolver, and true is passed both as the
        /// instance and for allowExceptions.
        /// </summary>
        internal static void EnsureInitialized()
        {
            if (!initialized)
            {
                initialized = true;
                lock (CacheLock)
                {
                    new CipherLicenseProvider().ValidateLicense(null, Type.GetTypeFromHandle(TokenResolver.GetTypeHandle(33554447)), true, true, false, false, false, "", "", null, false, false, false);
                    ProtectionHost.LicenseStore.Refresh();
                }
            }
        }

        /// <summary>
        /// Builds a message from the assembly's folder (via GetApplicationDirectory with the
        /// current LicenseManager context), the assembly's simple name, a stored string and the
        /// caller's detail.
        /// </summary>
        internal static string FormatLicenseMessage(String detail)
        {
            string directory = GetApplicationDirectory(LicenseManager.CurrentContext);
            return string.Format("The licenses.licx file was not found: You must create a licenses.licx file and mark it as 'Embedded Resource'. It must contain the following line: {0}, {1}", directory, typeof(StringTable).Assembly.GetName().Name + Loader.PayloadLoader.ReadDataString(266) + detail);
        }

        internal static string FormatTempPathMessage(String detail)
        {
            // The path is the system temp folder followed by a fixed file name, and the second
            // value joins the assembly name, a stored string and detail.
            return string.Format("Error writing {0}do5jdbtmdpoze4fsem2dfm.dll: {1}", Path.GetTempPath(), typeof(StringTable).Assembly.GetName().Name + Loader.PayloadLoader.ReadDataString(298) + detail);
        }

        /// <summary>
        /// Returns the MD5 of text as 32 uppercase hex digits with no separators, or an empty
        /// string for null or empty input. Encoding.Default is the machine's ANSI code page, so
        /// non-ASCII text can hash differently on machines with other code pages.
        /// </summary>
        internal static string ComputeMd5Hex(String text)
        {
            if (text == null || text.Length == 0)
            {
                return String.Empty;
            }
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(text);
            byte[] hash = md5.ComputeHash(bytes);
            // BitConverter gives "9E-10-..." for the 16 hash bytes; removing the dashes leaves the
            // 32-character form.
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// At design time the LicenseContext can supply an ITypeResolutionService that knows where
        /// the assembly was loaded from; that answer wins when available, otherwise the runtime
        /// location of the assembly holding StringTable is used.
        /// </summary>
        internal static string GetApplicationDirectory(LicenseContext context)
        {
            string path = null;
            if (context != null)
            {
                ITypeResolutionService resolver = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                if (resolver != null)
                {
                    path = Path.GetDirectoryName(resolver.GetPathOfAssembly(typeof(StringTable).Assembly.GetName()));
                }
            }
            if (path != null)
            {
                return path;
            }
            path = typeof(StringTable).Assembly.CodeBase;
#pragma warning disable CA1310 // Specify StringComparison for correctness
            if (path.StartsWith("file:///"))
            {
#pragma warning restore CA1310 // Specify StringComparison for correctness
                path = path.Replace("file:///", "");
            }
            else
            {
                path = typeof(StringTable).Module.FullyQualifiedName;
            }
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Only the first state word comes from the seed, the other three are fixed constants, so
        /// equal seeds always reproduce the same sequence across every Next* method.
        /// </summary>
        internal void SeedRandom(int seed)
        {
            rngStateA = (UInt32)seed;
            rngStateB = RngMultiplierA;
            rngStateC = RngMultiplierB;
            rngStateD = RngOffset;
        }

        /// <summary>
        /// One xorshift step over four 32-bit words: the oldest word is mixed with shifts 11 and 8,
        /// the newest with shift 19, and the words rotate down. The top bit is masked off, and
        /// int.MaxValue is rejected by drawing again, so results lie in 0 to int.MaxValue minus 1.
        /// </summary>
        internal int NextInt()
        {
            uint mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (mixed ^ (mixed >> 8));

            UInt32 value = rngStateD & 0x7FFFFFFF;
            if (value == 0x7FFFFFFF)
            {
                return NextInt();
            }
            else
            {
                return (int)value;
            }
        }

        /// <summary>
        /// The negative check runs before the state advances, so a rejected call leaves the
        /// sequence untouched; maxValue 0 still consumes a step and returns 0. The result is the
        /// masked 31-bit draw times IntToDoubleScale times maxValue, truncated toward zero.
        /// </summary>
        internal int NextIntBelow(int maxValue)
        {
            if (maxValue < 0)
            {
                throw new Exception(Loader.PayloadLoader.ReadDataString(350) + maxValue.ToString() + Loader.PayloadLoader.ReadDataString(376));
            }

            uint mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            return (int)(IntToDoubleScale * (Int32.MaxValue & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (mixed ^ (mixed >> 8)))) * maxValue);
        }

        /// <summary>
        /// Any value outside the requested bounds is replaced by maxValue, so callers always get a
        /// result within minValue and maxValue inclusive.
        /// </summary>
        internal int NextIntRange(int minValue, int maxValue)
        {
            int value = NextIntInRange(minValue, maxValue);

            if (value < minValue || value > maxValue)
            {
                return maxValue;
            }
            return value;
        }

        /// <summary>
        /// Throws before advancing the state when the bounds are reversed. maxValue minus minValue
        /// is computed in int and can wrap: for int.MinValue and int.MaxValue it becomes -1, and
        /// the overflow branch then uses the full unsigned 32-bit draw with UIntToDoubleScale and
        /// the exact 64-bit span 4294967295.
        /// </summary>
        private int NextIntInRange(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new Exception(Loader.PayloadLoader.ReadDataString(428));
            }

            uint mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            int range = (maxValue - minValue);

            if (range < 0)
            {
                return minValue + (int)(UIntToDoubleScale * (rngStateD = rngStateD ^ (rngStateD >> 19) ^ (mixed ^ (mixed >> 8))) * ((Int64)maxValue - (Int64)minValue));
            }
            return minValue + (int)(IntToDoubleScale * (Int32.MaxValue & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (mixed ^ (mixed >> 8)))) * range);
        }

        /// <summary>
        /// Same step and 31-bit mask as NextIntBelow, returned as the scaled double without
        /// multiplying by a bound.
        /// </summary>
        internal double NextDouble()
        {
            uint mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            return IntToDoubleScale * (Int32.MaxValue & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (mixed ^ (mixed >> 8))));
        }

        /// <summary>
        /// Works on local copies of the state and writes them back at the end, so the generator
        /// continues exactly as if NextUInt had been called once per four bytes. Each draw fills
        /// four bytes low byte first; for a 6-byte buffer the loop fills bytes 0 to 3, then one
        /// more draw supplies bytes 4 and 5. An empty buffer consumes no state.
        /// </summary>
        internal void FillRandomBytes(byte[] buffer)
        {
            uint stateA = rngStateA;
            uint stateB = rngStateB;
            uint stateC = rngStateC;
            uint stateD = rngStateD;

            int index = 0;
            uint mixed;

            // limit is Length minus 3 so a full group of four bytes always fits before the loop
            // writes it.
            for (int limit = buffer.Length - 3; index < limit;)
            {
                mixed = stateA ^ (stateA << 11);
                stateA = stateB;
                stateB = stateC;
                stateC = stateD;

                stateD = (stateD ^ (stateD >> 19)) ^ (mixed ^ (mixed >> 8));

                buffer[index++] = (byte)stateD;
                buffer[index++] = (byte)(stateD >> 8);
                buffer[index++] = (byte)(stateD >> 16);
                buffer[index++] = (byte)(stateD >> 24);
            }

            // Up to three trailing bytes take the low bytes of one extra draw; its unused high
            // bytes are discarded.
            if (index < buffer.Length)
            {
                mixed = stateA ^ (stateA << 11);
                stateA = stateB;
                stateB = stateC;
                stateC = stateD;

                stateD = (stateD ^ (stateD >> 19)) ^ (mixed ^ (mixed >> 8));
                buffer[index++] = (byte)stateD;
                if (index < buffer.Length)
                {
                    buffer[index++] = (byte)(stateD >> 8);
                    if (index < buffer.Length)
                    {
                        buffer[index++] = (byte)(stateD >> 16);
                        if (index < buffer.Length)
                        {
                            buffer[index] = (byte)(stateD >> 24);
                        }
                    }
                }
            }

            rngStateA = stateA;
            rngStateB = stateB;
            rngStateC = stateC;
            rngStateD = stateD;
        }

        /// <summary>
        /// Returns the full 32-bit state word with no masking, so every uint value is possible.
        /// </summary>
        internal UInt32 NextUInt()
        {
            UInt32 mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            return rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (mixed ^ (mixed >> 8));
        }

        /// <summary>
        /// Unlike NextInt this does not reject int.MaxValue, so the range is 0 to int.MaxValue
        /// inclusive.
        /// </summary>
        internal int NextInt31()
        {
            UInt32 mixed = rngStateA ^ (rngStateA << 11);
            rngStateA = rngStateB;
            rngStateB = rngStateC;
            rngStateC = rngStateD;

            return (Int32.MaxValue & (int)(rngStateD = rngStateD ^ (rngStateD >> 19) ^ (mixed ^ (mixed >> 8))));
        }

        /// <summary>
        /// One 32-bit draw is spent across many calls: bitMask starts at HighBitMask after a draw
        /// and shifts right one place per call, and a new draw happens only when it has reached 1.
        /// The result is true when the selected bit is zero.
        /// </summary>
        internal bool NextBit()
        {
            if (bitMask == 1)
            {
                uint mixed = rngStateA ^ (rngStateA << 11);
                rngStateA = rngStateB;
                rngStateB = rngStateC;
                rngStateC = rngStateD;

                rngLastValue = rngStateD = (rngStateD ^ (rngStateD >> 19)) ^ (mixed ^ (mixed >> 8));
                bitMask = HighBitMask;
                return (rngLastValue & bitMask) == 0;
            }
            return (rngLastValue & (bitMask = bitMask >> 1)) == 0;
        }

        private void EmptyHook()
        {
        }

        /// <summary>
        /// File times count 100-nanosecond ticks, so 10000000 is one second: if two elapsed events
        /// arrive less than a second apart the process is ended with exit code 1, otherwise the
        /// time is recorded for the next comparison.
        /// </summary>
        private static void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            if (Math.Abs(DateTime.Now.ToFileTimeUtc() - lastCheckTime.ToFileTimeUtc()) < 10000000)
            {
                TerminateProcess(GetCurrentProcess(), 1);
            }
            lastCheckTime = DateTime.Now;
        }

        /// <summary>
        /// Returns false instead of throwing when either range would run past its array; a count of
        /// 0 returns true.
        /// </summary>
        private static bool BytesMatchAt(Byte[] first, Byte[] second, int firstOffset, int secondOffset, int count)
        {
            if (firstOffset + count > first.Length || secondOffset + count > second.Length)
                return false;

            for (int index = 0; index < count; index++)
            {
                if (first[firstOffset + index] != second[secondOffset + index])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// When ShowInvalidMessage is set, info.Theme is shown as the message. With AutoUpdate, a
        /// watchdog timer is started first (first tick after 90 seconds, then every 30 seconds),
        /// held in a static field so it stays referenced, and the main window is disabled; after
        /// ShowMessage returns, the process is ended with exit code 1. Without AutoUpdate the
        /// method only shows the message, if any.
        /// </summary>
        private static void HandleInvalidLicense(LicenseFailureInfo info)
        {
            if (info.ShowInvalidMessage == true)
            {
                String message = info.Theme;
                if (info.AutoUpdate)
                {
                    ExpiryWatchdog.ActiveTimer = new System.Threading.Timer(new TimerCallback(new ExpiryWatchdog().OnTick), null, 90000, 30000);
                    try
                    {
                        //Make it modal to force user to notice the error.
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch { }
                }
                ShowMessage(message);
            }

            if (info.AutoUpdate)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same sequence as HandleInvalidLicense, but gated by RememberChoice and showing
        /// info.Company.
        /// </summary>
        private static void HandleExpiredLicense(LicenseFailureInfo info)
        {
            if (info.RememberChoice == true)
            {
                String message = info.Company;
                if (info.AutoUpdate)
                {
                    ExpiryWatchdog.ActiveTimer = new System.Threading.Timer(new TimerCallback(new ExpiryWatchdog().OnTick), null, 90000, 30000);
                    try
                    {
                        //Make it modal to force user to notice the error.
                        EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch { }
                }
                ShowMessage(message);
            }

            if (info.AutoUpdate)
            {
                try
                {
                    TerminateProcess(GetCurrentProcess(), 1);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true only when the reply decrypts, passes VerifySignature, is marked valid and
        /// echoes the nonce; every failure, including any exception, sets status and calls one of
        /// the two handlers. On success status is left as the caller passed it.
        /// </summary>
        private static bool TryValidateLicense(byte[] key, byte[] iv, byte[] payload, LicenseFailureInfo requestInfo, LicenseFailureInfo failureInfo, ref LicenseStatus.LicenseHandler status)
        {
            try
            {

                RandomNumberGenerator rnd = new RNGCryptoServiceProvider();
                byte[] nonce = new byte[8];
                rnd.GetBytes(nonce);
                // The nonce proves the reply answers this request; a reply carrying any other
                // nonce is treated as invalid.
                ulong nonceValue = BitConverter.ToUInt64(nonce, 0);

                byte[] fingerprint = Encoding.Unicode.GetBytes(ComputeMachineFingerprint(true, true, true, true, true, true));
                byte[] payloadLength = BitConverter.GetBytes(payload.Length);

                // Request layout: byte 0 is 0, bytes 1 to 8 the nonce, byte 9 the fingerprint
                // length, bytes 10 to 13 the payload length in BitConverter's machine byte order,
                // then the fingerprint and payload. A 29-character fingerprint is 58 UTF-16 bytes,
                // so a 100-byte payload gives 14 + 58 + 100 = 172 bytes.
                byte[] request = new byte[14 + fingerprint.Length + payload.Length];

                request[0] = 0;
                Array.Copy(nonce, 0, request, 1, 8);

                // Convert.ToByte throws for a fingerprint longer than 255 bytes, which the catch
                // below turns into Invalid.
                request[9] = Convert.ToByte(fingerprint.Length);
                Array.Copy(payloadLength, 0, request, 10, 4);
                Array.Copy(fingerprint, 0, request, 14, fingerprint.Length);
                Array.Copy(payload, 0, request, 14 + fingerprint.Length, payload.Length);

                LicenseDecryptor decryptor = new LicenseDecryptor(requestInfo.SupportEmail);

                byte[] response = decryptor.Exchange(request);

                // A leading 1 means expired and is tested first; the null and empty check that
                // follows covers the remaining unusable replies.
                if (response != null && response.Length > 0 && response[0] == 1)
                {
                    status = LicenseStatus.LicenseHandler.Expired;
                    HandleExpiredLicense(failureInfo);
                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    status = LicenseStatus.LicenseHandler.Invalid;
                    HandleInvalidLicense(failureInfo);
                    return false;
                }

                byte[] decrypted = new byte[0];

                // The whole reply, including its first byte, is decrypted with AES-compatible
                // Rijndael in CBC mode and the default PKCS7 padding; a wrong key or damaged data
                // throws and ends as Invalid.
                RijndaelManaged cipher = new RijndaelManaged();
                cipher.Mode = CipherMode.CBC;
                ICryptoTransform transform = cipher.CreateDecryptor(key, iv);

                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);

                cryptoStream.Write(response, 0, response.Length);
                cryptoStream.FlushFinalBlock();
                decrypted = output.ToArray();

                output.Close();
                cryptoStream.Close();

                if (failureInfo.VerifySignature(decrypted))
                {
                    MemoryStream input = new MemoryStream(decrypted);
                    BinaryReader reader = new BinaryReader(input);
                    input.Position = 0;
                    // Decrypted layout: an Int32 signature length, the signature, then the body;
                    // body byte 0 must be 0, bytes 1 to 8 the nonce, 9 to 24 a session Guid, 25 to
                    // 28 a session value, 29 to 32 the refresh interval in seconds. A body shorter
                    // than 33 bytes throws and ends as Invalid.
                    int signatureLength = reader.ReadInt32();
                    byte[] signature = reader.ReadBytes(signatureLength);
                    byte[] body = reader.ReadBytes((int)(input.Length - 4 - signature.Length));
                    reader.Close();

                    if (body.Length > 0 && body[0] == 0)
                    {
                        if (BytesMatchAt(nonce, body, 0, 1, 8))
                        {
                            byte[] sessionBytes = new byte[16];
                            Array.Copy(body, 9, sessionBytes, 0, 16);
                            Guid sessionId = new Guid(sessionBytes);

                            int sessionValue = BitConverter.ToInt32(body, 25);
                            int refreshSeconds = BitConverter.ToInt32(body, 29);

                            // Only one session is kept; the old one is closed before its
                            // replacement is stored.
                            if (ValidationSession.Current != null)
                                ValidationSession.Current.Close();

                            ValidationSession.Current = new ValidationSession(nonceValue, fingerprint, sessionId, sessionValue, requestInfo.SupportEmail, refreshSeconds, failureInfo);

                            // Interval is in seconds, so 300 gives a 300000 ms first delay and
                            // period; with 0 the callback runs once immediately and does not
                            // repeat.
                            ValidationSession.Current.RefreshTimer = new System.Threading.Timer(new TimerCallback(ValidationSession.Current.OnRefresh), null, refreshSeconds * 1000, refreshSeconds * 1000);
                            return true;
                        }
                        else
                        {
                            status = LicenseStatus.LicenseHandler.Invalid;
                            HandleInvalidLicense(failureInfo);
                            return false;
                        }
                    }
                    else
                    {
                        status = LicenseStatus.LicenseHandler.Expired;
                        HandleExpiredLicense(failureInfo);
                        return false;
                    }
                }
                else
                {
                    status = LicenseStatus.LicenseHandler.Invalid;
                    HandleInvalidLicense(failureInfo);
                    return false;
                }

            }
            catch
            {
                status = LicenseStatus.LicenseHandler.Invalid;
                HandleInvalidLicense(failureInfo);
                return false;
            }
        }

        /// <summary>
        /// Compares info.MachineCode with up to three freshly computed 29-character fingerprints
        /// made of six 4-character groups at offsets 0, 5, 10, 15, 20 and 25; each flag in info
        /// enables one group. A fingerprint of any other length fails outright. A later generator
        /// is tried only while mismatches exceed WarningDays, and the count left afterwards must
        /// not exceed tolerance: with tolerance 1, two differing groups return false.
        /// </summary>
        private static bool CheckLicenseFields(int tolerance, LicenseFailureInfo info)
        {
            string fingerprint = ComputeMachineFingerprint(info.UseProxy, info.AllowTrial, info.LogErrors, info.ForceRefresh, info.RequireSignature, info.CompressPayload);

            if (fingerprint.Length == 29)
            {
                int mismatches = 0;

                // MachineCode must hold at least 29 characters when a group is enabled, or
                // Substring throws, and nothing here catches it.
                if (info.RequireSignature && (info.MachineCode.Substring(0, 4) != fingerprint.Substring(0, 4)))
                    mismatches++;
                if (info.UseProxy && (info.MachineCode.Substring(5, 4) != fingerprint.Substring(5, 4)))
                    mismatches++;
                if (info.AllowTrial && (info.MachineCode.Substring(10, 4) != fingerprint.Substring(10, 4)))
                    mismatches++;
                if (info.LogErrors && (info.MachineCode.Substring(15, 4) != fingerprint.Substring(15, 4)))
                    mismatches++;
                if (info.ForceRefresh && (info.MachineCode.Substring(20, 4) != fingerprint.Substring(20, 4)))
                    mismatches++;
                if (info.CompressPayload && (info.MachineCode.Substring(25, 4) != fingerprint.Substring(25, 4)))
                    mismatches++;

                if ((info.WarningDays - mismatches) < 0)
                {
                    fingerprint = ComputeFingerprintV2(info.UseProxy, info.AllowTrial, info.LogErrors, info.ForceRefresh, info.RequireSignature, info.CompressPayload);

                    // If this fingerprint has the wrong length, mismatches keeps the count from
                    // the previous fingerprint and the next comparison uses that.
                    if (fingerprint.Length == 29)
                    {
                        mismatches = 0;

                        if (info.RequireSignature && (info.MachineCode.Substring(0, 4) != fingerprint.Substring(0, 4)))
                            mismatches++;
                        if (info.UseProxy && (info.MachineCode.Substring(5, 4) != fingerprint.Substring(5, 4)))
                            mismatches++;
                        if (info.AllowTrial && (info.MachineCode.Substring(10, 4) != fingerprint.Substring(10, 4)))
                            mismatches++;
                        if (info.LogErrors && (info.MachineCode.Substring(15, 4) != fingerprint.Substring(15, 4)))
                            mismatches++;
                        if (info.ForceRefresh && (info.MachineCode.Substring(20, 4) != fingerprint.Substring(20, 4)))
                            mismatches++;
                        if (info.CompressPayload && (info.MachineCode.Substring(25, 4) != fingerprint.Substring(25, 4)))
                            mismatches++;
                    }

                    if ((info.WarningDays - mismatches) < 0)
                    {
                        fingerprint = ComputeFingerprint(info.UseProxy, info.AllowTrial, info.LogErrors, info.ForceRefresh, info.RequireSignature, info.CompressPayload);

                        if (fingerprint.Length == 29)
                        {
                            mismatches = 0;

                            if (info.RequireSignature && (info.MachineCode.Substring(0, 4) != fingerprint.Substring(0, 4)))
                                mismatches++;
                            if (info.UseProxy && (info.MachineCode.Substring(5, 4) != fingerprint.Substring(5, 4)))
                                mismatches++;
                            if (info.AllowTrial && (info.MachineCode.Substring(10, 4) != fingerprint.Substring(10, 4)))
                                mismatches++;
                            if (info.LogErrors && (info.MachineCode.Substring(15, 4) != fingerprint.Substring(15, 4)))
                                mismatches++;
                            if (info.ForceRefresh && (info.MachineCode.Substring(20, 4) != fingerprint.Substring(20, 4)))
                                mismatches++;
                            if (info.CompressPayload && (info.MachineCode.Substring(25, 4) != fingerprint.Substring(25, 4)))
                                mismatches++;
                        }
                    }
                }

                if ((tolerance - mismatches) < 0)
                    return false;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Returns the first matching attribute's text, or an empty string when the type is not
        /// handled; an assembly without the attribute makes the [0] index throw, which the catch
        /// also turns into an empty string.
        /// </summary>
        private string GetAssemblyAttribute(Assembly assembly, Type attributeType)
        {
            try
            {
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return company.Company.ToString();
                }
                else if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return copyright.Copyright.ToString();
                }
                else if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return description.Description.ToString();
                }
                else if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return product.Product.ToString();
                }
                else if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return title.Title.ToString();
                }
                else if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademark.Trademark.ToString();
                }
                else if (attributeType == typeof(Version))
                {
                    // Two stored substrings are removed from the version text before it is
                    // returned.
                    Version version = assembly.GetName().Version;
                    return version.ToString().Replace(Loader.PayloadLoader.ReadDataString(1694), "").Replace(Loader.PayloadLoader.ReadDataString(1702), "");
                }
                else if (attributeType == typeof(string))
                {
                    // typeof(string) selects the assembly's simple name rather than an attribute.
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }
    }
}
