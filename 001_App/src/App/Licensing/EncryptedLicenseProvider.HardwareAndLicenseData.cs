/*
 * Gathers machine identifiers through WMI (System.Management) and the native GetAdaptersInfo call,
 * and encrypts, decrypts and checks license data for EncryptedLicenseProvider. Except for
 * GetMacAddress, the static Get* methods run their lookup only on the first call, keep the result
 * in static fields and turn a failure into an empty string. GetAdapterName also fills knownKeys,
 * which IsKnownKey reads. LicenseData writes its fields as name/value pairs, encrypts them in CBC
 * mode with the algorithm CryptoHelper.ayd returns and Base64-encodes the result; Deserialize
 * reverses this, and MessageTokens supplies the field names for both directions. LicenseLoader
 * holds settings with their defaults and checks a signed, length-prefixed payload.
 */
using Support;
using Runtime.Init;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace App.Licensing {
    partial class EncryptedLicenseProvider: LicenseProvider {

        uint revision = 1;

        /// <summary>
        /// Returns every instance of the named WMI class. Enumeration is left to the caller, so
        /// query errors can surface there as well as here.
        /// </summary>
        internal static ManagementObjectCollection QueryInstances(string className) {
            ManagementClass managementClass = new ManagementClass(className);
            ManagementObjectCollection instances = managementClass.GetInstances();
            return instances;
        }
        internal static string GetSystemId() {
            if (!systemIdLoaded) {
                try {
                    // The flag is set before the query runs, so a failed query is cached as an
                    // empty id and is not retried on later calls.
                    systemIdLoaded = true;
                    ManagementObjectCollection instances = QueryInstances(CryptoHelper.ayg(2458));
                    // Four property values are read from the same collection and joined in a fixed
                    // order, so the id changes whenever any one of them changes.
                    cachedSystemId = GetFirstPropertyValue(instances, CryptoHelper.ayg(1996)) + GetFirstPropertyValue(instances, CryptoHelper.ayg(2482)) + GetFirstPropertyValue(instances, CryptoHelper.ayg(2520)) + GetFirstPropertyValue(instances, CryptoHelper.ayg(2546));
                }
                catch {
                    cachedSystemId = "";
                }
            }
            return cachedSystemId;
        }
        static string GetBiosSerial() {
            if (!biosSerialLoaded) {
                try {
                    // As in GetSystemId, the loaded flag is set first, so an exception caches the
                    // empty string for the rest of the process.
                    biosSerialLoaded = true;
                    cachedBiosSerial = GetWmiValue(CryptoHelper.ayg(2564), CryptoHelper.ayg(2024));
                }
                catch {
                    cachedBiosSerial = "";
                }
            }
            return cachedBiosSerial;
        }
        static string GetDiskSerial() {
            // Only a non-empty serial is returned from the cache here. The value is reset to empty
            // just below and set only when a serial is found, so every failure path also leaves
            // the empty string.
            if (diskSerialLoaded2) return cachedDiskSerial2;
            diskSerialLoaded2 = true;
            cachedDiskSerial2 = "";
            try {
                // Identifiers from the first query are kept in query order. That order decides
                // which matching medium wins, because the method returns on the first usable
                // serial.
                ArrayList ids = new ArrayList();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(CryptoHelper.ayg(2610));
                foreach (ManagementObject item in searcher.Get()) {
                    if (item[CryptoHelper.ayg(2672)] != null) {
                        if (item[CryptoHelper.ayg(2692)] != null) {
                            // An entry is used only when both properties are present and the
                            // second one equals neither of the two excluded values.
                            if (item[CryptoHelper.ayg(2692)].ToString() != CryptoHelper.ayg(2722) && item[CryptoHelper.ayg(2692)].ToString() != CryptoHelper.ayg(2732)) {
                                ids.Add(item[CryptoHelper.ayg(2672)].ToString());
                            }
                        }
                    }
                }
                searcher = new ManagementObjectSearcher(CryptoHelper.ayg(2744));
                ManagementObjectCollection media = searcher.Get();
                // Each identifier is matched against the whole second result set, so that set is
                // enumerated once for every identifier.
                foreach (string id in ids) {
                    foreach (ManagementObject medium in media) {
                        if (medium[CryptoHelper.ayg(2814)] != null) {
                            string tag = medium[CryptoHelper.ayg(2814)].ToString();
                            if (tag == id && medium[CryptoHelper.ayg(2024)] != null) {
                                object serial = medium[CryptoHelper.ayg(2024)];
                                // A serial is rejected if it is empty or begins with character
                                // code 31. Both checks run only after the null check, which
                                // short-circuits first.
                                if (serial != null && serial.ToString() != string.Empty && serial.ToString()[0] != Convert.ToChar(31)) {
                                    cachedDiskSerial2 = serial.ToString().Trim();
                                    return cachedDiskSerial2;
                                }
                                // A matching medium with an unusable serial ends the search for
                                // that identifier only, and the next identifier is tried.
                                break;
                            }
                        }
                    }
                }
            }
            catch {
                cachedDiskSerial2 = "";
            }
            // The method reaches this line only when no serial was found. It returns the empty
            // string that cachedDiskSerial2 already holds.
            return "";
        }
        /// <summary>
        /// knownKeys is filled by GetAdapterName, so GetAdapterName must run before this check can
        /// match any key built from this machine's entries.
        /// </summary>
        internal static bool IsKnownKey(string key) {
            if (knownKeys.Contains(key)) return true;
            return false;
        }
        internal static string GetAdapterName() {
            if (adapterNameLoaded) {
                return cachedAdapterName;
            }
            // The flag is set before any query, so a later call returns whatever the first run
            // stored, even if that run failed partway.
            adapterNameLoaded = true;
            cachedAdapterName = "";
            bool found = false;
            try {
                ArrayList ids = new ArrayList();
                System.Collections.Generic.Dictionary<string, string> values = new Dictionary<string, string>();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(CryptoHelper.ayg(2610));
                // Records identifiers whose value is kept for knownKeys but must not be chosen as
                // the returned name.
                Hashtable excluded = new Hashtable();
                foreach (ManagementObject item in searcher.Get()) {
                    if (item[CryptoHelper.ayg(2672)] != null) {
                        if (item[CryptoHelper.ayg(2692)] != null) {
                            if (item[CryptoHelper.ayg(2692)].ToString() != CryptoHelper.ayg(2722) && item[CryptoHelper.ayg(2692)].ToString() != CryptoHelper.ayg(2732)) {
                                bool include = true;
                                // The include flag is cleared when the description property equals
                                // one value or, uppercased, contains either of two substrings.
                                // Both tests only ever clear it.
                                if (item[CryptoHelper.ayg(2824)] != null && item[CryptoHelper.ayg(2824)].ToString() == CryptoHelper.ayg(2846)) {
                                    include = false;
                                }
                                if (include && item[CryptoHelper.ayg(2824)] != null) {
                                    string description = item[CryptoHelper.ayg(2824)].ToString().ToUpper();
                                    if (description.IndexOf(CryptoHelper.ayg(2880)) >= 0 || description.IndexOf(CryptoHelper.ayg(2904)) >= 0) {
                                        include = false;
                                    }
                                }
                                // Every identifier that passes the first filter is listed,
                                // excluded or not. Its value, though, is stored only when the
                                // trimmed property is non-empty.
                                ids.Add(item[CryptoHelper.ayg(2672)].ToString());
                                if (item[CryptoHelper.ayg(2024)] != null && item[CryptoHelper.ayg(2024)].ToString().Trim().Length > 0) {
                                    values[item[CryptoHelper.ayg(2672)].ToString()] = item[CryptoHelper.ayg(2024)].ToString().Trim();
                                    if (!include) {
                                        // Hashtable.Add throws on a repeated identifier. That
                                        // exception lands in the empty catch below, before any
                                        // name is chosen, so the method then returns an empty
                                        // string.
                                        excluded.Add(item[CryptoHelper.ayg(2672)].ToString(), item[CryptoHelper.ayg(2672)].ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                searcher = new ManagementObjectSearcher(CryptoHelper.ayg(2744));
                ManagementObjectCollection media = searcher.Get();
                foreach (string id in ids) {
                    foreach (ManagementObject medium in media) {
                        if (medium[CryptoHelper.ayg(2814)] != null) {
                            string tag = medium[CryptoHelper.ayg(2814)].ToString();
                            if (tag == id && values.ContainsKey(tag)) {
                                // The hash comes from the value's UTF-16 bytes. Only bytes 3 and
                                // 11 are used, so it must be at least 12 bytes long; a shorter
                                // result throws into the catch.
                                byte[] hash = CryptoHelper.aye(Encoding.Unicode.GetBytes(values[tag]));
                                // The two formatted bytes are joined in the order hash[3] then
                                // hash[11], so a different value can still produce an existing
                                // key.
                                string key = hash[3].ToString(CryptoHelper.ayg(1578));
                                key += hash[11].ToString(CryptoHelper.ayg(1578));
                                // A key is added for every matching medium, including those of
                                // excluded entries. This is why IsKnownKey can match entries that
                                // were never chosen as the name.
                                knownKeys.Add(key, key);
                                // The first non-excluded match in identifier order becomes the
                                // name. Later matches only add keys.
                                if (!found && !excluded.ContainsKey(tag)) {
                                    found = true;
                                    cachedAdapterName = values[tag];
                                }
                            }
                        }
                    }
                }

            }
            catch { }
            // Falling back to the empty string matters when the stored value was set and a later
            // step failed. In that case found is still true, so the stored name is returned.
            if (found) return cachedAdapterName;
            return "";
        }
        internal static string GetDeviceName() {
            if (!deviceNameLoaded) {
                deviceNameLoaded = true;
                try {
                    string name = string.Empty;
                    ManagementClass managementClass = new ManagementClass(CryptoHelper.ayg(2926));
                    ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (ManagementObject instance in instances) {
                        try {
                            // Instances are tried in order until one yields a name that survives
                            // the checks below. An exception on a single instance only skips that
                            // instance.
                            if (name == string.Empty && instance.Properties[CryptoHelper.ayg(2960)] != null && instance.Properties[CryptoHelper.ayg(2960)].Value != null) {
                                name = instance.Properties[CryptoHelper.ayg(2960)].Value.ToString();
                                // A name containing the given substring is discarded, but the
                                // remaining checks still run on this instance.
                                if (name.Length > 0 && name.IndexOf(CryptoHelper.ayg(2986)) >= 0) {
                                    name = "";
                                }
                                if (instance.Properties[CryptoHelper.ayg(2692)] != null && instance.Properties[CryptoHelper.ayg(2692)].Value != null) {
                                    if (instance.Properties[CryptoHelper.ayg(2692)].Value.ToString() == CryptoHelper.ayg(2722))
                                        name = "";

                                    if (instance.Properties[CryptoHelper.ayg(2692)].Value.ToString() == CryptoHelper.ayg(2732))
                                        name = "";
                                }

                                // A non-empty name ends the loop. An empty one lets the next
                                // instance be tried.
                                if (name.Length == 0) name = string.Empty;
                                else break;
                            }
                        }
                        catch {
                        }
                    }
                    if (name == string.Empty) 
                        name = "";

                    cachedDeviceName = name;
                    if (cachedDeviceName.Length > 0) {
                        // Only the text after the last backslash is kept. For example, "A\B\C"
                        // becomes "C", and a name without a backslash is kept whole.
                        string[] parts = cachedDeviceName.Split('\\');
                        cachedDeviceName = parts[parts.Length - 1];
                    }
                }
                catch {
                    cachedDeviceName = "";
                }
            }

            return cachedDeviceName;
        }
        /// <summary>
        /// This method is not cached, so every call repeats the native query. Only the first
        /// adapter structure in the returned buffer is read.
        /// </summary>
        internal static string GetMacAddress() {
            string address = string.Empty;
            try {
                long size = Marshal.SizeOf(typeof(AdapterInfo));
                IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
                int result = GetAdaptersInfo(buffer, ref size);
                // On 111, the buffer is reallocated to the size the first call wrote back through
                // the ref argument, and the call is made once more.
                if (result == 111) {
                    buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                    result = GetAdaptersInfo(buffer, ref size);
                }

                if (result == 0) {
                    IntPtr pointer = buffer;
                    AdapterInfo info = (AdapterInfo)Marshal.PtrToStructure(pointer, typeof(AdapterInfo));

                    // Each of the first AddressLength address bytes is formatted with the same
                    // format string that GetAdapterName uses, and the results are joined in order.
                    for (int i = 0; i < (long)info.AddressLength; ++i) {
                        address += info.Address[i].ToString(CryptoHelper.ayg(1578));
                    }

                    Marshal.FreeHGlobal(buffer);

                }
                else {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch {
            }
            if (address == string.Empty)
                address = "";

            return address;
        }

        internal class MessageTokens {
            /// <summary>
            /// Field initializers run before a static constructor's body. So every key string below
            /// is computed by CryptoHelper.ayg before Hooks.Initialize runs, and both happen on the
            /// first access to any MessageTokens member.
            /// </summary>
            static MessageTokens() {
                Hooks.Initialize();
            }
            internal static string SettingKey01 = CryptoHelper.ayg(3004);
            internal static string SettingKey02 = CryptoHelper.ayg(3050);
            internal static string SettingKey03 = CryptoHelper.ayg(3066);
            internal static string SettingKey04 = CryptoHelper.ayg(3116);
            internal static string SettingKey05 = CryptoHelper.ayg(3156);
            internal static string SettingKey06 = CryptoHelper.ayg(3194);
            internal static string SettingKey07 = CryptoHelper.ayg(3226);
            internal static string SettingKey08 = CryptoHelper.ayg(3264);
            internal static string SettingKey09 = CryptoHelper.ayg(3306);
            internal static string SettingKey10 = CryptoHelper.ayg(3348);
            internal static string SettingKey11 = CryptoHelper.ayg(3386);
            internal static string SettingKey12 = CryptoHelper.ayg(3424);
            internal static string SettingKey13 = CryptoHelper.ayg(3470);
            internal static string SettingKey14 = CryptoHelper.ayg(3504);
            internal static string SettingKey15 = CryptoHelper.ayg(3566);
            internal static string SettingKey16 = CryptoHelper.ayg(3598);
            internal static string SettingKey17 = CryptoHelper.ayg(3624);
            internal static string SettingKey18 = CryptoHelper.ayg(3654);
            internal static string SettingKey19 = CryptoHelper.ayg(3678);
            internal static string SettingKey20 = CryptoHelper.ayg(3716);
            internal static string SettingKey21 = CryptoHelper.ayg(3748);
            internal static string SettingKey22 = CryptoHelper.ayg(3790);
            internal static string SettingKey23 = CryptoHelper.ayg(3826);
            internal static string SettingKey24 = CryptoHelper.ayg(3864);
            internal static string SettingKey25 = CryptoHelper.ayg(3898);
            internal static string SettingKey26 = CryptoHelper.ayg(3934);
            /// <summary>
            /// The twelve keys from here through EmailKey are the field names that
            /// LicenseData.Serialize writes and Deserialize matches.
            /// </summary>
            internal static string ProductCountKey = CryptoHelper.ayg(3962);
            internal static string ClientCountKey = CryptoHelper.ayg(3968);
            internal static string VersionKey = CryptoHelper.ayg(3974);
            internal static string EditionKey = CryptoHelper.ayg(3980);
            internal static string LicenseIdKey = CryptoHelper.ayg(3986);
            internal static string IssuedKey = CryptoHelper.ayg(3992);
            internal static string ExpiresKey = CryptoHelper.ayg(3998);
            internal static string OwnerKey = CryptoHelper.ayg(4004);
            internal static string RenewalKey = CryptoHelper.ayg(4010);
            internal static string ActiveKey = CryptoHelper.ayg(4016);
            internal static string CompanyKey = CryptoHelper.ayg(4022);
            internal static string EmailKey = CryptoHelper.ayg(4028);
            internal static string SettingKey39 = CryptoHelper.ayg(4034);
            internal static string SettingKey40 = CryptoHelper.ayg(4042);
        }

        internal class LicenseData {
            /// <summary>
            /// Issued and expires default to the time the object is built. Deserialize overwrites
            /// them only when their keys are present in the data.
            /// </summary>
            internal DateTime issued = DateTime.Now;
            internal DateTime expires = DateTime.Now;
            /// <summary>
            /// Renewal starts at a fixed early date and keeps it unless the decrypted data carries
            /// RenewalKey.
            /// </summary>
            internal DateTime renewal = new DateTime(1700, 1, 1);
            internal int productCount = 0;
            internal int clientCount = 0;
            internal int version = 1;
            internal ulong licenseId = 0;
            internal int edition = 0;
            internal string owner = "";
            internal bool isActive = true;
            internal string company = "";
            internal string email = "";
            private string serializedBuffer = "";
            // 002's names for the same fields: last check, used days, last day counted, run count.
            internal DateTime IssuedAt { get => issued; set => issued = value; }
            internal int Build { get => version; set => version = value; }
            /// <summary>
            /// CheckedAt and expires share one field, so setting either one changes what Serialize
            /// writes under ExpiresKey.
            /// </summary>
            internal DateTime CheckedAt { get => expires; set => expires = value; }
            internal int VersionMinor { get => productCount; set => productCount = value; }
            /// <summary>
            /// Decryption runs outside the try block, so bad Base64, a wrong key or IV, or bad
            /// padding throws to the caller. Only errors while parsing the fields return false.
            /// </summary>
            internal bool Deserialize(string data, byte[] key, byte[] iv) {
                byte[] encrypted = Convert.FromBase64String(data);
                // The key and IV must have sizes that the algorithm from CryptoHelper.ayd accepts,
                // and they must be the same ones Serialize used.
                SymmetricAlgorithm algorithm = CryptoHelper.ayd();
                algorithm.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream stream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                cryptoStream.FlushFinalBlock();
                byte[] decrypted = stream.ToArray();
                stream.Close();
                cryptoStream.Close();
                // The plaintext is read back as UTF-16, matching the Encoding.Unicode bytes that
                // Serialize encrypts.
                data = Encoding.Unicode.GetString(decrypted, 0, decrypted.Length);

                try {
                    string[] parts = data.Split('|');
                    // Parts are read as name/value pairs, so a trailing unpaired part is ignored.
                    // For example, "A|1|B|2|C" gives two pairs and drops "C". Unknown names are
                    // skipped, and a later duplicate overwrites the earlier value.
                    for (int i = 0; i < parts.Length / 2; i++) {
                        if (parts[i * 2] == EncryptedLicenseProvider.MessageTokens.ProductCountKey) {
                            productCount = ParseInt(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.ClientCountKey) {
                            clientCount = ParseInt(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.VersionKey) {
                            version = ParseInt(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.EditionKey) {
                            edition = ParseInt(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.LicenseIdKey) {
                            licenseId = ParseULong(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.IssuedKey) {
                            // A malformed date or number throws into the catch below and makes the
                            // method return false. Fields assigned before the error keep their new
                            // values.
                            issued = ParseDateTime(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.ExpiresKey) {
                            expires = ParseDateTime(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.RenewalKey) {
                            renewal = ParseDateTime(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.ActiveKey) {
                            // Only the exact string returned by CryptoHelper.ayg(296) counts as
                            // true. Every other value, including an empty one, gives false.
                            isActive = ParseBool(parts[i * 2 + 1]);
                        }
                        else if (parts[i * 2] == MessageTokens.OwnerKey) {
                            owner = parts[i * 2 + 1];
                        }
                        else if (parts[i * 2] == MessageTokens.CompanyKey) {
                            company = parts[i * 2 + 1];
                        }
                        else if (parts[i * 2] == MessageTokens.EmailKey) {
                            email = parts[i * 2 + 1];
                        }
                    }

                    return true;
                }
                catch {
                }
                return false;
            }
            internal bool ParseBool(string value) {
                if (value == CryptoHelper.ayg(296)) return true;
                return false;
            }
            internal int ParseInt(string value) {
                // Convert.ToInt32 throws on text that is not a number or is out of range, and
                // Deserialize turns that into false.
                return Convert.ToInt32(value);
            }
            internal ulong ParseULong(string value) {
                return Convert.ToUInt64(value);
            }
            /// <summary>
            /// Characters 0-3 are the year, 4-5 the month and 6-7 the day. Hour and minute come
            /// from characters 8-9 and 10-11 when the value is longer than 8, so a value 9 to 11
            /// characters long makes Substring throw.
            /// </summary>
            internal DateTime ParseDateTime(string value) {
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                string hour = CryptoHelper.ayg(4048);
                string minute = CryptoHelper.ayg(296);
                // An 8-character value takes hour and minute from the two default strings above.
                // Seconds are always set to zero.
                if (value.Length > 8) {
                    hour = value.Substring(8, 2);
                    minute = value.Substring(10, 2);
                }
                // When the value carries the suffix, it is read as UTC and converted to local
                // time. Otherwise it is taken as local time directly.
                bool isUtc = value.EndsWith(CryptoHelper.ayg(4054));
                if (isUtc)
                    return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Utc).ToLocalTime();
                else
                    return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0);
            }
            /// <summary>
            /// Fields are written in a fixed order. Serialize and Deserialize must use the same key
            /// and IV, and the same algorithm from CryptoHelper.ayd in CBC mode.
            /// </summary>
            internal string Serialize(byte[] key, byte[] iv) {
                // The buffer is reset first, so each call starts from an empty string. When the
                // call ends, the buffer holds the Base64 output.
                serializedBuffer = "";
                AppendField(MessageTokens.ProductCountKey); AppendValue(productCount);
                AppendField(MessageTokens.ClientCountKey); AppendValue(clientCount);
                AppendField(MessageTokens.VersionKey); AppendValue(version);
                AppendField(MessageTokens.EditionKey); AppendValue(edition);
                AppendField(MessageTokens.LicenseIdKey); AppendValue(licenseId);
                // Dates are written only down to the minute, and their DateTimeKind is not
                // written, so seconds are lost on a round trip through Deserialize.
                AppendField(MessageTokens.IssuedKey); AppendValue(issued);
                AppendField(MessageTokens.ExpiresKey); AppendValue(expires);
                AppendField(MessageTokens.RenewalKey); AppendValue(renewal);
                AppendField(MessageTokens.ActiveKey); AppendValue(isActive);
                AppendField(MessageTokens.OwnerKey); AppendValue(owner);
                AppendField(MessageTokens.CompanyKey); AppendValue(company);
                AppendField(MessageTokens.EmailKey); AppendValue(email);

                byte[] plain = Encoding.Unicode.GetBytes(serializedBuffer);
                SymmetricAlgorithm algorithm = CryptoHelper.ayd();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform encryptor = algorithm.CreateEncryptor(key, iv);
                MemoryStream stream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write);
                cryptoStream.Write(plain, 0, plain.Length);
                cryptoStream.FlushFinalBlock();
                byte[] encrypted = stream.ToArray();
                stream.Close();
                cryptoStream.Close();

                // Base64 makes the ciphertext fit in a string. Deserialize decodes it with
                // Convert.FromBase64String before decrypting.
                serializedBuffer = Convert.ToBase64String(encrypted);
                return serializedBuffer;
            }

            /// <summary>
            /// A separator is added before every name except the first one, and AppendValue adds
            /// one before every value. The result alternates name, separator, value, separator,
            /// next name.
            /// </summary>
            internal void AppendField(string name) {
                if (serializedBuffer.Length > 0)
                    serializedBuffer += CryptoHelper.ayg(4064);
                serializedBuffer += name;
            }
            internal void AppendValue(object value) {
                serializedBuffer += CryptoHelper.ayg(4064);
                // Each value is boxed, so only exact int, DateTime, ulong, string and bool values
                // are accepted. Any other type, and a null value, reaches the throw at the end.
                if (value is int) {
                    serializedBuffer += ((int)value).ToString();
                    return;
                }
                else if (value is DateTime) {
                    // Each date part is formatted on its own, with the year using a different
                    // format string from the other four parts.
                    serializedBuffer += ((DateTime)value).Year.ToString(CryptoHelper.ayg(4070)) + ((DateTime)value).Month.ToString(CryptoHelper.ayg(4078)) + ((DateTime)value).Day.ToString(CryptoHelper.ayg(4078)) + ((DateTime)value).Hour.ToString(CryptoHelper.ayg(4078)) + ((DateTime)value).Minute.ToString(CryptoHelper.ayg(4078));
                    return;
                }
                else if (value is ulong) {
                    serializedBuffer += ((ulong)value).ToString();
                    return;
                }
                else if (value is string) {
                    serializedBuffer += ((string)value).ToString();
                    return;
                }
                else if (value is bool) {
                    // Each boolean is written as one of two fixed strings. The true string is the
                    // same one ParseBool treats as true.
                    if ((bool)value) {
                        serializedBuffer += CryptoHelper.ayg(296);
                    }
                    else {
                        serializedBuffer += CryptoHelper.ayg(4048);
                    }
                    return;
                }

                throw new Exception(CryptoHelper.ayg(4086));
            }
        }

        internal static bool ReturnsTrueFirst() {
            return true;
        }
        internal static bool ReturnsFalseFirst() {
            return false;
        }
        internal static bool ReturnsTrueSecond() {
            return true;
        }
        internal static bool ReturnsFalseSecond() {
            return false;
        }
        internal static bool ReturnsTrueThird() {
            return true;
        }
        internal static bool ReturnsFalseThird() {
            return false;
        }
        internal partial class LicenseLoader {

            internal string payload = "";
            internal ArrayList Entries = new ArrayList();

            internal bool Flag05 = true;
            internal bool Flag06 = true;
            internal bool Flag07 = false;
            internal bool Flag00 = false;
            internal bool Flag01 = false;
            internal string DisplayText = "";
            internal string FallbackText = "";
            internal bool UseFallbackText = false;
            internal bool Flag08 = false;
            internal bool Flag09 = true;
            internal bool Flag10 = false;
            internal bool Flag16 = false;
            internal bool Flag11 = true;
            internal bool Flag12 = true;
            internal bool Flag13 = false;
            internal bool Flag14 = false;
            internal string Text15 = "";
            internal bool Flag17 = true;
            internal bool Flag18 = false;
            internal bool Flag19 = false;
            /// <summary>
            /// Text23 reads MessageTokens.SettingKey14. Building a LicenseLoader can therefore
            /// trigger the static initialization of MessageTokens.
            /// </summary>
            internal string Text20 = CryptoHelper.ayg(4122);
            internal bool Flag21 = false;
            internal int Number22 = 28;
            internal string Text23 = MessageTokens.SettingKey14;
            internal int Number24 = 5;
            internal int Number25 = 0;
            internal bool Flag26 = false;
            internal bool Flag27 = false;
            internal int Number28 = 31;
            internal bool Flag29 = false;
            /// <summary>
            /// The expiry default is computed for each instance when it is built, as one day after
            /// that moment.
            /// </summary>
            internal DateTime ExpiryDate = DateTime.Now.AddDays(1);
            internal bool Flag31 = false;
            internal int Number32 = 20;
            internal bool Flag33 = false;
            internal int Number34 = 10;
            internal bool Flag35 = false;
            internal int Number36 = 60;
            internal bool Flag37 = false;
            internal int Number38 = 1;
            internal bool RemindLater = false;
            internal bool Flag40 = true;
            internal bool Flag41 = true;
            internal bool Flag42 = true;
            internal bool ShowExpiryNotice = true;
            internal bool Flag44 = true;
            internal bool Flag45 = true;
            internal bool Flag46 = true;
            internal bool Flag47 = true;
            internal bool Flag55 = true;
            internal bool Flag48 = true;
            internal bool Flag49 = true;
            internal bool Flag50 = true;
            internal bool Flag51 = false;
            internal bool Flag52 = true;
            internal bool NotifyOnExpiry = true;
            internal bool Flag53 = true;
            internal string Text56 = CryptoHelper.ayg(4140);
            internal string Text57 = CryptoHelper.ayg(4452);
            internal string Text58 = CryptoHelper.ayg(4674);
            internal string Text59 = CryptoHelper.ayg(5102);
            internal string Text60 = CryptoHelper.ayg(5372);
            internal string Text61 = CryptoHelper.ayg(5546);
            internal string Text66 = CryptoHelper.ayg(5880);
            internal string Text62 = CryptoHelper.ayg(5934);
            internal string Text63 = CryptoHelper.ayg(6096);
            internal string NoticeText = CryptoHelper.ayg(6288);
            internal string Text65 = CryptoHelper.ayg(6474);
            internal bool Flag67 = true;
            internal int Number68 = 90;
            internal string Text69 = "";
            internal string Text70 = CryptoHelper.ayg(6584);
            internal Hashtable ExtraValues = new Hashtable();

            /// <summary>
            /// Static, so every LicenseLoader instance shares one LicenseTable.
            /// </summary>
            internal static LicenseTable SharedLicense;

            /// <summary>
            /// The payload layout is a 4-byte little-endian length N, then N signature bytes, then
            /// the content. For example, 300 bytes with N = 256 gives 256 signature bytes and 300 -
            /// 4 - 256 = 40 content bytes.
            /// </summary>
            internal bool VerifyPayload(byte[] data) {
                try {
                    MemoryStream stream = new MemoryStream(data);
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Position = 0;
                    // If N is larger than the bytes that remain, ReadBytes returns fewer bytes.
                    // The content length below is then computed from the actual signature length.
                    // A negative N throws and gives false.
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] content = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
                    reader.Close();
                    // The content and signature are checked with the verifier that
                    // CreateSignatureVerifier builds from a fixed key string and the size 2048. An
                    // exception during the check also returns false.
                    if (VerifySignature(CreateSignatureVerifier(CryptoHelper.ayg(654), 2048), content, signature))
                        return true;
                    return false;
                }
                catch {
                    return false;
                }
            }
            /// <summary>
            /// Reads one length-prefixed chunk. The byte at offset gives its length (0 to 255), and
            /// offset moves past both the prefix and the chunk. For example, with offset 0 and
            /// data[0] = 3, bytes 1 to 3 are copied and offset becomes 4.
            /// </summary>
            internal static byte[] ReadChunk(ref int offset, byte[] data) {
                byte[] chunk = new byte[(int)data[offset]];
                // If data is too short for the stated length, Array.Copy throws before offset is
                // advanced, so the caller's offset stays where it was.
                Array.Copy(data, offset + 1, chunk, 0, chunk.Length);
                offset += 1 + chunk.Length;
                return chunk;
            }

        }
    }
}
