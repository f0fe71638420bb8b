/*
 * Builds machine-bound license key strings from hardware identifiers and reads assembly metadata
 * and the running program's path. BuildKey picks one of three builders by comparing a mode string.
 * Each builder holds the shared SyncRoot lock, hashes each enabled identifier through
 * CryptoHelper.aye, and joins two formatted bytes per identifier into six groups. Any group that
 * is turned off is filled from a hash of the key text built so far, so each filler group depends
 * on every earlier group. When a cached key of at least 29 characters exists and caching is
 * requested, FormatKeyParts rebuilds the output from the cached groups instead of querying
 * hardware again.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Threading;
using Support;

namespace App.Licensing
{
    internal partial class EncryptedLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Returns the text of one assembly-level attribute chosen by att, or an empty string. Only
        /// the six listed attribute types plus Version and AssemblyName are recognised, and any
        /// other type gives "".
        /// </summary>
        private string GetAssemblyAttribute(System.Reflection.Assembly htmlDir, Type att)
        {
            string result;
            try
            {
                if (att == typeof(AssemblyCompanyAttribute))
                {
                    // Indexing [0] throws when the assembly lacks the attribute; the catch below
                    // turns that into "", so a missing attribute never escapes as an exception.
                    AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyCompanyAttribute.Company.ToString();
                }
                else if (att == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute assemblyCopyrightAttribute = (AssemblyCopyrightAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyCopyrightAttribute.Copyright.ToString();
                }
                else if (att == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute assemblyDescriptionAttribute = (AssemblyDescriptionAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyDescriptionAttribute.Description.ToString();
                }
                else if (att == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyProductAttribute.Product.ToString();
                }
                else if (att == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyTitleAttribute.Title.ToString();
                }
                else if (att == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute assemblyTrademarkAttribute = (AssemblyTrademarkAttribute)htmlDir.GetCustomAttributes(att, false)[0];
                    result = assemblyTrademarkAttribute.Trademark.ToString();
                }
                else if (att == typeof(Version))
                {
                    // For Version the value comes from the assembly name rather than from an
                    // attribute. Two fixed substrings are stripped from the dotted version text
                    // before it is returned.
                    Version version = htmlDir.GetName().Version;
                    result = version.ToString().Replace(CryptoHelper.ayg(1552), "").Replace(CryptoHelper.ayg(1560), "");
                }
                else
                {
                    // AssemblyName is used only as a selector here, and the result is the
                    // assembly's simple name, not its full display name.
                    if (att == typeof(System.Reflection.AssemblyName))
                    {
                        result = htmlDir.GetName().Name;
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            catch
            {
                // Any failure, including a missing attribute or a null property value, yields an
                // empty string instead of an exception.
                result = "";
            }
            return result;
        }

        internal static void ShowMessage(string message)
        {
            return;
        }

        internal static void LogMessage(string message)
        {
            return;
        }

        /// <summary>
        /// Resolves the path of the program that started the process and stores it in
        /// CachedAssemblyPath, so the lookup is done at most once while the cached value stays
        /// non-null. On any exception outside the inner handler it returns "" without caching.
        /// </summary>
        private static string GetAssemblyPath()
        {
            string result;
            try
            {
                if (CachedAssemblyPath == null)
                {
                    // GetEntryAssembly returns null when the process was not started from a
                    // managed executable, which is why a native lookup is tried first.
                    System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        try
                        {
                            const int MAX_PATH = 260;
                            System.Text.StringBuilder sb = new System.Text.StringBuilder(MAX_PATH);

                            // With a zero module handle, the Win32 GetModuleFileName call reports
                            // the file of the process's own executable into the 260-character
                            // buffer.
                            GetModuleFileName(System.IntPtr.Zero, sb, sb.Capacity);
                            CachedAssemblyPath = System.IO.Path.GetFullPath(sb.ToString());
                        }
                        catch
                        {
                            string text = entryAssembly.EscapedCodeBase;
                            Uri uri = new Uri(text);
                            if (uri.Scheme == CryptoHelper.ayg(1566))
                            {
                                CachedAssemblyPath = EncryptedLicenseProvider.ToFilePath(text);
                            }
                            else
                            {
                                CachedAssemblyPath = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        // The code base is a URI, so it must be parsed before it can be compared
                        // by scheme or turned into a plain path.
                        string text2 = entryAssembly.EscapedCodeBase;
                        Uri uri2 = new Uri(text2);
                        // Only URIs whose scheme matches the expected constant are converted to a
                        // local file path; any other scheme is kept as the full URI text.
                        if (uri2.Scheme == CryptoHelper.ayg(1566))
                        {
                            CachedAssemblyPath = EncryptedLicenseProvider.ToFilePath(text2);
                        }
                        else
                        {
                            CachedAssemblyPath = uri2.ToString();
                        }
                    }


                }
                // Reached both on a fresh lookup and on later calls, where only the cached value
                // is read.
                result = CachedAssemblyPath;
            }
            catch
            {
                result = "";
            }
            return result;
        }

        internal static string ToFilePath(string location)
        {
            Uri uri = new Uri(location);
            return uri.LocalPath + uri.Fragment;
        }

        /// <summary>
        /// Builds the primary key from system id, serial, MAC address (GetMacAddressFallback),
        /// processor, device name and BIOS serial, in that fixed group order. The caller's flags
        /// choose which groups come from hardware; the rest are derived fillers.
        /// </summary>
        internal static string BuildPrimaryKey(bool useSerial, bool useMac, bool useProcessor, bool useDevice, bool useSystemId, bool useBios, bool useCached)
        {
            object obj = EncryptedLicenseProvider.SyncRoot;
            string key;
            byte[] systemIdBytes;
            byte[] serialBytes;
            byte[] serialFillBytes;
            byte[] processorBytes;
            byte[] processorFillBytes;
            byte[] deviceBytes;
            byte[] deviceFillBytes;
            byte[] biosBytes;
            bool lockTaken = default;
            string result;
            try
            {
                // The Enter overload that takes ref lockTaken lets the finally block release the
                // lock only if it was really acquired, even when an exception interrupts Enter.
                Monitor.Enter(obj, ref lockTaken);
                // FormatKeyParts reads 4-character groups at offsets 0, 5, 10, 15, 20 and 25, so a
                // cached key needs at least 25 + 4 = 29 characters. A shorter or null cache forces
                // a fresh build.
                if (useCached && EncryptedLicenseProvider.PrimaryKey != null && EncryptedLicenseProvider.PrimaryKey.Length >= 29)
                {
                    // This method reads PrimaryKey but never assigns it, so the cache must be
                    // filled somewhere else for this path to run.
                    result = FormatKeyParts(EncryptedLicenseProvider.PrimaryKey, useSerial, useMac, useProcessor, useDevice, useSystemId, useBios);
                }
                else
                {
                    key = "";
                    if (useSystemId)
                    {
                        // Each identifier is encoded as UTF-16 and passed through aye. Only bytes
                        // 3 and 11 of the output are kept, so aye must return at least 12 bytes.
                        systemIdBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemId()));
                        // Both bytes use the same format string, and a separator constant ends
                        // every group except the last, which keeps the groups aligned with the
                        // offsets FormatKeyParts expects.
                        key = systemIdBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + systemIdBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        // When system id is off, a fixed constant takes the place of the first
                        // group, and FormatKeyParts uses the same constant so that both paths
                        // agree.
                        key = CryptoHelper.ayg(1586);
                    }
                    if (useSerial)
                    {
                        serialBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemSerialWmi()));
                        key += serialBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + serialBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        // The filler for a disabled group is a hash of the key built so far, so it
                        // changes whenever any earlier group changes. For example, turning
                        // useSystemId on changes this serial filler even though the serial itself
                        // was never read.
                        serialFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += serialFillBytes[6].ToString(CryptoHelper.ayg(1578));
                        key = key + serialFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useMac)
                    {
                        byte[] macBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetMacAddressFallback()));
                        key += macBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + macBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        // This filler reads byte 15 of the hash, so aye must return at least 16
                        // bytes whenever the MAC group is disabled.
                        byte[] macFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += macFillBytes[15].ToString(CryptoHelper.ayg(1578));
                        key = key + macFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useProcessor)
                    {
                        processorBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetProcessorIdentifier()));
                        key += processorBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + processorBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        processorFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += processorFillBytes[2].ToString(CryptoHelper.ayg(1578));
                        key = key + processorFillBytes[14].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useDevice)
                    {
                        deviceBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetDeviceName()));
                        key += deviceBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + deviceBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        deviceFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += deviceFillBytes[1].ToString(CryptoHelper.ayg(1578));
                        key = key + deviceFillBytes[9].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useBios)
                    {
                        // The BIOS group is last and gets no trailing separator, which matches the
                        // 29-character length checked above.
                        biosBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetBiosSerial()));
                        key += biosBytes[3].ToString(CryptoHelper.ayg(1578));
                        key += biosBytes[11].ToString(CryptoHelper.ayg(1578));
                    }
                    else
                    {
                        // The BIOS filler hashes all five earlier groups with their separators, so
                        // it depends on the whole rest of the key.
                        byte[] biosFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += biosFillBytes[6].ToString(CryptoHelper.ayg(1578));
                        key += biosFillBytes[8].ToString(CryptoHelper.ayg(1578));
                    }
                    // The freshly built key is returned but not stored in PrimaryKey, so the next
                    // call with the same flags queries the hardware again.
                    result = key;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            return result;
        }

        internal static string GetDefaultValue()
        {
            return CryptoHelper.ayg(230);
        }

        /// <summary>
        /// Returns a fixed constant; BuildKey compares it with a second constant to choose the
        /// builder.
        /// </summary>
        internal static string GetSelectedMode()
        {
            return CryptoHelper.ayg(1600);
        }

        /// <summary>
        /// Selects the secondary or the fallback builder and always asks it to use its cache. The
        /// primary builder is never chosen on this path.
        /// </summary>
        internal static string BuildKey(bool useSerial, bool useMac, bool useProcessor, bool useDevice, bool useSystemId, bool useBios)
        {
            if (EncryptedLicenseProvider.GetSelectedMode() == CryptoHelper.ayg(1608))
            {
                // The final argument true lets the call reuse SecondaryKey when it holds at least
                // 29 characters.
                return EncryptedLicenseProvider.BuildSecondaryKey(useSerial, useMac, useProcessor, useDevice, useSystemId, useBios, true);
            }
            return EncryptedLicenseProvider.BuildFallbackKey(useSerial, useMac, useProcessor, useDevice, useSystemId, useBios, true);
        }

        /// <summary>
        /// Works the same way as BuildPrimaryKey, with its own cache field SecondaryKey. The fifth
        /// group comes from GetDiskSerial instead of a device name, so both keys can match
        /// everywhere except that group and any filler computed after it.
        /// </summary>
        internal static string BuildSecondaryKey(bool useSerial, bool useMac, bool useProcessor, bool useDevice, bool useSystemId, bool useBios, bool useCached)
        {
            object obj = EncryptedLicenseProvider.SyncRoot;
            string key;
            byte[] systemIdBytes;
            byte[] serialFillBytes;
            byte[] macBytes;
            byte[] macFillBytes;
            byte[] processorBytes;
            byte[] processorFillBytes;
            byte[] diskBytes;
            byte[] diskFillBytes;
            byte[] biosBytes;
            byte[] biosFillBytes;
            bool lockTaken = default;
            string result;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                // The length check follows the same 29-character rule that FormatKeyParts needs;
                // see BuildPrimaryKey.
                if (useCached && EncryptedLicenseProvider.SecondaryKey != null && EncryptedLicenseProvider.SecondaryKey.Length >= 29)
                {
                    result = FormatKeyParts(EncryptedLicenseProvider.SecondaryKey, useSerial, useMac, useProcessor, useDevice, useSystemId, useBios);
                }
                else
                {
                    key = "";
                    if (useSystemId)
                    {
                        systemIdBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemId()));
                        key = systemIdBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + systemIdBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        key = CryptoHelper.ayg(1586);
                    }
                    if (useSerial)
                    {
                        byte[] serialBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemSerialWmi()));
                        key += serialBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + serialBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        serialFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += serialFillBytes[6].ToString(CryptoHelper.ayg(1578));
                        key = key + serialFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useMac)
                    {
                        macBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetMacAddressFallback()));
                        key += macBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + macBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        macFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += macFillBytes[15].ToString(CryptoHelper.ayg(1578));
                        key = key + macFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useProcessor)
                    {
                        processorBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetProcessorIdentifier()));
                        key += processorBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + processorBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        processorFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += processorFillBytes[2].ToString(CryptoHelper.ayg(1578));
                        key = key + processorFillBytes[14].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useDevice)
                    {
                        // The disk serial takes the device slot, and its position decides which
                        // later fillers differ from the primary key: only the BIOS filler can
                        // change, because the fillers depend only on earlier text.
                        diskBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetDiskSerial()));
                        key += diskBytes[3].ToString(CryptoHelper.ayg(1578));
                        key = key + diskBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    else
                    {
                        diskFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += diskFillBytes[1].ToString(CryptoHelper.ayg(1578));
                        key = key + diskFillBytes[9].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                    }
                    if (useBios)
                    {
                        biosBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetBiosSerial()));
                        key += biosBytes[3].ToString(CryptoHelper.ayg(1578));
                        key += biosBytes[11].ToString(CryptoHelper.ayg(1578));
                    }
                    else
                    {
                        biosFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                        key += biosFillBytes[6].ToString(CryptoHelper.ayg(1578));
                        key += biosFillBytes[8].ToString(CryptoHelper.ayg(1578));
                    }
                    result = key;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds a key from a cached one, copying the 4-character group at offsets 0, 5, 10, 15,
        /// 20 or 25 for each enabled part. Disabled parts are recomputed with the same filler
        /// formula the builders use, so its output equals a fresh build only while the cached
        /// groups are the same as the live hardware values. A cached key shorter than 29 characters
        /// makes Substring throw.
        /// </summary>
        internal static string FormatKeyParts(string cachedKey, bool useSerial, bool useMac, bool useProcessor, bool useDevice, bool useSystemId, bool useBios)
        {
            string text = "";
            if (useSystemId)
            {
                // The copied group is followed by the same separator constant the builders append,
                // so later fillers hash the same text.
                text = cachedKey.Substring(0, 4) + CryptoHelper.ayg(60);
            }
            else
            {
                // Same constant as the builders' disabled system-id group, so fillers computed
                // after it match a fresh build.
                text = CryptoHelper.ayg(1586);
            }
            if (useSerial)
            {
                // Offset 5 skips the first 4-character group and its 1-character separator; each
                // later group moves another 5 characters.
                text = text + cachedKey.Substring(5, 4) + CryptoHelper.ayg(60);
            }
            else
            {
                // The filler is computed from the rebuilt text, not from the cached key. If this
                // group was a hardware value in the cache, turning it off still produces the same
                // filler a fresh build would.
                byte[] serialFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(text));
                text += serialFillBytes[6].ToString(CryptoHelper.ayg(1578));
                text = text + serialFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
            }
            if (useMac)
            {
                text = text + cachedKey.Substring(10, 4) + CryptoHelper.ayg(60);
            }
            else
            {
                byte[] macFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(text));
                text += macFillBytes[15].ToString(CryptoHelper.ayg(1578));
                text = text + macFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
            }
            if (useProcessor)
            {
                text = text + cachedKey.Substring(15, 4) + CryptoHelper.ayg(60);
            }
            else
            {
                byte[] processorFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(text));
                text += processorFillBytes[2].ToString(CryptoHelper.ayg(1578));
                text = text + processorFillBytes[14].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
            }
            if (useDevice)
            {
                text = text + cachedKey.Substring(20, 4) + CryptoHelper.ayg(60);
            }
            else
            {
                byte[] deviceFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(text));
                text += deviceFillBytes[1].ToString(CryptoHelper.ayg(1578));
                text = text + deviceFillBytes[9].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
            }
            if (useBios)
            {
                // The last group at offset 25 ends the key, so nothing is appended after it.
                text += cachedKey.Substring(25, 4);
            }
            else
            {
                // Uses bytes 6 and 8 like the builders, so a disabled BIOS group depends on all
                // five groups before it.
                byte[] biosFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(text));
                text += biosFillBytes[6].ToString(CryptoHelper.ayg(1578));
                text += biosFillBytes[8].ToString(CryptoHelper.ayg(1578));
            }
            return text;
        }

        /// <summary>
        /// Third builder with its own cache field FallbackKey. It takes the MAC group from
        /// GetPrimaryMacAddress and the fifth group from GetAdapterName, and otherwise uses the
        /// same group order, byte indexes and fillers as the other builders.
        /// </summary>
        internal static string BuildFallbackKey(bool useSerial, bool useMac, bool useProcessor, bool useDevice, bool useSystemId, bool useBios, bool useCached)
        {
            object obj = EncryptedLicenseProvider.SyncRoot;
            string key;
            byte[] systemIdBytes;
            byte[] serialFillBytes;
            byte[] macBytes;
            byte[] macFillBytes;
            byte[] processorBytes;
            byte[] processorFillBytes;
            byte[] adapterBytes;
            byte[] adapterFillBytes;
            byte[] biosBytes;
            byte[] biosFillBytes;
            bool lockTaken = default;
            string result;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (useCached && EncryptedLicenseProvider.FallbackKey != null && EncryptedLicenseProvider.FallbackKey.Length >= 29)
                {
                    // Returning from inside try still runs the finally block, so the lock is
                    // released on this early exit.
                    return FormatKeyParts(EncryptedLicenseProvider.FallbackKey, useSerial, useMac, useProcessor, useDevice, useSystemId, useBios);
                }
                key = "";
                if (useSystemId)
                {
                    systemIdBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemId()));
                    key = systemIdBytes[3].ToString(CryptoHelper.ayg(1578));
                    key = key + systemIdBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                else
                {
                    key = CryptoHelper.ayg(1586);
                }
                if (useSerial)
                {
                    byte[] serialBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetSystemSerialWmi()));
                    key += serialBytes[3].ToString(CryptoHelper.ayg(1578));
                    key = key + serialBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                else
                {
                    serialFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                    key += serialFillBytes[6].ToString(CryptoHelper.ayg(1578));
                    key = key + serialFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                if (useMac)
                {
                    // This MAC source differs from the one the primary and secondary builders use,
                    // so the fallback key can differ from them from the third group onward.
                    macBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetPrimaryMacAddress()));
                    key += macBytes[3].ToString(CryptoHelper.ayg(1578));
                    key = key + macBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                else
                {
                    macFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                    key += macFillBytes[15].ToString(CryptoHelper.ayg(1578));
                    key = key + macFillBytes[7].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                if (useProcessor)
                {
                    processorBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetProcessorIdentifier()));
                    key += processorBytes[3].ToString(CryptoHelper.ayg(1578));
                    key = key + processorBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                else
                {
                    processorFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                    key += processorFillBytes[2].ToString(CryptoHelper.ayg(1578));
                    key = key + processorFillBytes[14].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                if (useDevice)
                {
                    // The adapter name fills the device slot here; its filler indexes 1 and 9 are
                    // the same as in the other builders.
                    adapterBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetAdapterName()));
                    key += adapterBytes[3].ToString(CryptoHelper.ayg(1578));
                    key = key + adapterBytes[11].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                else
                {
                    adapterFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                    key += adapterFillBytes[1].ToString(CryptoHelper.ayg(1578));
                    key = key + adapterFillBytes[9].ToString(CryptoHelper.ayg(1578)) + CryptoHelper.ayg(60);
                }
                if (useBios)
                {
                    biosBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(GetBiosSerial()));
                    key += biosBytes[3].ToString(CryptoHelper.ayg(1578));
                    key += biosBytes[11].ToString(CryptoHelper.ayg(1578));
                }
                else
                {
                    biosFillBytes = CryptoHelper.aye(Encoding.Unicode.GetBytes(key));
                    key += biosFillBytes[6].ToString(CryptoHelper.ayg(1578));
                    key += biosFillBytes[8].ToString(CryptoHelper.ayg(1578));
                }
                // As in the other builders, the new key is returned without being written to
                // FallbackKey.
                result = key;
            }
            finally
            {
                // Release depends on lockTaken, so an exception from a hardware query cannot leave
                // SyncRoot held.
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            return result;
        }
    }
}
