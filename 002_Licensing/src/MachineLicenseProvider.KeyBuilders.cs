/*
 * Builds six-field machine keys from hardware readings, and also reads assembly metadata and the
 * executable path. BuildLicenseKey picks a composer by the looked-up license mode. Each composer
 * takes the shared lock, then either reshapes a cached key through FormatLicenseKeySegments or
 * hashes fresh readings from the WMI and network getters, which keep their own static caches. The
 * three composers differ only in the sources behind field three (adapter MAC or primary MAC) and
 * field five (device id, MAC address or primary serial). ReadAssemblyAttribute and
 * GetExecutablePath turn errors into "".
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Threading;
using bu;

namespace Licensing
{
    internal partial class MachineLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Returns the value of one known assembly attribute type, or "" for any other type.
        /// GetCustomAttributes(...)[0] throws when the attribute is absent, and the catch turns
        /// that into "".
        /// </summary>
        private string ReadAssemblyAttribute(Assembly assembly, Type attributeType)
        {
            try
            {
                // Each branch reads element [0] and calls ToString on the property. A null
                // property value throws NullReferenceException, which the catch also turns into
                // "".
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    // Passing false skips inherited attributes; the cast holds because the array
                    // was filtered by the same type.
                    AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return companyAttribute.Company.ToString();
                }
                if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return copyrightAttribute.Copyright.ToString();
                }
                if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute descriptionAttribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return descriptionAttribute.Description.ToString();
                }
                if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return productAttribute.Product.ToString();
                }
                if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return titleAttribute.Title.ToString();
                }
                if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute trademarkAttribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademarkAttribute.Trademark.ToString();
                }
                // This check and the next compare against types resolved from metadata handles
                // rather than typeof.
                if (attributeType == Type.GetTypeFromHandle(Reflection.Metadata.TokenResolver.GetRuntimeType(16777641)))
                {
                    // Two lookup strings are removed from the version text before it is returned.
                    System.Version version = assembly.GetName().Version;
                    return version.ToString().Replace(CryptoHelpers.LookupString(1552), "").Replace(CryptoHelpers.LookupString(1560), "");
                }
                // If resolving the handle throws, the catch returns "" instead of testing further.
                if (attributeType == Type.GetTypeFromHandle(Reflection.Metadata.TokenResolver.GetRuntimeType(16777284)))
                {
                    // Returns the simple assembly name, without version or culture.
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            // Reached when attributeType matches none of the checks above.
            return "";
        }
        internal static void ShowMessage(string message)
        {
        }
        internal static void LogMessage(string message)
        {
        }
        /// <summary>
        /// Resolves the path once and keeps it in cachedExecutablePath. If an exception escapes,
        /// this call returns "" and the field stays null, so the next call tries again.
        /// </summary>
        private static string GetExecutablePath()
        {
            try
            {
                // Only null triggers a lookup, so any non-null cached value, even an empty one,
                // ends further resolution.
                if (cachedExecutablePath == null)
                {
                    // GetEntryAssembly returns null when the process was not started from a
                    // managed executable, for example under an unmanaged host.
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        try
                        {
                            // 260 characters is the classic Windows MAX_PATH limit, and
                            // GetModuleFileName truncates a longer path. A zero module handle asks
                            // for the executable of the current process.
                            StringBuilder stringBuilder = new StringBuilder(260);
                            // If the forwarded GetModuleFileName call leaves the builder empty,
                            // GetFullPath throws on the empty string and control moves to the
                            // catch.
                            MachineLicenseProvider.GetModuleFileName(System.IntPtr.Zero, stringBuilder, stringBuilder.Capacity);
                            // GetFullPath normalizes the text, for example by resolving . and ..
                            // segments.
                            cachedExecutablePath = Path.GetFullPath(stringBuilder.ToString());
                        }
                        catch
                        {
                            string codeBase = entryAssembly.EscapedCodeBase;
                            Uri uri = new Uri(codeBase);
                            if (uri.Scheme == CryptoHelpers.LookupString(1566))
                            {
                                cachedExecutablePath = MachineLicenseProvider.ConvertUriToPath(codeBase);
                            }
                            else
                            {
                                cachedExecutablePath = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        // EscapedCodeBase is a URI. A code base with the matching scheme becomes a
                        // local path; any other scheme is returned as URI text.
                        string codeBase = entryAssembly.EscapedCodeBase;
                        Uri uri = new Uri(codeBase);
                        // Uri.Scheme is always lower case and == is case-sensitive, so the
                        // looked-up scheme name must also be lower case to match.
                        if (uri.Scheme == CryptoHelpers.LookupString(1566))
                        {
                            cachedExecutablePath = MachineLicenseProvider.ConvertUriToPath(codeBase);
                        }
                        else
                        {
                            cachedExecutablePath = uri.ToString();
                        }
                    }
                }
                // On later calls this returns the cached value without touching the entry
                // assembly.
                return cachedExecutablePath;
            }
            catch
            {
                return "";
            }
        }
        internal static string ConvertUriToPath(string uriText)
        {
            Uri uri = new Uri(uriText);
            return uri.LocalPath + uri.Fragment;
        }
        /// <summary>
        /// Builds a six-field key in the fixed order board, disk, MAC, CPU, device, BIOS. An
        /// included field hashes a hardware string. An excluded field hashes the partial key
        /// instead, so the key always has six fields whatever the flags. The byte index pairs used
        /// for fillers (6/7, 15/7, 2/14, 1/9, 6/8) must stay the same here, in the other compose
        /// methods and in FormatLicenseKeySegments. Otherwise the cached and fresh paths give
        /// different fillers for the same prefix.
        /// </summary>
        internal static string ComposeLicenseKey(bool includeDisk, bool includeMac, bool includeCpu, bool includeDevice, bool includeBoard, bool includeBios, bool useCached)
        {
            // lockObject returns EncryptedLicenseProvider.SyncRoot, so code that locks SyncRoot
            // under either name also waits for a compose in progress.
            object obj = lockObject;
            bool taken = false;
            string result;
            try
            {
                // The ref overload sets taken only once the lock is held, so the finally block
                // releases it only in that case. All three compose methods share lockObject, so
                // their cache reads and hardware reads never overlap.
                System.Threading.Monitor.Enter(obj, ref taken);
                // A cached key is reused only when it holds at least 29 characters, because
                // FormatLicenseKeySegments reads six 4-character fields at offsets 0, 5, 10, 15,
                // 20 and 25, and the last one ends at 25 + 4 = 29.
                if (useCached && cachedPrimaryKey != null && cachedPrimaryKey.Length >= 29)
                {
                    result = MachineLicenseProvider.FormatLicenseKeySegments(cachedPrimaryKey, includeDisk, includeMac, includeCpu, includeDevice, includeBoard, includeBios);
                }
                else
                {
                    // Worked length: when the board is included, each formatted byte gives two
                    // characters and the separator one, six fields give 6 × 4 + 5 = 29 characters,
                    // the length the cached-key check requires.
                    string text = "";
                    if (includeBoard)
                    {
                        // Strings are hashed as UTF-16 (Encoding.Unicode), so changing the
                        // encoding changes every field. Each included field takes hash bytes 3 and
                        // 11.
                        byte[] bytes = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBoardInfo()));
                        // Bytes 3 and 11 are formatted one after the other, so the field is their
                        // two formatted values followed by the separator; this step assigns text
                        // because it starts the key.
                        text = bytes[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        // No separator is appended on this branch, unlike the included branch
                        // above.
                        text = CryptoHelpers.LookupString(1586);
                    }
                    if (includeDisk)
                    {
                        // The disk getter caches even an empty serial, and hashing an empty string
                        // still yields a fixed, non-empty field.
                        byte[] bytes2 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetDiskSerial()));
                        text += bytes2[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes2[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        // If the board is excluded too, this hashes only the fixed placeholder, so
                        // the disk filler is then the same on every machine.
                        byte[] bytes3 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes3[6].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes3[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeMac)
                    {
                        // The getter caches its first result, so later fresh composes in this
                        // process reuse the same MAC reading.
                        byte[] bytes4 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetAdapterMacAddress()));
                        text += bytes4[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes4[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes5 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        // Index 15 requires HashBytes to return at least 16 bytes.
                        text += bytes5[15].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes5[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeCpu)
                    {
                        // The CPU text is three WMI values joined together, so a change in any one
                        // of them changes hash bytes 3 and 11 of this field.
                        byte[] bytes6 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetCpuInfo()));
                        text += bytes6[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes6[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes7 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes7[2].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes7[14].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeDevice)
                    {
                        // GetDeviceId forwards to the provider's GetDeviceName.
                        byte[] bytes8 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetDeviceId()));
                        text += bytes8[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes8[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes9 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes9[1].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes9[9].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeBios)
                    {
                        // The BIOS text comes from the first WMI instance with a non-null value,
                        // or "" if there is none.
                        byte[] bytes10 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBiosSerial()));
                        text += bytes10[3].ToString(CryptoHelpers.LookupString(1578));
                        // The last field gets no trailing separator.
                        text += bytes10[11].ToString(CryptoHelpers.LookupString(1578));
                    }
                    else
                    {
                        // Worked case: with every flag false, each field comes from hashing text
                        // that starts from the placeholder, so the key is the same on every
                        // machine.
                        byte[] bytes11 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes11[6].ToString(CryptoHelpers.LookupString(1578));
                        text += bytes11[8].ToString(CryptoHelpers.LookupString(1578));
                    }
                    result = text;
                }
            }
            finally
            {
                // An exception from a getter or a hash still passes through here, so the lock is
                // not left held.
                if (taken) System.Threading.Monitor.Exit(obj);
            }
            return result;
        }
        internal static string GetLicenseFileName()
        {
            return CryptoHelpers.LookupString(230);
        }
        internal static string GetLicenseMode()
        {
            return CryptoHelpers.LookupString(1600);
        }
        /// <summary>
        /// Always asks for cached reuse. The license mode picks between the secondary and tertiary
        /// composers; ComposeLicenseKey is not called from here.
        /// </summary>
        internal static string BuildLicenseKey(bool includeDisk, bool includeMac, bool includeCpu, bool includeDevice, bool includeBoard, bool includeBios)
        {
            // The == comparison is ordinal and case-sensitive, so any other mode, including an
            // empty one, goes to the tertiary composer.
            if (MachineLicenseProvider.GetLicenseMode() == CryptoHelpers.LookupString(1608))
            {
                // Passing true means a long enough cached secondary key is reshaped instead of
                // reading hardware.
                return MachineLicenseProvider.ComposeSecondaryLicenseKey(includeDisk, includeMac, includeCpu, includeDevice, includeBoard, includeBios, true);
            }
            // true is passed here too; a null or short cached tertiary key falls through to fresh
            // hardware reads.
            return MachineLicenseProvider.ComposeTertiaryLicenseKey(includeDisk, includeMac, includeCpu, includeDevice, includeBoard, includeBios, true);
        }
        /// <summary>
        /// Same layout and filler indices as ComposeLicenseKey. It differs only in the cache field
        /// it reads and in the device field's source string, which comes from GetMacAddress.
        /// </summary>
        internal static string ComposeSecondaryLicenseKey(bool includeDisk, bool includeMac, bool includeCpu, bool includeDevice, bool includeBoard, bool includeBios, bool useCached)
        {
            // This is the same lock ComposeLicenseKey takes, so the two composers never run their
            // bodies at the same time.
            object obj = lockObject;
            bool taken = false;
            string result;
            try
            {
                System.Threading.Monitor.Enter(obj, ref taken);
                // Only cachedSecondaryKey is consulted here; a cached primary or tertiary key is
                // ignored.
                if (useCached && cachedSecondaryKey != null && cachedSecondaryKey.Length >= 29)
                {
                    result = MachineLicenseProvider.FormatLicenseKeySegments(cachedSecondaryKey, includeDisk, includeMac, includeCpu, includeDevice, includeBoard, includeBios);
                }
                else
                {
                    string text = "";
                    // For the same flags, fields one to four match ComposeLicenseKey's. With
                    // includeDevice false the two keys are identical. With it true, field five
                    // differs, and so does a BIOS filler built on top of it.
                    if (includeBoard)
                    {
                        byte[] bytes = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBoardInfo()));
                        text = bytes[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        text = CryptoHelpers.LookupString(1586);
                    }
                    if (includeDisk)
                    {
                        byte[] bytes2 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetDiskSerial()));
                        text += bytes2[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes2[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes3 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes3[6].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes3[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeMac)
                    {
                        // This is the same adapter MAC source ComposeLicenseKey uses, so field
                        // three matches its field whenever includeMac is true.
                        byte[] bytes4 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetAdapterMacAddress()));
                        text += bytes4[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes4[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes5 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes5[15].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes5[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeCpu)
                    {
                        byte[] bytes6 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetCpuInfo()));
                        text += bytes6[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes6[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        byte[] bytes7 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes7[2].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes7[14].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeDevice)
                    {
                        // This forwards to the provider's GetMacAddress, the same source
                        // GetInterfaceMacAddress uses.
                        byte[] bytes8 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetMacAddress()));
                        text += bytes8[3].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes8[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    else
                    {
                        // The filler hashes the text up to field four, so it still matches
                        // ComposeLicenseKey's filler when fields one to four match.
                        byte[] bytes9 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes9[1].ToString(CryptoHelpers.LookupString(1578));
                        text = text + bytes9[9].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                    }
                    if (includeBios)
                    {
                        byte[] bytes10 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBiosSerial()));
                        text += bytes10[3].ToString(CryptoHelpers.LookupString(1578));
                        text += bytes10[11].ToString(CryptoHelpers.LookupString(1578));
                    }
                    else
                    {
                        byte[] bytes11 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                        text += bytes11[6].ToString(CryptoHelpers.LookupString(1578));
                        text += bytes11[8].ToString(CryptoHelpers.LookupString(1578));
                    }
                    result = text;
                }
            }
            finally
            {
                if (taken) System.Threading.Monitor.Exit(obj);
            }
            return result;
        }
        /// <summary>
        /// Rebuilds a key from a cached one without reading hardware. Included fields are copied
        /// from fixed offsets, and excluded fields are recomputed from the text built so far. The
        /// offsets step by 5, so each cached field is taken as 4 characters followed by one
        /// separator character. The caller must check the length first, since Substring throws past
        /// the end.
        /// </summary>
        internal static string FormatLicenseKeySegments(string cachedKey, bool includeDisk, bool includeMac, bool includeCpu, bool includeDevice, bool includeBoard, bool includeBios)
        {
            // Takes no lock of its own; the composers call it while holding lockObject.
            string text = "";
            if (includeBoard)
            {
                // Only four characters are copied; the separator comes from the lookup, not from
                // the cached key's fifth character.
                text = cachedKey.Substring(0, 4) + CryptoHelpers.LookupString(60);
            }
            else
            {
                // The placeholder stands for the board field with no trailing separator, exactly
                // as in the composers, so later fillers match theirs.
                text = CryptoHelpers.LookupString(1586);
            }
            if (includeDisk)
            {
                text = text + cachedKey.Substring(5, 4) + CryptoHelpers.LookupString(60);
            }
            else
            {
                // The filler for an excluded field hashes everything built so far, so it depends
                // on every earlier field. Reordering the steps, or changing the separator or the
                // board placeholder, changes every later filler.
                byte[] bytes = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                text += bytes[6].ToString(CryptoHelpers.LookupString(1578));
                text = text + bytes[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
            }
            if (includeMac)
            {
                // Offset 10 is the third field, which holds the MAC reading in a key built by any
                // composer.
                text = text + cachedKey.Substring(10, 4) + CryptoHelpers.LookupString(60);
            }
            else
            {
                // The disk field above may be copied or refilled, so this filler equals the fresh
                // path's only when the text so far is identical.
                byte[] bytes2 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                text += bytes2[15].ToString(CryptoHelpers.LookupString(1578));
                text = text + bytes2[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
            }
            if (includeCpu)
            {
                text = text + cachedKey.Substring(15, 4) + CryptoHelpers.LookupString(60);
            }
            else
            {
                byte[] bytes3 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                text += bytes3[2].ToString(CryptoHelpers.LookupString(1578));
                text = text + bytes3[14].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
            }
            if (includeDevice)
            {
                // Field five is taken as stored, so it keeps whichever device source produced the
                // cached key.
                text = text + cachedKey.Substring(20, 4) + CryptoHelpers.LookupString(60);
            }
            else
            {
                byte[] bytes4 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                text += bytes4[1].ToString(CryptoHelpers.LookupString(1578));
                text = text + bytes4[9].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
            }
            if (includeBios)
            {
                // Last field, so no separator follows it.
                text += cachedKey.Substring(25, 4);
            }
            else
            {
                byte[] bytes5 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                text += bytes5[6].ToString(CryptoHelpers.LookupString(1578));
                // Bytes 6 and 8 close the key with no separator, as in every composer.
                text += bytes5[8].ToString(CryptoHelpers.LookupString(1578));
            }
            return text;
        }
        /// <summary>
        /// Same layout and filler indices as ComposeLicenseKey. The MAC field hashes
        /// GetPrimaryMacAddress, and the device field hashes GetPrimarySerial.
        /// </summary>
        internal static string ComposeTertiaryLicenseKey(bool includeDisk, bool includeMac, bool includeCpu, bool includeDevice, bool includeBoard, bool includeBios, bool useCached)
        {
            object obj = lockObject;
            bool taken = false;
            string result;
            try
            {
                System.Threading.Monitor.Enter(obj, ref taken);
                // Only cachedTertiaryKey is consulted here, and BuildLicenseKey routes here for
                // every mode except the secondary one.
                if (useCached && cachedTertiaryKey != null && cachedTertiaryKey.Length >= 29)
                {
                    // Returning from inside the try still runs the finally, so the lock is
                    // released before the caller gets the text.
                    return MachineLicenseProvider.FormatLicenseKeySegments(cachedTertiaryKey, includeDisk, includeMac, includeCpu, includeDevice, includeBoard, includeBios);
                }
                string text = "";
                if (includeBoard)
                {
                    // The tertiary composer uses the same board, disk, CPU and BIOS getters as the
                    // other two, so those fields agree across all three for the same flags.
                    byte[] bytes = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBoardInfo()));
                    text = bytes[3].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                else
                {
                    text = CryptoHelpers.LookupString(1586);
                }
                if (includeDisk)
                {
                    byte[] bytes2 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetDiskSerial()));
                    text += bytes2[3].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes2[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                else
                {
                    byte[] bytes3 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                    text += bytes3[6].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes3[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                if (includeMac)
                {
                    // GetPrimaryMacAddress also fills the table HasMacEntry reads, so the first
                    // fresh compose here with includeMac true populates it as a side effect.
                    byte[] bytes4 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetPrimaryMacAddress()));
                    text += bytes4[3].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes4[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                else
                {
                    // With MAC excluded, this filler matches the other composers' because the text
                    // so far comes from the same getters.
                    byte[] bytes5 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                    text += bytes5[15].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes5[7].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                if (includeCpu)
                {
                    byte[] bytes6 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetCpuInfo()));
                    text += bytes6[3].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes6[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                else
                {
                    byte[] bytes7 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                    text += bytes7[2].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes7[14].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                if (includeDevice)
                {
                    // GetPrimarySerial forwards to the provider's GetAdapterName.
                    byte[] bytes8 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetPrimarySerial()));
                    text += bytes8[3].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes8[11].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                else
                {
                    // This device filler matches the other composers' when field three matches
                    // too, for example when includeMac is false.
                    byte[] bytes9 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                    text += bytes9[1].ToString(CryptoHelpers.LookupString(1578));
                    text = text + bytes9[9].ToString(CryptoHelpers.LookupString(1578)) + CryptoHelpers.LookupString(60);
                }
                if (includeBios)
                {
                    byte[] bytes10 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(MachineLicenseProvider.GetBiosSerial()));
                    text += bytes10[3].ToString(CryptoHelpers.LookupString(1578));
                    text += bytes10[11].ToString(CryptoHelpers.LookupString(1578));
                }
                else
                {
                    byte[] bytes11 = CryptoHelpers.HashBytes(System.Text.Encoding.Unicode.GetBytes(text));
                    text += bytes11[6].ToString(CryptoHelpers.LookupString(1578));
                    text += bytes11[8].ToString(CryptoHelpers.LookupString(1578));
                }
                result = text;
            }
            finally
            {
                if (taken) System.Threading.Monitor.Exit(obj);
            }
            // result is set only on the non-cached path; the cached path returns earlier.
            return result;
        }
    }
}
