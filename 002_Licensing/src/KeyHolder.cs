/*
 * Holds the licence settings as mutable fields on a KeyHolder nested in MachineLicenseProvider,
 * each starting at a default. String defaults come from CryptoHelpers.LookupString and
 * LicenseMessages, so they are resolved again every time an instance is constructed. One static
 * config and one static keyword table are shared by every instance. ReadBlock hands byte reading
 * to EncryptedLicenseProvider.LicenseLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using bu;

namespace Licensing
{
	internal partial class MachineLicenseProvider
	{
		/// <summary>002's LicenseLoader: the licence file's settings, field by field in the order of the parse switch.</summary>
		internal partial class KeyHolder
		{
			/// <summary>
			/// Static, so every KeyHolder and every thread sees the same config; it stays null
			/// until something assigns it.
			/// </summary>
			internal static LicenseConfig CachedConfig;
			/// <summary>
			/// Untyped ArrayList, so entries come back as object and callers must cast what they
			/// read.
			/// </summary>
			internal ArrayList TrustedKeys = new ArrayList();
			internal Hashtable ExtraProperties = new Hashtable();
			internal bool ShowReminder = false;
			internal bool RequireNetwork = false;
			internal string Message = "";
			internal string ContactEmail = "";
			internal bool AllowCopy = false;
			internal bool AllowOffline = true;
			internal bool CheckOnStart = true;
			internal bool AllowTrial = false;
			internal bool EnableLogging = false;
			internal bool StrictMode = true;
			internal bool AllowRemote = false;
			internal bool AutoRenew = true;
			internal bool ShowDialog = true;
			internal bool ExitOnFail = false;
			internal bool IsProtected = false;
			internal string LastError = "";
			internal bool ValidateOnly = false;
			internal bool UseCache = true;
			internal bool RetryOnFail = false;
			internal bool Notify = false;
			/// <summary>
			/// Field initializers run per instance, so each new KeyHolder calls LookupString again
			/// for this and the other looked-up defaults.
			/// </summary>
			internal string ServerEndpoint = CryptoHelpers.LookupString(4122);
			internal bool SkipValidation = false;
			internal int TrialDays = 28;
			internal string DefaultKey = LicenseMessages.SettingKey14;
			internal int MaxRetries = 5;
			internal int Timeout = 0;
			internal bool Verbose = false;
			internal bool DebugMode = false;
			internal int ReminderDays = 31;
			internal bool LockDevice = false;
			/// <summary>
			/// Evaluated at construction in local time, so two holders built a minute apart get
			/// different values, each one day after its own creation.
			/// </summary>
			internal DateTime NextCheck = DateTime.Now.AddDays(1);
			internal bool Tolerant = false;
			internal int CacheMinutes = 20;
			internal bool AllowRoaming = false;
			internal int RetryDelay = 10;
			internal bool ForceOnline = false;
			internal int PollSeconds = 60;
			internal bool ShowSplash = false;
			internal int MinVersion = 1;
			internal bool UseSsl = false;
			internal bool ReportUsage = true;
			internal bool CompressPayload = true;
			internal bool VerifySignature = true;
			internal bool EncryptStorage = true;
			internal bool CheckClock = true;
			internal bool AllowReset = true;
			internal bool LogEvents = true;
			internal bool NotifyExpiry = true;
			internal bool AllowExport = true;
			internal bool PersistState = true;
			internal bool AllowImport = true;
			internal bool StrictDevice = false;
			internal bool AllowBackup = true;
			internal bool AllowTransfer = true;
			internal bool RequireActivation = true;
			internal bool ShowBanner = true;
			internal string ProductName = CryptoHelpers.LookupString(4140);
			internal string EditionName = CryptoHelpers.LookupString(4452);
			internal string PublicKey = CryptoHelpers.LookupString(4674);
			internal string ServerHost = CryptoHelpers.LookupString(5102);
			internal string ApiPath = CryptoHelpers.LookupString(5372);
			internal string ClientId = CryptoHelpers.LookupString(5546);
			internal string PurchaseUrl = CryptoHelpers.LookupString(5934);
			internal string RenewUrl = CryptoHelpers.LookupString(6096);
			internal string FallbackHost = CryptoHelpers.LookupString(6288);
			internal string Salt = CryptoHelpers.LookupString(6474);
			internal string SupportUrl = CryptoHelpers.LookupString(5880);
			internal bool IsEnabled = true;
			internal int HeartbeatSeconds = 90;
			internal string Token = "";
			internal string Tag = CryptoHelpers.LookupString(6584);

			internal static class LookupTables
			{
				/// <summary>
				/// Static and not initialized here, so it is null until assigned and is shared by
				/// all instances.
				/// </summary>
				internal static Dictionary<string, int> keywordIndex;
			}

			/// <summary>
			/// offset is passed by reference, so the position ReadChunk leaves in it is where the
			/// caller's next read starts.
			/// </summary>
			private static byte[] ReadBlock(ref int offset, byte[] data) => App.Licensing.EncryptedLicenseProvider.LicenseLoader.ReadChunk(ref offset, data);
		}
	}
}
