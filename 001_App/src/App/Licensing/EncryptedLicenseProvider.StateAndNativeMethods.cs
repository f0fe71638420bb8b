/*
 * Shared static state and helpers of the provider. It holds the lock the watchers take, the
 * restart settings they read, the EndLicense shutdown path and the byte comparison SendHeartbeat
 * uses on replies. It also holds forwarders to MachineLicenseProvider and the Win32 imports used
 * to disable the window and end the process.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Licensing;

namespace App.Licensing
{
	internal partial class EncryptedLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// The expiry-date, trial-day and run-count watchers all lock this one object in
		/// OnTimerElapsed, so their checks and StoreLicense writes never interleave.
		/// </summary>
		internal static readonly object SyncRoot = new object();
		internal static string PrimaryKey, SecondaryKey, FallbackKey, CachedAssemblyPath;
		internal static byte[] CipherKey = new byte[32];
		internal static byte[] CipherIv = new byte[16];
		/// <summary>
		/// RestartEnabled decides whether a watcher showing a notice also starts the restart timer.
		/// RestartDelay is that timer's first due time in milliseconds, so by default the forced
		/// shutdown comes 30 seconds after the notice appears.
		/// </summary>
		internal static bool RestartEnabled;
		internal static int RestartDelay = 30000;
		/// <summary>Set when a licence ends while the program is busy; ExpiryTimerHelper ends it on its next tick.</summary>
		internal static bool ExpiryPending;

		private static bool systemIdLoaded, biosSerialLoaded, diskSerialLoaded2, adapterNameLoaded, deviceNameLoaded;
		private static string cachedSystemId, cachedBiosSerial, cachedDiskSerial2, cachedAdapterName, cachedDeviceName;
		private static Hashtable knownKeys = new Hashtable();

		/// <summary>
		/// Shutdown only sets IsShutDown and asks WinForms to exit. With terminate true, the
		/// process is then ended at once with exit code 1, and a failure of that call is ignored.
		/// </summary>
		internal static void EndLicense(bool terminate)
		{
			HostContext.Manager.Shutdown();
			if (terminate)
			{
				try
				{
					TerminateProcess(GetCurrentProcessHandle(), 1);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Compares count bytes of a from aOffset with b from bOffset. A count of zero returns
		/// true. An array too short for its offset plus count throws IndexOutOfRangeException
		/// instead of returning false; in SendHeartbeat that exception lands in its catch, which
		/// closes and reconnects the channel.
		/// </summary>
		internal static bool BytesEqual(byte[] a, byte[] b, int aOffset, int bOffset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (a[aOffset + i] != b[bOffset + i])
					return false;
			}
			return true;
		}

		// The same sources under 002's names.
		private static string GetWmiValue(string className, string property) => MachineLicenseProvider.GetWmiProperty(className, property);
		private static string GetFirstPropertyValue(System.Management.ManagementObjectCollection items, string property) => MachineLicenseProvider.GetFirstPropertyValue(items, property);
		private static string GetSystemSerialWmi() => MachineLicenseProvider.GetDiskSerial();
		private static string GetMacAddressFallback() => MachineLicenseProvider.GetAdapterMacAddress();
		private static string GetProcessorIdentifier() => MachineLicenseProvider.GetCpuInfo();
		private static string GetPrimaryMacAddress() => MachineLicenseProvider.GetPrimaryMacAddress();
		/// <summary>
		/// data is passed by ref, so changes the callee makes to the record reach the caller's
		/// copy.
		/// </summary>
		internal static void StoreLicense(ref LicenseData data, Type type, bool writeResolvedKey, string key) => MachineLicenseProvider.StoreLicense(ref data, type, writeResolvedKey, key);
		internal static MachineLicenseProvider.LicenseConfig CreateSignatureVerifier(string xml, int keySize) => MachineLicenseProvider.LoadRsaVerifier(xml, keySize);
		internal static bool VerifySignature(MachineLicenseProvider.LicenseConfig key, byte[] data, byte[] signature) => MachineLicenseProvider.VerifySignature(key, data, signature);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);

		[DllImport("iphlpapi.dll")]
		private static extern int GetAdaptersInfo(IntPtr info, ref long size);

		[DllImport("user32.dll", EntryPoint = "EnableWindow")]
		internal static extern bool SetWindowEnabled(IntPtr window, bool enable);

		/// <summary>
		/// TerminateProcess ends the process without running finalizers or the WinForms exit, which
		/// is why callers run Shutdown first.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool TerminateProcess(IntPtr process, uint exitCode);

		/// <summary>
		/// GetCurrentProcess returns a pseudo-handle for this process that needs no closing.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
		internal static extern IntPtr GetCurrentProcessHandle();

		/// <summary>
		/// Sequential ANSI layout with fixed-size strings, so the structure can be marshalled from
		/// the buffer GetAdaptersInfo fills. Next points to the following adapter, and only the
		/// first AddressLength of the 8 Address bytes are used.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct AdapterInfo
		{
			internal IntPtr Next;
			internal int ComboIndex;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			internal string AdapterName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			internal string Description;
			internal uint AddressLength;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			internal byte[] Address;
		}
	}
}
