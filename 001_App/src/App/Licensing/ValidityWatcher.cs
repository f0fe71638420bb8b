/*
 * Run-count check. Each tick adds one run, records it in the licence state and stores it. Once the
 * count reaches Number36, the threshold rule shared with the other watchers decides whether the
 * licence ends with a recorded action, an optional notice and shutdown. The tick runs under
 * SyncRoot, like the other watchers.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace App.Licensing
{
	internal partial class EncryptedLicenseProvider : LicenseProvider
	{
		partial class ValidityWatcher
		{
			/// <summary>Counts this run; once the runs reach the licence's limit (Number36) the licence ends.</summary>
			internal void OnTimerElapsed(object state)
			{
				lock (SyncRoot)
				{
					// The count is stored before the limit test, so every tick is persisted even
					// while under the limit.
					data.productCount++;
					HostContext.Manager.GetLicenseState().UpdateRunCount(data.productCount);
					StoreLicense(ref data, recordType, true, null);
					// With Number36 = 10, runs 1 to 9 return here and the tenth goes on to the
					// threshold rule.
					if (data.productCount < config.Number36)
						return;
					if (!counted)
					{
						Counters.Attempts++;
						counted = true;
					}
					if ((config.Flag40 && Counters.Threshold <= Counters.Attempts) || (!config.Flag40 && Counters.Attempts > 0))
					{
						HostContext.LicenseState licenseState = HostContext.Manager.GetLicenseState();
						licenseState.SetAction(config.Flag14 ? LicenseActions.LicenseAction.Disabled : LicenseActions.LicenseAction.Expired);
						if (licenseState.GetLocation() == LicenseLocation.LocationKind.HDD)
							licenseState.ApplyToDisk(licenseState.GetAction());
						if (licenseState.GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
							licenseState.ApplyToAssembly(licenseState.GetAction());
						// CheckTimer may be null here, so the null-conditional call avoids a
						// NullReferenceException that the other watchers would raise.
						CheckTimer?.Dispose();
						if (config.Flag50)
						{
							int remaining = config.Number36 - data.productCount;
							// The remainder is clamped, so 12 runs against a limit of 10 show 0.
							string message = config.Text61.Replace(MessageTokens.SettingKey21, data.productCount.ToString()).Replace(MessageTokens.SettingKey22, config.Number36.ToString()).Replace(MessageTokens.SettingKey23, (remaining < 0 ? 0 : remaining).ToString());
							if (config.ShowExpiryNotice)
							{
								if (RestartEnabled)
									RestartTimer.RestartTimer2 = new Timer(new RestartTimer().OnRestartTick, null, RestartDelay, 30000);
								try
								{
									SetWindowEnabled(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							ShowMessage(message);
						}
						HostContext.Manager.Shutdown();
						// Shutdown alone only asks the application to close. With ShowExpiryNotice
						// set, the process is also killed with exit code 1.
						if (config.ShowExpiryNotice)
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
				}
			}
		}
	}
}
