/*
 * Enforces licence limits on timers and keeps server lease sessions alive. HeartbeatChecker,
 * ValidationWatcher, PeriodicChecker and LicenseMonitor each run from a System.Threading.Timer.
 * Apart from HeartbeatChecker, which acts on its first tick, each tests one limit: stored date
 * against NextCheck, days used against ReminderDays, or run count against PollSeconds. Each raises
 * its UsageStatistics counter at most once, and when the threshold rule holds it records an
 * expired status through LicenseHost, persists it, may show a message, and shuts the host down.
 * The three state-updating watchers serialize on SyncRoot. LeaseSession keeps a static session
 * dictionary, also used as its lock, and sends nonce-stamped heartbeats whose verified replies
 * refresh lastAckTime until the timeout passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using bu;
using App.Licensing.Resources;
using UsageCounters = App.Licensing.EncryptedLicenseProvider.LicenseData;
using LicenseStatus = App.Licensing.LicenseActions.LicenseAction;
using ResourceLocation = App.Licensing.LicenseLocation.LocationKind;

namespace Licensing
{
	internal partial class MachineLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Counter shared with a watcher. The expiry rule holds when ReportUsage is set and Count
		/// is at least Threshold, or when ReportUsage is clear and Count is above zero; with
		/// ReportUsage set and Threshold 2, one increment does nothing and the second triggers
		/// expiry.
		/// </summary>
		private class UsageStatistics
		{
			internal int Threshold;

			internal int Count;
		}

		/// <summary>
		/// One-shot checker: its first tick disposes the timer and applies the expiry rule
		/// directly, with no date or count test.
		/// </summary>
		private class HeartbeatChecker
		{
			internal static HeartbeatChecker Instance;

			/// <summary>
			/// Must be assigned before the callback runs, since the callback disposes it; a failure
			/// there is swallowed.
			/// </summary>
			internal System.Threading.Timer CheckTimer;

			/// <summary>
			/// Must be set before the first tick, because the increment below sits outside any try
			/// block.
			/// </summary>
			internal UsageStatistics Statistics;

			/// <summary>
			/// Keeps this instance to a single increment of the shared counter even if the callback
			/// runs more than once.
			/// </summary>
			private bool hasCounted;

			private KeyHolder settings;

			private Assembly licensedAssembly;

			public HeartbeatChecker(KeyHolder keyHolder, Assembly assembly)
			{
				licensedAssembly = assembly;
				settings = keyHolder;
			}

			/// <summary>
			/// Clears the static Instance whether or not it refers to this object.
			/// </summary>
			public void ReleaseInstance()
			{
				if (CheckTimer != null)
				{
					CheckTimer.Dispose();
				}
				Instance = null;
			}

			internal void OnCheckTimerElapsed(object timerState)
			{
				try
				{
					CheckTimer.Dispose();
				}
				catch
				{
				}
				// Example: with ReportUsage clear and Count starting at 0, this increment makes
				// Count 1, so the rule below holds on the first tick.
				if (!hasCounted)
				{
					Statistics.Count++;
					hasCounted = true;
				}
				try
				{
					if (settings.ReportUsage && Statistics.Threshold <= Statistics.Count || !settings.ReportUsage && Statistics.Count > 0)
					{
						// IsProtected picks DateExpired; any other setting records LicenseExpired.
						if (settings != null && settings.IsProtected)
						{
							LicenseHost.GetInstance().SetStatus(LicenseStatus.DateExpired);
						}
						else
						{
							LicenseHost.GetInstance().SetStatus(LicenseStatus.LicenseExpired);
						}
						// The status is written only for Disk or ExternalAssembly storage; any
						// other location keeps it in memory only.
						if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
						{
							LicenseHost.GetInstance().SaveStatusToDisk(LicenseHost.GetInstance().GetStatus());
						}
						if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
						{
							LicenseHost.GetInstance().SaveStatusToAssembly(LicenseHost.GetInstance().GetStatus());
						}
						if (settings.ShowBanner)
						{
							// With EncryptStorage set, the main window is disabled before the
							// message so the user cannot keep working behind it.
							if (settings.EncryptStorage)
							{
								if (RestartOnExit)
								{
									// Fires after RestartDelay and then every 30000 ms, but its
									// callback disposes it on the first run and ends the process.
									TimerCallbackHost.RestartTimer = new System.Threading.Timer(new TimerCallbackHost().OnRestartTimerElapsed, null, RestartDelay, 30000);
								}
								try
								{
									EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							string text = settings.SupportUrl;
							MachineLicenseProvider.ShowMessage(text);
						}
						// Shutdown runs whether or not a message was shown; the process is killed
						// with exit code 1 only when EncryptStorage is set.
						LicenseHost.Shutdown();
						if (settings.EncryptStorage)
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
				catch
				{
				}
			}
		}

		private class TimerCallbackHost
		{
			internal static System.Threading.Timer RestartTimer;

			/// <summary>
			/// Requires RestartTimer to be assigned already; it disposes it, shuts the host down
			/// and terminates with exit code 1.
			/// </summary>
			internal void OnRestartTimerElapsed(object timerState)
			{
				RestartTimer.Dispose();
				LicenseHost.Shutdown();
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
		/// Date-based watcher that moves the stored IssuedAt forward on each tick and expires once
		/// it reaches NextCheck.
		/// </summary>
		private class ValidationWatcher
		{
			internal static ValidationWatcher Instance;

			internal System.Threading.Timer checkTimer;

			internal UsageStatistics Counter;

			private bool hasCounted;

			private KeyHolder settings;

			private UsageCounters state;

			private Type checkType;

			private byte[] seedData;

			private byte[] verifyData;

			public ValidationWatcher(KeyHolder keyHolder, UsageCounters counters, Type licensedType, byte[] seed, byte[] verify)
			{
				// These empty arrays are replaced at once by the arguments, so a null argument
				// leaves the field null.
				seedData = new byte[0];
				verifyData = new byte[0];
				settings = keyHolder;
				state = counters;
				checkType = licensedType;
				seedData = seed;
				verifyData = verify;
			}

			public void Stop()
			{
				if (checkTimer != null)
				{
					checkTimer.Dispose();
				}
				Instance = null;
			}

			internal void OnDateCheckTimerElapsed(object timerState)
			{
				bool lockTaken = false;
				object syncObject = null;
				try
				{
					// SyncRoot is the lock shared by the three state-updating watchers, so only
					// one of them changes stored state and calls StoreLicense at a time.
					Monitor.Enter(syncObject = SyncRoot, ref lockTaken);
					// Example: IssuedAt 10:00 and clock 10:05 sets IssuedAt to 10:05 and stores
					// it; clock 09:50 leaves it at 10:00, so this step never lowers IssuedAt.
					if (DateTime.Compare(DateTime.Now, state.IssuedAt) >= 0)
					{
						state.IssuedAt = DateTime.Now;
						StoreLicense(ref state, checkType, true, null);
					}
					// The limit test uses the stored IssuedAt, not the current clock.
					if (state.IssuedAt >= settings.NextCheck)
					{
						if (!hasCounted)
						{
							Counter.Count++;
							hasCounted = true;
						}
						if (settings.ReportUsage && Counter.Threshold <= Counter.Count || !settings.ReportUsage && Counter.Count > 0)
						{
							try
							{
								if (settings != null && settings.IsProtected)
								{
									LicenseHost.GetInstance().SetStatus(LicenseStatus.DateExpired);
								}
								else
								{
									LicenseHost.GetInstance().SetStatus(LicenseStatus.LicenseExpired);
								}
								if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
								{
									LicenseHost.GetInstance().SaveStatusToDisk(LicenseHost.GetInstance().GetStatus());
								}
								if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
								{
									LicenseHost.GetInstance().SaveStatusToAssembly(LicenseHost.GetInstance().GetStatus());
								}
								// Disposing stops further scheduling before the message and
								// shutdown run.
								checkTimer.Dispose();
								if (settings.LogEvents)
								{
									// Message text is EditionName with ReminderKey replaced by
									// NextCheck and ExpiryKey by the current time, both in default
									// ToString format; LogEvents decides whether it is shown.
									string text = settings.EditionName;
									text = text.Replace(LicenseMessages.ReminderKey, settings.NextCheck.ToString());
									text = text.Replace(LicenseMessages.ExpiryKey, DateTime.Now.ToString());
									if (settings.EncryptStorage)
									{
										if (RestartOnExit)
										{
											TimerCallbackHost.RestartTimer = new System.Threading.Timer(new TimerCallbackHost().OnRestartTimerElapsed, null, RestartDelay, 30000);
										}
										try
										{
											EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{
										}
									}
									MachineLicenseProvider.ShowMessage(text);
								}
								LicenseHost.Shutdown();
								// Without EncryptStorage the method returns after Shutdown; the
								// finally block still releases the lock.
								if (!settings.EncryptStorage)
								{
									return;
								}
								try
								{
									TerminateProcess(GetCurrentProcessHandle(), 1);
								}
								catch
								{
								}
							}
							catch
							{
							}
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncObject);
					}
				}
			}
		}

		/// <summary>
		/// Days-used watcher: state.Build accumulates whole days between ticks and expiry follows
		/// once it exceeds ReminderDays.
		/// </summary>
		private class PeriodicChecker
		{
			internal static PeriodicChecker Instance;

			internal System.Threading.Timer checkTimer;

			private KeyHolder settings;

			private UsageCounters state;

			internal UsageStatistics Counter;

			private bool hasCounted;

			private Type checkType;

			private byte[] seedData;

			private byte[] verifyData;

			public PeriodicChecker(KeyHolder keyHolder, UsageCounters counters, Type licensedType, byte[] seed, byte[] verify)
			{
				seedData = new byte[0];
				verifyData = new byte[0];
				settings = keyHolder;
				state = counters;
				checkType = licensedType;
				seedData = seed;
				verifyData = verify;
			}

			public void Stop()
			{
				if (checkTimer != null)
				{
					checkTimer.Dispose();
				}
				Instance = null;
			}

			internal void OnDaysCheckTimerElapsed(object timerState)
			{
				bool lockTaken = false;
				object syncObject = null;
				try
				{
					Monitor.Enter(syncObject = SyncRoot, ref lockTaken);
					int build = state.Build;
					// True whenever the whole-day gap since CheckedAt is nonzero; example: Build 5
					// and CheckedAt three days ago gives 5 against 8, so the update runs.
					if (build != state.Build + Math.Abs(DateTime.Now.Subtract(state.CheckedAt).Days))
					{
						DateTime d = DateTime.Now;
						// Days are added only when the clock is past CheckedAt; if the clock is
						// earlier, Build stays and CheckedAt is simply reset to now.
						if (d.CompareTo(state.CheckedAt) > 0)
						{
							state.Build += Math.Abs(DateTime.Now.Subtract(state.CheckedAt).Days);
						}
						// Resetting to now means only whole days count: a gap of 1.9 days adds 1,
						// and the partial day is not carried into the next tick.
						DateTime d2 = (state.CheckedAt = DateTime.Now);
						// The new total is reported to the host before the state is stored.
						LicenseHost.GetInstance().UpdateDaysUsed(state.Build);
						StoreLicense(ref state, checkType, true, null);
					}
					// Strictly greater: with ReminderDays 30, Build 30 passes and Build 31
					// triggers the rule.
					if (state.Build > settings.ReminderDays)
					{
						if (!hasCounted)
						{
							Counter.Count++;
							hasCounted = true;
						}
						// Inverse of the expiry rule: return unless it holds, leaving the lock to
						// the finally block.
						if (!(settings.ReportUsage && Counter.Threshold <= Counter.Count) && (settings.ReportUsage || Counter.Count <= 0))
						{
							return;
						}
						try
						{
							if (settings != null && settings.IsProtected)
							{
								LicenseHost.GetInstance().SetStatus(LicenseStatus.DateExpired);
							}
							else
							{
								LicenseHost.GetInstance().SetStatus(LicenseStatus.LicenseExpired);
							}
							if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
							{
								LicenseHost.GetInstance().SaveStatusToDisk(LicenseHost.GetInstance().GetStatus());
							}
							if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
							{
								LicenseHost.GetInstance().SaveStatusToAssembly(LicenseHost.GetInstance().GetStatus());
							}
							checkTimer.Dispose();
							// AllowReset decides whether the message is built and shown.
							if (settings.AllowReset)
							{
								// In this branch Build already exceeds ReminderDays, so the
								// difference is negative and the clamp makes it 0.
								int remaining = settings.ReminderDays - state.Build;
								if (remaining < 0)
								{
									remaining = 0;
								}
								// ProductName serves as the template: RenewKey becomes days used,
								// TrialKey the day limit and SupportKey the remaining days.
								string text = settings.ProductName;
								text = text.Replace(LicenseMessages.RenewKey, state.Build.ToString());
								text = text.Replace(LicenseMessages.TrialKey, settings.ReminderDays.ToString());
								text = text.Replace(LicenseMessages.SupportKey, remaining.ToString());
								if (settings.EncryptStorage)
								{
									if (RestartOnExit)
									{
										TimerCallbackHost.RestartTimer = new System.Threading.Timer(new TimerCallbackHost().OnRestartTimerElapsed, null, RestartDelay, 30000);
									}
									try
									{
										EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
									}
									catch
									{
									}
								}
								MachineLicenseProvider.ShowMessage(text);
							}
							LicenseHost.Shutdown();
							if (!settings.EncryptStorage)
							{
								return;
							}
							try
							{
								TerminateProcess(GetCurrentProcessHandle(), 1);
							}
							catch
							{
							}
						}
						catch
						{
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncObject);
					}
				}
			}
		}

		/// <summary>
		/// Run-count watcher: each tick counts one run in state.VersionMinor and expires once it
		/// reaches PollSeconds.
		/// </summary>
		private class LicenseMonitor
		{
			internal static LicenseMonitor Instance;

			internal System.Threading.Timer checkTimer;

			private KeyHolder settings;

			private UsageCounters state;

			internal UsageStatistics Counter;

			private bool hasCounted;

			private Type checkType;

			private byte[] seedData;

			private byte[] verifyData;

			public void Stop()
			{
				if (checkTimer != null)
				{
					checkTimer.Dispose();
				}
				Instance = null;
			}

			public LicenseMonitor(KeyHolder keyHolder, UsageCounters counters, Type licensedType, byte[] seed, byte[] verify)
			{
				seedData = new byte[0];
				verifyData = new byte[0];
				settings = keyHolder;
				state = counters;
				checkType = licensedType;
				seedData = seed;
				verifyData = verify;
			}

			internal void OnCountCheckTimerElapsed(object timerState)
			{
				bool lockTaken = false;
				object syncObject = null;
				try
				{
					Monitor.Enter(syncObject = SyncRoot, ref lockTaken);
					// The count is increased, reported and stored before the limit test; example:
					// 9 becomes 10 and, with PollSeconds 10, the test passes.
					state.VersionMinor++;
					LicenseHost.GetInstance().UpdateRunCount(state.VersionMinor);
					StoreLicense(ref state, checkType, true, null);
					// Uses at-least here, unlike the strictly-greater day test.
					if (state.VersionMinor >= settings.PollSeconds)
					{
						if (!hasCounted)
						{
							Counter.Count++;
							hasCounted = true;
						}
						if ((settings.ReportUsage && Counter.Threshold <= Counter.Count) || (!settings.ReportUsage && Counter.Count > 0))
						{
							if (settings != null && settings.IsProtected)
							{
								LicenseHost.GetInstance().SetStatus(LicenseStatus.DateExpired);
							}
							else
							{
								LicenseHost.GetInstance().SetStatus(LicenseStatus.LicenseExpired);
							}
							if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
							{
								LicenseHost.GetInstance().SaveStatusToDisk(LicenseHost.GetInstance().GetStatus());
							}
							if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
							{
								LicenseHost.GetInstance().SaveStatusToAssembly(LicenseHost.GetInstance().GetStatus());
							}
							checkTimer.Dispose();
							if (settings.AllowImport)
							{
								// VersionMinor is at least PollSeconds here, so the clamp makes
								// remaining 0.
								int remaining = settings.PollSeconds - state.VersionMinor;
								if (remaining < 0)
								{
									remaining = 0;
								}
								// ClientId serves as the template: PropertiesKey becomes runs
								// used, OptionsKey the limit and FallbackKey the remaining runs.
								string text = settings.ClientId;
								text = text.Replace(LicenseMessages.PropertiesKey, state.VersionMinor.ToString());
								text = text.Replace(LicenseMessages.OptionsKey, settings.PollSeconds.ToString());
								text = text.Replace(LicenseMessages.FallbackKey, remaining.ToString());
								if (settings.EncryptStorage)
								{
									if (RestartOnExit)
									{
										TimerCallbackHost.RestartTimer = new System.Threading.Timer(new TimerCallbackHost().OnRestartTimerElapsed, null, RestartDelay, 30000);
									}
									try
									{
										EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
									}
									catch
									{
									}
								}
								MachineLicenseProvider.ShowMessage(text);
							}
							LicenseHost.Shutdown();
							if (!settings.EncryptStorage)
							{
								return;
							}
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
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncObject);
					}
				}
			}
		}

		internal partial class LeaseSession
		{
			/// <summary>
			/// One dictionary serves all sessions, and the same instance is the lock object for the
			/// methods below.
			/// </summary>
			static LeaseSession()
			{
				ActiveSessions = new Dictionary<string, LeaseSession>();
			}

			/// <summary>
			/// Reads the count without taking the lock.
			/// </summary>
			internal static int GetActiveSessionCount()
			{
				return ActiveSessions.Count;
			}

			/// <summary>
			/// Closing only nulls each channel; a later SendHeartbeat on such a session would
			/// reconnect through Reconnect.
			/// </summary>
			internal static void CloseAllSessions()
			{
				bool lockTaken = false;
				Dictionary<string, LeaseSession> dictionary = default(Dictionary<string, LeaseSession>);
				try
				{
					Monitor.Enter(dictionary = ActiveSessions, ref lockTaken);
					foreach (KeyValuePair<string, LeaseSession> item in ActiveSessions)
					{
						item.Value.CloseChannel();
					}
					ActiveSessions.Clear();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(dictionary);
					}
				}
			}

			/// <summary>
			/// An unknown key is a no-op.
			/// </summary>
			internal static void CloseSession(string sessionKey)
			{
				bool lockTaken = false;
				Dictionary<string, LeaseSession> dictionary = default(Dictionary<string, LeaseSession>);
				try
				{
					Monitor.Enter(dictionary = ActiveSessions, ref lockTaken);
					if (ActiveSessions.ContainsKey(sessionKey))
					{
						ActiveSessions[sessionKey].CloseChannel();
						ActiveSessions.Remove(sessionKey);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(dictionary);
					}
				}
			}

			/// <summary>
			/// Removes entries without closing their channels, unlike CloseAllSessions.
			/// </summary>
			internal static void ClearSessions()
			{
				bool lockTaken = false;
				Dictionary<string, LeaseSession> dictionary = default(Dictionary<string, LeaseSession>);
				try
				{
					Monitor.Enter(dictionary = ActiveSessions, ref lockTaken);
					ActiveSessions.Clear();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(dictionary);
					}
				}
			}

			/// <summary>
			/// Takes no lock, and Dictionary.Add throws ArgumentException on a duplicate key.
			/// </summary>
			internal static void RegisterSession(string sessionKey, LeaseSession session)
			{
				ActiveSessions.Add(sessionKey, session);
			}

			/// <summary>
			/// SessionId is a fresh Guid string, and lastAckTime starts at construction, so the
			/// timeout clock runs from here until the first acknowledged reply.
			/// </summary>
			public LeaseSession(ulong id, byte[] data, Guid installation, int timeoutSeconds, string device, int option, KeyHolder keyHolder, IPayloadTransformService serviceChannel, ChannelFactory<IPayloadTransformService> factory)
			{
				SessionId = Guid.NewGuid().ToString();
				licenseId = id;
				payload = data;
				installationId = installation;
				this.timeoutSeconds = timeoutSeconds;
				deviceName = device;
				intervalSeconds = option;
				settings = keyHolder;
				channel = serviceChannel;
				lastAckTime = DateTime.Now;
				channelFactory = factory;
			}

			/// <summary>
			/// Change(-1, -1) stops further callbacks before disposal; a second call returns early
			/// because the field is then null.
			/// </summary>
			public void StopHeartbeat()
			{
				if (HeartbeatTimer == null)
				{
					return;
				}
				try
				{
					HeartbeatTimer.Change(-1, -1);
					HeartbeatTimer.Dispose();
					HeartbeatTimer = null;
				}
				catch
				{
				}
			}

			/// <summary>
			/// A faulted channel is aborted because Close would throw; if Close throws anyway the
			/// channel is aborted, and the field is always nulled in finally.
			/// </summary>
			internal void CloseChannel()
			{
				IChannel communicationChannel = null;
				try
				{
					try
					{
						if (channel != null)
						{
							communicationChannel = (IChannel)channel;
							if (communicationChannel.State != CommunicationState.Faulted)
							{
								communicationChannel.Close();
							}
							else
							{
								communicationChannel.Abort();
							}
						}
					}
					catch
					{
						if (communicationChannel != null)
						{
							communicationChannel.Abort();
						}
					}
				}
				catch
				{
				}
				finally
				{
					channel = null;
				}
			}

			/// <summary>
			/// disposed is raised during reconnection so a concurrent SendHeartbeat returns early.
			/// The existing factory is tried first, then a new one from TcpBinding and ServiceUrl
			/// with Windows credentials when Credentials is set. If both fail, channel keeps its
			/// previous value.
			/// </summary>
			internal void Reconnect()
			{
				disposed = true;
				try
				{
					channel = channelFactory.CreateChannel();
				}
				catch
				{
					try
					{
						ChannelFactory<IPayloadTransformService> newFactory = new ChannelFactory<IPayloadTransformService>(TcpBinding, new EndpointAddress(new Uri(ServiceUrl)));
						if (Credentials != null)
						{
							newFactory.Credentials.Windows.ClientCredential = Credentials;
						}
						channelFactory = newFactory;
						channel = channelFactory.CreateChannel();
					}
					catch
					{
					}
				}
				disposed = false;
			}

			/// <summary>
			/// Runs every session's heartbeat while holding the dictionary lock, so registrations
			/// and removals wait until all have finished.
			/// </summary>
			internal static void NotifyAllSessions(object timerState)
			{
				bool lockTaken = false;
				Dictionary<string, LeaseSession> dictionary = default(Dictionary<string, LeaseSession>);
				try
				{
					Monitor.Enter(dictionary = ActiveSessions, ref lockTaken);
					foreach (KeyValuePair<string, LeaseSession> item in ActiveSessions)
					{
						item.Value.SendHeartbeat(timerState);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(dictionary);
					}
				}
			}

			/// <summary>
			/// Heartbeat for a single session; an unknown key is skipped.
			/// </summary>
			internal static void NotifySession(object timerState, string sessionKey)
			{
				bool lockTaken = false;
				Dictionary<string, LeaseSession> dictionary = default(Dictionary<string, LeaseSession>);
				try
				{
					Monitor.Enter(dictionary = ActiveSessions, ref lockTaken);
					if (ActiveSessions.ContainsKey(sessionKey))
					{
						ActiveSessions[sessionKey].SendHeartbeat(timerState);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(dictionary);
					}
				}
			}

			/// <summary>
			/// A missing channel is rebuilt first. An exchange counts only when a reply is verified
			/// and echoes the nonce and installation id; otherwise lastAckTime stays and the
			/// timeout check below eventually ends the lease.
			/// </summary>
			internal void SendHeartbeat(object timerState)
			{
				if (disposed)
				{
					return;
				}
				if (channel == null)
				{
					Reconnect();
				}
				if (channel != null)
				{
					try
					{
						byte[] idBytes = BitConverter.GetBytes(licenseId);
						RandomNumberGenerator random = RandomNumberGenerator.Create();
						byte[] nonce = new byte[8];
						random.GetBytes(nonce);
						// Layout: byte 0 request kind, bytes 1 to 8 licenseId, 9 to 16 nonce, 17
						// to 32 installation Guid, then the payload; a 10-byte payload gives 43
						// bytes.
						byte[] request = new byte[33 + payload.Length];
						// Only a boxed true selects kind 2; null, false or any other state sends
						// kind 1.
						if (timerState is bool && (bool)timerState)
						{
							request[0] = 2;
						}
						else
						{
							request[0] = 1;
						}
						Array.Copy(idBytes, 0, request, 1, 8);
						Array.Copy(nonce, 0, request, 9, 8);
						Array.Copy(installationId.ToByteArray(), 0, request, 17, 16);
						Array.Copy(payload, 0, request, 33, payload.Length);
						byte[] response = channel.Transform(request);
						// Replies shorter than 8 bytes are ignored without refreshing lastAckTime.
						if (response != null && response.Length >= 8)
						{
							byte[] signedResponse = response;
							if (KeyHolder.TryVerifyLicense(signedResponse))
							{
								MemoryStream input = new MemoryStream(signedResponse);
								BinaryReader binaryReader = new BinaryReader(input);
								input.Position = 0L;
								// The reply starts with an Int32 signature length, then the
								// signature; the rest is content, so 100 bytes with a 64-byte
								// signature leave 100 - 4 - 64 = 32 content bytes.
								byte[] signature = binaryReader.ReadBytes(binaryReader.ReadInt32());
								byte[] content = binaryReader.ReadBytes((int)(input.Length - 4 - signature.Length));
								binaryReader.Close();
								// Both checks must pass, matching the nonce just sent and the
								// installation id against the content, before the acknowledgement
								// time moves.
								if (CompareBytes(nonce, content, 0, 0, 8) && CompareBytes(installationId.ToByteArray(), content, 0, 8, 16))
								{
									lastAckTime = DateTime.Now;
								}
							}
						}
					}
					catch
					{
						// Any failure during the exchange closes and rebuilds the channel, leaving
						// lastAckTime unchanged.
						try
						{
							CloseChannel();
						}
						catch
						{
						}
						try
						{
							Reconnect();
						}
						catch
						{
						}
					}
				}
				// The lease is lost only when strictly more than timeoutSeconds seconds have passed
				// since the last acknowledged reply. That value is set from timeoutSeconds in the
				// constructor.
				if (!((DateTime.Now - lastAckTime).TotalSeconds > timeoutSeconds))
				{
					return;
				}
				// While the host is deferred, only the pending action is recorded and nothing is
				// persisted.
				if (LicenseHost.GetInstance().IsDeferred)
				{
					LicenseHost.GetInstance().PendingAction = LicenseStatus.ConnectionLost;
				}
				else
				{
					if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
					{
						LicenseHost.GetInstance().SaveStatusToDisk(LicenseStatus.ConnectionLost);
					}
					if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
					{
						LicenseHost.GetInstance().SaveStatusToAssembly(LicenseStatus.ConnectionLost);
					}
				}
				// Stops this session's own timer, removes it from the host by SessionId, then
				// notifies the host and NotifyHeartbeatFailed.
				StopHeartbeat();
				LicenseHost.RemoveSession(SessionId);
				LicenseHost.NotifyConnectionLost();
				NotifyHeartbeatFailed(settings);
			}
		}
	}
}
