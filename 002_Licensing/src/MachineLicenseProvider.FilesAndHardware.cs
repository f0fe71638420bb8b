/*
 * Reads machine identifiers from WMI and network interfaces, turns text into short formatted keys,
 * and reads or writes files through both Win32 handles and FileStream. Each hardware getter caches
 * its result in a static field paired with a resolved flag, so later calls return that value
 * without querying again; the getters take no lock themselves. ResolveLicenseKey and
 * BuildLicenseKey pass text through EncryptToBase64, format the first 16 UTF-16 bytes of the
 * result, and wrap them with a looked-up prefix, suffix and separators. LoadRsaVerifier and
 * VerifySignature hand signature checking to LicenseConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using bu;

namespace Licensing
{
	internal partial class MachineLicenseProvider : LicenseProvider
	{
		[DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
		private static extern uint GetFileSize(uint p0, IntPtr p1);

		[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
		private static extern uint ReadFile(uint p0, byte[] p1, uint p2, ref uint p3, IntPtr p4);

		[DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
		private static extern uint CreateFile(string p0, uint p1, uint p2, IntPtr p3, uint p4, uint p5, IntPtr p6);

		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
		private static extern bool WriteFile(uint p0, byte[] p1, uint p2, ref uint p3, IntPtr p4);

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(uint p0);

		/// <summary>
		/// ResolveLicenseKey and BuildLicenseKey(true) read KeyPrefix.Length, so it must hold a
		/// string, possibly empty, before either one runs.
		/// </summary>
		internal static string KeyPrefix;

		private static string cachedMachineId;

		internal static string cachedLicenseKey;

		internal static string resolvedKey;

		private static string cachedDiskSerial = "";

		/// <summary>
		/// Each resolved flag marks its cached value as final even when the read failed and the
		/// value is empty, so a failed source is not retried in this process.
		/// </summary>
		private static bool diskSerialResolved;

		private static string cachedCpuId = "";

		private static bool cpuIdResolved;

		private static string cachedAdapterMac = "";

		private static bool adapterMacResolved;

		private static string cachedPrimaryMac = "";

		private static bool primaryMacResolved;

		/// <summary>
		/// Keys and values are the same two-byte hash tags built in GetPrimaryMacAddress, and
		/// HasMacEntry reads them.
		/// </summary>
		private static Hashtable knownMacTable;

		private static string cachedBoardInfo;

		private static bool boardInfoResolved;

		private static string cachedBiosSerial;

		private static bool biosSerialResolved;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string EncryptToBase64(string c)
		{
			// The key and IV are the same on every call, so equal input always yields equal Base64
			// output; the keys built from it depend on that.
			byte[] key = new byte[32];
			byte[] initVector = new byte[16];
			SymmetricAlgorithm symmetricAlgorithm = CryptoHelpers.CreateCipher();
			symmetricAlgorithm.Mode = CipherMode.CBC;
			ICryptoTransform transform = symmetricAlgorithm.CreateEncryptor(key, initVector);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			byte[] bytes = Encoding.Unicode.GetBytes(c);
			cryptoStream.Write(bytes, 0, bytes.Length);
			cryptoStream.FlushFinalBlock();
			byte[] array = memoryStream.ToArray();
			memoryStream.Close();
			cryptoStream.Close();
			return Convert.ToBase64String(array);
		}

		/// <summary>
		/// With c true, this first refreshes resolvedKey, then applies KeyPrefix and stores the
		/// result in cachedLicenseKey. With c false it does neither. In both cases the key text
		/// starts from a fixed looked-up string, not from resolvedKey.
		/// </summary>
		internal static string BuildLicenseKey(bool c)
		{
			if (c)
			{
				ResolveLicenseKey();
			}
			string text = CryptoHelpers.GetString(1616);
			if (c && KeyPrefix.Length > 0)
			{
				text = KeyPrefix + text;
			}
			text = EncryptToBase64(text);
			// Base64 characters are ASCII, so in UTF-16 every odd-indexed byte is zero; the 16
			// bytes read below carry the first 8 Base64 characters interleaved with zero bytes.
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			text = "";
			for (int i = 0; i < 16; i++)
			{
				text += bytes[i].ToString(CryptoHelpers.GetString(1578));
			}
			text = CryptoHelpers.GetString(1700) + text + CryptoHelpers.GetString(1706);
			// Each Insert index counts the separators already inserted, so indexes 9, 14, 19 and
			// 24 leave groups four characters apart when the separator is one character.
			text = text.Insert(9, CryptoHelpers.GetString(60));
			text = text.Insert(14, CryptoHelpers.GetString(60));
			text = text.Insert(19, CryptoHelpers.GetString(60));
			text = text.Insert(24, CryptoHelpers.GetString(60));
			if (c)
			{
				cachedLicenseKey = text;
			}
			return text;
		}

		internal static string ResolveLicenseKey()
		{
			resolvedKey = "";
			if (cachedMachineId != null && cachedMachineId.Length >= 29)
			{
				resolvedKey = cachedMachineId;
			}
			else
			{
				try
				{
					// Only an exception moves on to the next source. GetCpuInfo catches its own
					// WMI errors and returns an empty string, and that string is kept.
					resolvedKey = GetCpuInfo();
				}
				catch
				{
					try
					{
						resolvedKey = GetFallbackMachineId();
					}
					catch
					{
						try
						{
							resolvedKey = GetDiskSerial();
						}
						catch
						{
							resolvedKey = "";
						}
					}
				}
			}
			resolvedKey += CryptoHelpers.GetString(1712);
			if (KeyPrefix.Length > 0)
			{
				resolvedKey = KeyPrefix + resolvedKey;
			}
			resolvedKey = EncryptToBase64(resolvedKey);
			byte[] bytes = Encoding.Unicode.GetBytes(resolvedKey);
			resolvedKey = "";
			for (int i = 0; i < 16; i++)
			{
				resolvedKey += bytes[i].ToString(CryptoHelpers.GetString(1578));
			}
			resolvedKey = CryptoHelpers.GetString(1700) + resolvedKey + CryptoHelpers.GetString(1706);
			resolvedKey = resolvedKey.Insert(9, CryptoHelpers.GetString(60));
			resolvedKey = resolvedKey.Insert(14, CryptoHelpers.GetString(60));
			resolvedKey = resolvedKey.Insert(19, CryptoHelpers.GetString(60));
			resolvedKey = resolvedKey.Insert(24, CryptoHelpers.GetString(60));
			return resolvedKey;
		}

		/// <summary>
		/// The arguments are passed on in a different order: c is the directory, e the file name
		/// and o the text. Returns the bytes written, 33 when WriteFile reports failure (including
		/// when the file could not be opened), and 0 when an exception escapes.
		/// </summary>
		internal static uint TrySaveText(string c, string e, string o)
		{
			try
			{
				return WriteTextFile(o, c, e);
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// c is the directory and e the file name. A missing file and any read error both give "",
		/// the same result as an empty file.
		/// </summary>
		internal static string TryReadText(string c, string e)
		{
			try
			{
				return ReadTextFile(c, e);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// e goes to the LicenseConfig constructor, which keeps nothing; the XML alone sets the
		/// key.
		/// </summary>
		internal static LicenseConfig LoadRsaVerifier(string c, int e)
		{
			LicenseConfig licenseConfig = new LicenseConfig(e);
			licenseConfig.FromXmlString(c);
			return licenseConfig;
		}

		internal static bool VerifySignature(LicenseConfig c, byte[] e, byte[] o)
		{
			return c.CheckSignature(e, o);
		}

		internal static byte[] ReadFileBytes(string c)
		{
			byte[] array;
			using (FileStream fileStream = new FileStream(c, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				int num = 0;
				long length = fileStream.Length;
				int num2 = (int)length;
				array = new byte[num2];
				// Read may return fewer bytes than asked, so the loop moves the offset and shrinks
				// the remaining count until the whole length is in.
				while (num2 > 0)
				{
					int num3 = fileStream.Read(array, num, num2);
					num += num3;
					num2 -= num3;
				}
			}
			return array;
		}

		public static void WriteFileBytes(string c, byte[] e)
		{
			// FileMode.Create truncates an existing file or creates a new one, so earlier content
			// is always replaced.
			using (FileStream fileStream = new FileStream(c, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				fileStream.Write(e, 0, e.Length);
			}
		}

		private static string ReadTextFile(string c, string e)
		{
			// The numbers are the Win32 values GENERIC_READ, FILE_SHARE_READ and OPEN_EXISTING, so
			// the file must already exist. The path is the directory, a looked-up separator and
			// the file name.
			uint num = CreateFile(c + CryptoHelpers.GetString(1796) + e, 2147483648u, 1u, IntPtr.Zero, 3u, 0u, IntPtr.Zero);
			// CreateFile signals failure with INVALID_HANDLE_VALUE, which this uint signature
			// reads as uint.MaxValue.
			if (num != uint.MaxValue)
			{
				uint num2 = GetFileSize(num, IntPtr.Zero);
				byte[] array = new byte[num2];
				uint num4 = 0u;
				ReadFile(num, array, num2, ref num4, IntPtr.Zero);
				CloseHandle(num);
				// The whole buffer is decoded as ASCII, so any byte above 127 comes back as '?'.
				return Encoding.ASCII.GetString(array, 0, array.Length);
			}
			throw new Exception(c);
		}

		private static uint WriteTextFile(string c, string e, string o)
		{
			uint num = 0u;
			byte[] bytes = Encoding.ASCII.GetBytes(c);
			// GENERIC_WRITE, FILE_SHARE_WRITE and CREATE_ALWAYS: an existing file is overwritten,
			// and the ASCII encoding above turns non-ASCII characters into '?'.
			uint num2 = CreateFile(e + CryptoHelpers.GetString(1796) + o, 1073741824u, 2u, IntPtr.Zero, 2u, 0u, IntPtr.Zero);
			bool num3 = WriteFile(num2, bytes, (uint)bytes.Length, ref num, IntPtr.Zero);
			CloseHandle(num2);
			if (!num3)
			{
				return 33u;
			}
			return num;
		}

		internal static string GetDiskSerial()
		{
			if (!diskSerialResolved)
			{
				try
				{
					string text = string.Empty;
					// The first instance with a non-empty value wins. An instance whose value is
					// null throws in ToString, and the inner catch skips it.
					ManagementObjectCollection managementObjectCollection = new ManagementObjectSearcher(CryptoHelpers.GetString(1802)).Get();
					foreach (ManagementObject item in managementObjectCollection.OfType<ManagementObject>())
					{
						if (!(text == string.Empty))
						{
							continue;
						}
						try
						{
							text = item[CryptoHelpers.GetString(1884)].ToString();
							if (text.Length == 0)
							{
								text = string.Empty;
								continue;
							}
							break;
						}
						catch
						{
							continue;
						}
					}
					cachedDiskSerial = text;
				}
				catch
				{
					try
					{
						string text3 = string.Empty;
						ManagementClass managementClass = new ManagementClass(CryptoHelpers.GetString(1910));
						ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (ManagementObject item2 in instances)
						{
							if (!(text3 == string.Empty))
							{
								continue;
							}
							try
							{
								text3 = item2.Properties[CryptoHelpers.GetString(1884)].Value.ToString();
								if (text3.Length == 0)
								{
									text3 = string.Empty;
									continue;
								}
								break;
							}
							catch
							{
								continue;
							}
						}
						cachedDiskSerial = text3;
					}
					catch
					{
					}
				}
				diskSerialResolved = true;
			}
			if (cachedDiskSerial == string.Empty)
			{
				cachedDiskSerial = "";
			}
			return cachedDiskSerial;
		}

		internal static string GetCpuInfo()
		{
			if (!cpuIdResolved)
			{
				// Set before the query, so a call that fails is not repeated later; the three
				// values are joined with no separator.
				cpuIdResolved = true;
				try
				{
					ManagementObjectCollection managementObjectCollection = GetWmiInstances(CryptoHelpers.GetString(1944));
					// Each GetFirstPropertyValue call walks the collection again from the start
					// and takes the first instance whose value is not null.
					cachedCpuId = GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(1978)) + GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(1996)) + GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(2024));
				}
				catch
				{
				}
				if (cachedCpuId == string.Empty)
				{
					cachedCpuId = "";
				}
			}
			return cachedCpuId;
		}

		internal static string GetAdapterMacAddress()
		{
			if (!adapterMacResolved)
			{
				try
				{
					// The provider's MAC reading is tried first; WMI is used only when it returns
					// an empty string.
					string text = GetInterfaceMacAddress();
					if (text.Length == 0)
					{
						text = string.Empty;
						ManagementClass managementClass = new ManagementClass(CryptoHelpers.GetString(2052));
						ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (ManagementObject item in instances)
						{
							if (!(text == string.Empty))
							{
								break;
							}
							try
							{
								// An adapter qualifies when a boolean property is true and its
								// address text is non-empty. Its address is upper-cased and
								// stripped of the separator, and the loop stops at the first
								// match.
								if (item[CryptoHelpers.GetString(2122)] != null && (bool)item[CryptoHelpers.GetString(2122)] && item[CryptoHelpers.GetString(2144)] != null && item[CryptoHelpers.GetString(2144)].ToString().Length > 0)
								{
									text = item[CryptoHelpers.GetString(2144)].ToString().ToUpper();
									text = text.Replace(CryptoHelpers.GetString(1796), "");
								}
							}
							catch
							{
							}
						}
					}
					cachedAdapterMac = text;
				}
				catch
				{
				}
				adapterMacResolved = true;
			}
			if (cachedAdapterMac == string.Empty)
			{
				cachedAdapterMac = "";
			}
			return cachedAdapterMac;
		}

		internal static bool HasMacEntry(string c)
		{
			// This is meaningful only after GetPrimaryMacAddress has filled the table; its keys
			// are two formatted hash bytes, not raw addresses.
			if (knownMacTable.Contains((object)c))
			{
				return true;
			}
			return false;
		}

		internal static string GetPrimaryMacAddress()
		{
			if (!primaryMacResolved)
			{
				try
				{
					List<string> list = new List<string>();
					ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(CryptoHelpers.GetString(2168));
					ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
					foreach (ManagementObject item in managementObjectCollection)
					{
						// This first pass collects the addresses of WMI entries whose property
						// contains a looked-up text, with separators removed so they can be
						// compared with PhysicalAddress strings.
						if (item[CryptoHelpers.GetString(2396)].ToString().Contains(CryptoHelpers.GetString(2422)))
						{
							string text = item[CryptoHelpers.GetString(2434)].ToString().Replace(CryptoHelpers.GetString(1796), "");
							list.Add(text);
						}
					}
					string text2 = "";
					int num = int.MaxValue;
					string text3 = "";
					NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
					foreach (NetworkInterface networkInterface in allNetworkInterfaces)
					{
						if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx || networkInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
						{
							if (networkInterface.Supports(NetworkInterfaceComponent.IPv4))
							{
								// PhysicalAddress.ToString gives upper-case hex with no
								// separators, for example 001A2B3C4D5E; the loop below splits that
								// into the six pairs 00, 1A, 2B, 3C, 4D and 5E.
								string text4 = networkInterface.GetPhysicalAddress().ToString();
								try
								{
									if (text4 != null && text4.Length > 0)
									{
										text3 = "";
										if (text4.Length > 0)
										{
											for (int k = 0; k < text4.Length / 2; k++)
											{
												if (k > 0)
												{
													text3 += CryptoHelpers.GetString(60);
												}
												text3 += text4.Substring(k * 2, 2);
											}
											byte[] array = CryptoHelpers.ComputeHash(Encoding.Unicode.GetBytes(text3));
											string text5 = array[3].ToString(CryptoHelpers.GetString(1578));
											text5 += array[11].ToString(CryptoHelpers.GetString(1578));
											// Hashtable.Add throws on a duplicate key, so a second
											// interface with the same tag is skipped by the catch
											// below.
											knownMacTable.Add(text5, text5);
										}
									}
								}
								catch
								{
								}
								// Among matching interfaces the lowest IPv4 index wins: given
								// indexes 7 and 3, the interface at 3 is kept.
								if (list.Contains(text4))
								{
									IPv4InterfaceProperties iPv4Properties = networkInterface.GetIPProperties().GetIPv4Properties();
									if (iPv4Properties != null && iPv4Properties.Index < num)
									{
										num = iPv4Properties.Index;
										text2 = text4;
									}
								}
							}
						}
					}
					text3 = "";
					if (text2.Length > 0)
					{
						for (int num4 = 0; num4 < text2.Length / 2; num4++)
						{
							if (num4 > 0)
							{
								text3 += CryptoHelpers.GetString(60);
							}
							text3 += text2.Substring(num4 * 2, 2);
						}
						cachedPrimaryMac = text3;
					}
					else
					{
						cachedPrimaryMac = GetAdapterMacAddress();
					}
				}
				catch
				{
					cachedPrimaryMac = GetAdapterMacAddress();
				}
				primaryMacResolved = true;
				if (cachedPrimaryMac == string.Empty)
				{
					cachedPrimaryMac = "";
				}
			}
			return cachedPrimaryMac;
		}

		internal static string GetWmiProperty(string c, string e)
		{
			// Returns the first instance's value for property e of WMI class c. An empty value
			// also stops the loop, and any failure gives "".
			string text = "";
			try
			{
				ManagementClass managementClass = new ManagementClass(c);
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementObject item in instances)
				{
					if (!(text == ""))
					{
						continue;
					}
					try
					{
						text = item[e].ToString();
						break;
					}
					catch
					{
						text = "";
						continue;
					}
				}
			}
			catch
			{
				text = "";
			}
			return text;
		}

		internal static string GetFirstPropertyValue(ManagementObjectCollection c, string e)
		{
			// Unlike GetDiskSerial, an empty value is accepted and ends the loop; only a read that
			// throws moves on to the next instance.
			string text = "";
			try
			{
				foreach (ManagementObject item in c)
				{
					if (!(text == ""))
					{
						continue;
					}
					try
					{
						text = item[e].ToString();
						break;
					}
					catch
					{
						text = "";
						continue;
					}
				}
			}
			catch
			{
				text = "";
			}
			return text;
		}

		internal static ManagementObjectCollection GetWmiInstances(string c)
		{
			// There is no catch here, so WMI errors reach the caller; GetCpuInfo and GetBoardInfo
			// catch them.
			ManagementClass managementClass = new ManagementClass(c);
			ManagementObjectCollection instances = managementClass.GetInstances();
			return instances;
		}

		private static string GetBoardInfo()
		{
			if (!boardInfoResolved)
			{
				try
				{
					boardInfoResolved = true;
					ManagementObjectCollection managementObjectCollection = GetWmiInstances(CryptoHelpers.GetString(2458));
					cachedBoardInfo = GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(1996)) + GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(2482)) + GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(2520)) + GetFirstPropertyValue(managementObjectCollection, CryptoHelpers.GetString(2546));
				}
				catch
				{
					cachedBoardInfo = "";
				}
			}
			return cachedBoardInfo;
		}

		private static string GetBiosSerial()
		{
			if (!biosSerialResolved)
			{
				try
				{
					biosSerialResolved = true;
					cachedBiosSerial = GetWmiProperty(CryptoHelpers.GetString(2564), CryptoHelpers.GetString(2024));
				}
				catch
				{
					cachedBiosSerial = "";
				}
			}
			return cachedBiosSerial;
		}
	}
}
