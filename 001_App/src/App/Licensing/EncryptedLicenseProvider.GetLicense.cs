using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Licensing;

namespace App.Licensing
{
	internal partial class EncryptedLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Reads the licence file beside the program, checks its signature, parses it, checks the
		/// hardware key it carries (Flag13 locks it to Text15, built from the sources Flag05..Flag10
		/// name), reads and stores the usage record and starts a watcher for each lock it sets:
		/// trial days (Flag27), expiry date (Flag29), run time in minutes (Flag31), run count (Flag35)
		/// and the online check (Flag21, against Text20 every Number68 seconds).
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			LicenseLoader loader = new LicenseLoader();
			string directory = null;
			byte[] bytes = null;
			try
			{
				directory = Path.GetDirectoryName(GetAssemblyPath());
				bytes = File.ReadAllBytes(Path.Combine(directory, GetDefaultValue()));
			}
			catch
			{
			}
			if (bytes == null || !loader.VerifyPayload(bytes) || !loader.LoadFromBytes(bytes)
				|| (loader.Flag13 && loader.Text15 != BuildKey(loader.Flag05, loader.Flag06, loader.Flag07, loader.Flag08, loader.Flag09, loader.Flag10)))
			{
				if (allowExceptions)
					throw new LicenseException(type);
				return null;
			}
			HostContext.LicenseState state = HostContext.Manager.GetLicenseState();
			state.Location = LicenseLocation.LocationKind.HDD;
			state.StatePath = Path.Combine(directory, GetDefaultValue() + ".state");
			MachineLicenseProvider.KeyPrefix = "";
			string key = MachineLicenseProvider.BuildLicenseKey(true);
			LicenseData data = new LicenseData();
			try
			{
				if (!data.Deserialize(MachineLicenseProvider.TryReadText(directory, key), CipherKey, CipherIv))
					data = new LicenseData();
			}
			catch
			{
				data = new LicenseData();
			}
			StoreLicense(ref data, type, true, null);
			StartWatchers(loader, data, type);
			LicenseLoader.SharedLicense = new LicenseTable(key, loader, data);
			return LicenseLoader.SharedLicense;
		}

		internal static void StartWatchers(LicenseLoader loader, LicenseData data, Type type)
		{
			if (loader.Flag27)
			{
				TrialDayWatcher.Instance = new TrialDayWatcher(loader, data, type, CipherKey, CipherIv) { Counters = NewCounters(loader) };
				TrialDayWatcher.Instance.CheckTimer = new Timer(TrialDayWatcher.Instance.OnTimerElapsed, null, 0, 60000);
			}
			if (loader.Flag29)
			{
				ExpiryDateWatcher.Instance = new ExpiryDateWatcher(loader, data, type, CipherKey, CipherIv) { Counters = NewCounters(loader) };
				ExpiryDateWatcher.Instance.CheckTimer = new Timer(ExpiryDateWatcher.Instance.OnTimerElapsed, null, 0, 60000);
			}
			if (loader.Flag31)
			{
				ExpirationChecker.Instance = new ExpirationChecker(loader, type.Assembly) { Counters = NewCounters(loader) };
				ExpirationChecker.Instance.CheckTimer = new Timer(ExpirationChecker.Instance.OnTimerElapsed, null, loader.Number32 * 60000, Timeout.Infinite);
			}
			if (loader.Flag35)
			{
				ValidityWatcher.Instance = new ValidityWatcher(loader, data, type, CipherKey, CipherIv) { Counters = NewCounters(loader) };
				ValidityWatcher.Instance.CheckTimer = new Timer(ValidityWatcher.Instance.OnTimerElapsed, null, 0, Timeout.Infinite);
			}
			if (loader.Flag21)
			{
				LicenseChecker.Instance = new LicenseChecker(data.licenseId, BitConverter.GetBytes(data.licenseId), Guid.NewGuid(), loader.Number22, loader.Text20, loader.Number24, loader);
				LicenseChecker.Instance.CheckTimer = new Timer(LicenseChecker.Instance.CheckLicense, null, loader.Number68 * 1000, loader.Number68 * 1000);
			}
		}

		private static UsageCounters NewCounters(LicenseLoader loader)
		{
			return new UsageCounters { Threshold = loader.Number38 };
		}
	}
}
