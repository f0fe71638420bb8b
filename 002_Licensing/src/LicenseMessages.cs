/*
 * Maps 002-side names onto EncryptedLicenseProvider. LicenseMessages re-exposes chosen setting
 * keys from MessageTokens, and the static members forward to the provider's statics and native
 * wrappers, so both names read and write the same state. GetDrives is the only member with logic
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using App.Licensing;

namespace Licensing
{
	internal partial class MachineLicenseProvider
	{
		/// <summary>002's name for MessageTokens.</summary>
		internal class LicenseMessages : EncryptedLicenseProvider.MessageTokens
		{
			/// <summary>
			/// Each alias reads the inherited token on every access, so it follows any change to
			/// the underlying value.
			/// </summary>
			internal static string ProductKeyName => SettingKey01;
			internal static string ProductNameKey => SettingKey02;
			internal static string RenewKey => SettingKey15;
			internal static string SupportKey => SettingKey16;
			internal static string TrialKey => SettingKey18;
			internal static string ReminderKey => SettingKey19;
			internal static string ExpiryKey => SettingKey20;
			internal static string PropertiesKey => SettingKey21;
			internal static string OptionsKey => SettingKey22;
			internal static string FallbackKey => SettingKey23;
		}

		// 002's names for the statics that EncryptedLicenseProvider holds.
		internal static object SyncRoot => EncryptedLicenseProvider.SyncRoot;
		/// <summary>
		/// This is the same object as SyncRoot, so a lock taken through either name excludes the
		/// other.
		/// </summary>
		private static object lockObject => EncryptedLicenseProvider.SyncRoot;
		internal static string cachedPrimaryKey => EncryptedLicenseProvider.PrimaryKey;
		internal static string cachedSecondaryKey => EncryptedLicenseProvider.SecondaryKey;
		internal static string cachedTertiaryKey => EncryptedLicenseProvider.FallbackKey;
		/// <summary>
		/// The setter writes through to the provider, so a path cached under either name is seen by
		/// both.
		/// </summary>
		private static string cachedExecutablePath { get => EncryptedLicenseProvider.CachedAssemblyPath; set => EncryptedLicenseProvider.CachedAssemblyPath = value; }
		internal static byte[] EncryptionKey => EncryptedLicenseProvider.CipherKey;
		internal static byte[] EncryptionIv => EncryptedLicenseProvider.CipherIv;
		private static bool RestartOnExit => EncryptedLicenseProvider.RestartEnabled;
		private static int RestartDelay => EncryptedLicenseProvider.RestartDelay;
		private static bool ExpiryPending => EncryptedLicenseProvider.ExpiryPending;
		private static void EndLicense(bool terminate) => EncryptedLicenseProvider.EndLicense(terminate);
		private static bool EnableWindow(IntPtr window, bool enable) => EncryptedLicenseProvider.SetWindowEnabled(window, enable);
		private static bool TerminateProcess(IntPtr process, uint exitCode) => EncryptedLicenseProvider.TerminateProcess(process, exitCode);
		private static IntPtr GetCurrentProcessHandle() => EncryptedLicenseProvider.GetCurrentProcessHandle();
		internal static bool CompareBytes(byte[] a, byte[] b, int aOffset, int bOffset, int count) => EncryptedLicenseProvider.BytesEqual(a, b, aOffset, bOffset, count);
		private static int GetModuleFileName(IntPtr module, StringBuilder name, int size) => EncryptedLicenseProvider.GetModuleFileName(module, name, size);
		/// <summary>
		/// Both MAC accessors forward to the same provider method.
		/// </summary>
		private static string GetMacAddress() => EncryptedLicenseProvider.GetMacAddress();
		private static string GetInterfaceMacAddress() => EncryptedLicenseProvider.GetMacAddress();
		/// <summary>
		/// The three identifiers here come from provider methods whose names differ from these
		/// aliases: system id, device name and adapter name.
		/// </summary>
		private static string GetFallbackMachineId() => EncryptedLicenseProvider.GetSystemId();
		private static string GetDeviceId() => EncryptedLicenseProvider.GetDeviceName();
		private static string GetPrimarySerial() => EncryptedLicenseProvider.GetAdapterName();

		private static List<DriveInfo> GetDrives()
		{
			// DriveType is tested before IsReady and && short-circuits, so readiness is queried
			// only for fixed drives; the list is a snapshot taken at call time.
			return DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady).ToList();
		}
	}
}
