/*
 * Keeps a static registry of license-server sessions that send heartbeat requests over a WCF
 * channel, plus timer-driven watchers that end the host once a license runs out. Each
 * LicenseSession builds a ping from its license id, a fresh random nonce, the installation GUID
 * and its key. It accepts a reply only if the reply verifies and echoes that nonce and GUID, and
 * it treats a gap longer than its check interval as a lost connection. The registry methods lock
 * the sessions dictionary itself. ExpiryDateWatcher, TrialDayWatcher and ExpirationChecker each
 * add one attempt to their Counters; once the counter rule is met, they set the license action,
 * apply it where the license lives, may show a message, and shut the host down.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace App.Licensing {
	internal partial class EncryptedLicenseProvider : LicenseProvider {
		internal partial class LicenseSession {
			/// <summary>
			/// Stops the heartbeat timer of the session registered under id; an unknown id does
			/// nothing.
			/// </summary>
			static internal void StopHeartbeatById(string id) {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					// Every registry method except SessionCount and AddSession takes this lock on
					// the dictionary itself, and the finally releases it only if Monitor.Enter
					// actually acquired it.
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					if (sessions.ContainsKey(id))
						sessions[id].StopHeartbeat();
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// Reads Count without taking the sessions lock.
			/// </summary>
			static internal int SessionCount() {
				return sessions.Count;
			}

			/// <summary>
			/// Closes each session's channel before emptying the registry, so no channel is left
			/// open after its session is dropped.
			/// </summary>
			static internal void CloseAll() {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					foreach(KeyValuePair<string,LicenseSession> entry in sessions)
						entry.Value.CloseChannel();
					sessions.Clear();
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// Closes the channel first so that removing the entry does not leave a live connection
			/// behind.
			/// </summary>
			static internal void RemoveSession(string id) {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					if (sessions.ContainsKey(id)) {
						sessions[id].CloseChannel();
						sessions.Remove(id);
					}
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// Unlike CloseAll and RemoveSession, this empties the registry without closing any
			/// channel.
			/// </summary>
			static internal void ClearSessions() {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					sessions.Clear();
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// Dictionary.Add throws ArgumentException if id is already registered, and this call
			/// takes no lock.
			/// </summary>
			static internal void AddSession(string id,LicenseSession session) {
				sessions.Add(id,session);
			}

			static LicenseSession() {
				sessions = new Dictionary<string,LicenseSession>();
			}

			/// <summary>
			/// ClientId is a new GUID string per session, and lastContact starts at construction
			/// time, so the first loss check measures from here.
			/// </summary>
			public LicenseSession(ulong id,byte[] key,Guid installation,int interval,string client,int grace,LicenseLoader loader,ILicenseService service,ChannelFactory<ILicenseService> factory) {
				ClientId = Guid.NewGuid().ToString();
				licenseId = id;
				licenseKey = key;
				installationId = installation;
				checkIntervalSeconds = interval;
				clientName = client;
				graceDays = grace;
				licenseData = loader;
				channel = service;
				lastContact = DateTime.Now;
				channelFactory = factory;
			}

			/// <summary>
			/// Setting CheckTimer to null makes a repeated call a no-op, and any exception from the
			/// timer is swallowed.
			/// </summary>
			public void StopHeartbeat() {
				if (this.CheckTimer != null) {
					try {
						// Change(-1,-1) stops further callbacks before the timer is disposed.
						this.CheckTimer.Change(-1,-1);
						this.CheckTimer.Dispose();
						CheckTimer = null;
					} catch{}
				};
			}

			/// <summary>
			/// Whatever happens, channel ends up null, so the next SendHeartbeat reconnects.
			/// </summary>
			internal void CloseChannel() {
				IChannel communication = null;
				try {
					try {
						try {
							if (channel != null) {
								communication = (IChannel)channel;
								// A faulted channel is aborted rather than closed, because Close
								// on a faulted WCF channel throws.
								if (communication.State != CommunicationState.Faulted)
									communication.Close();
								else
									communication.Abort();
							};
						} catch {
							// If Close itself throws, the channel is aborted so its resources are
							// still released.
							if (communication != null)
								communication.Abort();
						} finally {
							channel = null;
						}
					} catch{}
				} finally {
					channel = null;
				}
			}

			/// <summary>
			/// isConnecting is set for the duration so that SendHeartbeat calls arriving meanwhile
			/// return at once. If the cached factory fails, a new factory is built from Binding,
			/// ServiceAddress and the optional Windows Credential and then kept for later calls; a
			/// second failure is swallowed and leaves channel as it was.
			/// </summary>
			internal void Connect() {
				isConnecting = true;
				try {
					channel = channelFactory.CreateChannel();
				} catch {
					try {
						ChannelFactory<ILicenseService> factory = new ChannelFactory<ILicenseService>(Binding,new EndpointAddress(new Uri(ServiceAddress)));
						if (Credential != null)
							factory.Credentials.Windows.ClientCredential = Credential;
						channelFactory = factory;
						channel = channelFactory.CreateChannel();
					} catch{}
				};
				isConnecting = false;
			}

			/// <summary>
			/// Sends a heartbeat for each registered session while holding the registry lock.
			/// </summary>
			static internal void NotifyAll(object state) {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					foreach(KeyValuePair<string,LicenseSession> entry in sessions)
						entry.Value.SendHeartbeat(state);
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// Heartbeat for one session; an unknown id does nothing.
			/// </summary>
			static internal void NotifyById(object state,string id) {
				bool lockTaken = false;
				Dictionary<string,LicenseSession> syncRoot = default(Dictionary<string,LicenseSession>);
				try {
					Monitor.Enter(syncRoot = sessions,ref lockTaken);
					if (sessions.ContainsKey(id))
						sessions[id].SendHeartbeat(state);
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}

			/// <summary>
			/// When state is the boolean true, the request's first byte is 2; otherwise it is 1. A
			/// reply counts only if it verifies and echoes this call's nonce and installation id;
			/// only then does lastContact move forward.
			/// </summary>
			internal void SendHeartbeat(object state) {
				// Skips this tick while Connect is running.
				if (isConnecting)
					return;
				if (channel == null)
					Connect();
				if (channel != null) {
					try {
						byte[] idBytes = BitConverter.GetBytes(licenseId);
						byte[] nonce = new byte[8];
						using (RandomNumberGenerator random = RandomNumberGenerator.Create())
							random.GetBytes(nonce);
						// Layout: byte 0 kind, 1-8 license id, 9-16 nonce, 17-32 installation
						// GUID, 33 onward key. With a 16-byte key the request is 49 bytes.
						byte[] request = new byte[33+licenseKey.Length];
						if (state is bool && (bool)state)
							request[0] = 2;
						else
							request[0] = 1;
						Array.Copy(idBytes,0,request,1,8);
						Array.Copy(nonce,0,request,9,8);
						Array.Copy(installationId.ToByteArray(),0,request,17,16);
						Array.Copy(licenseKey,0,request,33,licenseKey.Length);
						// Replies shorter than 8 bytes or null are ignored, leaving lastContact
						// unchanged.
						byte[] response = channel.Ping(request);
						if (response != null && response.Length >= 8) {
							byte[] reply = response;
							if (global::Licensing.MachineLicenseProvider.KeyHolder.TryVerifyLicense(reply)) {
								MemoryStream stream = new MemoryStream(reply);
								BinaryReader reader = new BinaryReader(stream);
								stream.Position = 0;
								// The reply starts with an Int32 length, followed by a signature
								// of that length; the payload is everything after it. Example: 100
								// bytes with length 64 gives 4+64 and a 32-byte payload.
								byte[] signature = reader.ReadBytes(reader.ReadInt32());
								byte[] payload = reader.ReadBytes((int)(stream.Length-4-signature.Length));
								reader.Close();
								// BytesEqual is passed offsets 0/0 for the 8-byte nonce and 0/8
								// for the 16-byte installation id.
								if (EncryptedLicenseProvider.BytesEqual(nonce,payload,0,0,8) && EncryptedLicenseProvider.BytesEqual(installationId.ToByteArray(),payload,0,8,16))
									lastContact = DateTime.Now;
							}
						}
					} catch {
						// Any failure in building, sending or parsing drops the channel and tries
						// one reconnect, with both steps' exceptions swallowed.
						try {
							CloseChannel();
						} catch{}
						try {
							Connect();
						} catch{}
					}
				}
				// Example: with an interval of 300 and the last good reply at 10:00:00, a tick at
				// 10:05:01 gives 301 seconds and the session is treated as lost.
				if ((DateTime.Now-lastContact).TotalSeconds > checkIntervalSeconds) {
					// While the license state is deferred, the loss is only recorded as the
					// pending action; otherwise it is applied to the disk or assembly copy,
					// depending on location.
					if (HostContext.Manager.GetLicenseState().IsDeferred)
						HostContext.Manager.GetLicenseState().PendingAction = LicenseActions.LicenseAction.ConnectionLost;
					else {
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.HDD)
							HostContext.Manager.GetLicenseState().ApplyToDisk(LicenseActions.LicenseAction.ConnectionLost);
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
							HostContext.Manager.GetLicenseState().ApplyToAssembly(LicenseActions.LicenseAction.ConnectionLost);
					};
					// The heartbeat is stopped first, then the session is removed by ClientId
					// through the manager, observers are notified, and OnExpired runs with the
					// loader.
					StopHeartbeat();
					HostContext.Manager.RemoveSession(ClientId);
					HostContext.Manager.NotifyStateChanged();
					OnExpired(licenseData);
				}
			}
		}

		/// <summary>
		/// Once its timer is running and Counters is assigned, this enforces config.ExpiryDate
		/// against the issued time kept in the stored license data.
		/// </summary>
		class ExpiryDateWatcher {
			static internal ExpiryDateWatcher Instance;
			internal Timer CheckTimer;
			internal UsageCounters Counters;
			bool counted;
			LicenseLoader config;
			LicenseData data;
			Type recordType;
			byte[] keyData;
			byte[] seedData;

			public ExpiryDateWatcher(LicenseLoader loader,LicenseData license,Type type,byte[] key,byte[] seed) {
				keyData = new byte[0];
				seedData = new byte[0];
				config = loader;
				data = license;
				recordType = type;
				keyData = key;
				seedData = seed;
			}

			/// <summary>
			/// Disposes the timer if present and clears the static Instance.
			/// </summary>
			public void Release() {
				if (this.CheckTimer != null)
					this.CheckTimer.Dispose();
				Instance = null;
			}

			/// <summary>
			/// Runs under SyncRoot. It moves data.issued forward to now and stores it. If the clock
			/// is set back, issued keeps its later value, so the expiry comparison uses the latest
			/// time seen.
			/// </summary>
			internal void OnTimerElapsed(object state) {
				bool lockTaken = false;
				object syncRoot = default(object);
				try {
					Monitor.Enter(syncRoot = SyncRoot,ref lockTaken);
					if (DateTime.Compare(DateTime.Now,data.issued) >= 0) {
						data.issued = DateTime.Now;
						EncryptedLicenseProvider.StoreLicense(ref data,recordType,true,null);
					}
					// The expiry test uses the stored issued time, not DateTime.Now directly.
					if (data.issued >= config.ExpiryDate) {
						// counted makes this watcher add at most one to Attempts, however many
						// ticks pass expiry.
						if (!counted) {
							Counters.Attempts++;
							counted = true;
						}
						// With Flag40, action waits until Attempts reaches Threshold; for example,
						// with Threshold 2 the first attempt alone does nothing. Without Flag40,
						// any attempt triggers it.
						if ((config.Flag40 && Counters.Threshold <= Counters.Attempts) || (!config.Flag40 && Counters.Attempts > 0)) {
							string message;
							try {
								// Flag14 picks Disabled over Expired, and the chosen action is
								// written back wherever the license is located.
								if (config != null && config.Flag14)
									HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Disabled);
								else
									HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Expired);
								if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.HDD)
									HostContext.Manager.GetLicenseState().ApplyToDisk(HostContext.Manager.GetLicenseState().GetAction());
								if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
									HostContext.Manager.GetLicenseState().ApplyToAssembly(HostContext.Manager.GetLicenseState().GetAction());
								// The timer is disposed before the message is shown, so no further
								// ticks run.
								this.CheckTimer.Dispose();
								// Flag46 enables a notice built from Text57, with the two tokens
								// replaced by the expiry date and the current time.
								if (config.Flag46) {
									message = config.Text57;
									message = message.Replace(EncryptedLicenseProvider.MessageTokens.SettingKey19,config.ExpiryDate.ToString());
									message = message.Replace(EncryptedLicenseProvider.MessageTokens.SettingKey20,DateTime.Now.ToString());
									// With ShowExpiryNotice, the main window is disabled and, if
									// RestartEnabled, a RestartTimer is armed to force shutdown
									// after RestartDelay, so the process ends even if the message
									// is left open.
									if (config.ShowExpiryNotice) {
										if (RestartEnabled)
											RestartTimer.RestartTimer2 = new Timer(new TimerCallback(new RestartTimer().OnRestartTick),null,RestartDelay,30000);
										try {
											SetWindowEnabled(Process.GetCurrentProcess().MainWindowHandle,false);
										} catch {}
									};
									EncryptedLicenseProvider.ShowMessage(message);
								};
								// The host shuts down after the message; with ShowExpiryNotice the
								// process is then terminated with exit code 1. Every failure in
								// this block is swallowed.
								HostContext.Manager.Shutdown();
								if (config.ShowExpiryNotice) {
									try {
										EncryptedLicenseProvider.TerminateProcess(EncryptedLicenseProvider.GetCurrentProcessHandle(),1);
									} catch{}
									return;
								}
							} catch{}
						}
					}
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}
		}

		partial class ValidityWatcher {
			/// <summary>
			/// Holds the same configuration, data, counters and timer fields as the other watchers;
			/// only its constructor and Release appear here.
			/// </summary>
			static internal ValidityWatcher Instance;
			internal Timer CheckTimer;
			LicenseLoader config;
			LicenseData data;
			internal UsageCounters Counters;
			bool counted;
			Type recordType;
			byte[] keyData;
			byte[] seedData;

			/// <summary>
			/// Disposes the timer if present and clears the static Instance.
			/// </summary>
			public void Release() {
				if (this.CheckTimer != null)
					this.CheckTimer.Dispose();
				Instance = null;
			}

			public ValidityWatcher(LicenseLoader loader,LicenseData license,Type type,byte[] key,byte[] seed) {
				keyData = new byte[0];
				seedData = new byte[0];
				config = loader;
				data = license;
				recordType = type;
				keyData = key;
				seedData = seed;
			}
		}

		/// <summary>
		/// Tracks used trial days in data.version and the last check time in data.expires, and
		/// compares the count with config.Number28.
		/// </summary>
		class TrialDayWatcher {
			static internal TrialDayWatcher Instance;
			internal Timer CheckTimer;
			LicenseLoader config;
			LicenseData data;
			internal UsageCounters Counters;
			bool counted;
			Type recordType;
			byte[] keyData;
			byte[] seedData;

			public void Release() {
				if (this.CheckTimer != null)
					this.CheckTimer.Dispose();
				Instance = null;
			}

			public TrialDayWatcher(LicenseLoader loader,LicenseData license,Type type,byte[] key,byte[] seed) {
				keyData = new byte[0];
				seedData = new byte[0];
				config = loader;
				data = license;
				recordType = type;
				keyData = key;
				seedData = seed;
			}

			/// <summary>
			/// Runs under SyncRoot, storing the data only when at least one whole day separates now
			/// from data.expires.
			/// </summary>
			internal void OnTimerElapsed(object state) {
				int usedDays;
				DateTime now;
				int remaining;
				string message;
				bool lockTaken = false;
				object syncRoot = default(object);
				try {
					Monitor.Enter(syncRoot = SyncRoot,ref lockTaken);
					usedDays = data.version;
					// The test holds only when the whole-day difference is non-zero, in either
					// direction.
					if (usedDays != data.version + Math.Abs(DateTime.Now.Subtract(data.expires).Days)) {
						DateTime current = DateTime.Now;
						// Only forward time adds days. Example: version 5 and expires three days
						// ago gives version 8. If the clock went back, the count is kept and only
						// expires is reset.
						if (current.CompareTo(data.expires) > 0)
							data.version += Math.Abs(DateTime.Now.Subtract(data.expires).Days);
						now = DateTime.Now;
						// expires becomes now, so the next count starts from this check.
						data.expires = now;
						HostContext.Manager.GetLicenseState().SetUsedDays(data.version);
						EncryptedLicenseProvider.StoreLicense(ref data,recordType,true,null);
					}
					// Example: with Number28 30, the watcher acts once version reaches 31, subject
					// to the same once-per-watcher counting and Flag40 threshold rule as
					// ExpiryDateWatcher.
					if (data.version > config.Number28) {
						if (!counted) {
							Counters.Attempts++;
							counted = true;
						}
						if ((config.Flag40 && Counters.Threshold <= Counters.Attempts) || (!config.Flag40 && Counters.Attempts > 0)) {
							try {
								if (config != null && config.Flag14)
									HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Disabled);
								else
									HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Expired);
								if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.HDD)
									HostContext.Manager.GetLicenseState().ApplyToDisk(HostContext.Manager.GetLicenseState().GetAction());
								if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
									HostContext.Manager.GetLicenseState().ApplyToAssembly(HostContext.Manager.GetLicenseState().GetAction());
								this.CheckTimer.Dispose();
								if (config.Flag45) {
									// remaining is clamped so the message never shows a negative
									// number of days.
									remaining = config.Number28-data.version;
									if (remaining < 0)
										remaining = 0;
									// Flag45 enables this Text56 notice, whose tokens become used
									// days, the Number28 limit and remaining days.
									message = config.Text56;
									message = message.Replace(EncryptedLicenseProvider.MessageTokens.SettingKey15,data.version.ToString());
									message = message.Replace(EncryptedLicenseProvider.MessageTokens.SettingKey18,config.Number28.ToString());
									message = message.Replace(EncryptedLicenseProvider.MessageTokens.SettingKey16,remaining.ToString());
									if (config.ShowExpiryNotice) {
										if (RestartEnabled)
											RestartTimer.RestartTimer2 = new Timer(new TimerCallback(new RestartTimer().OnRestartTick),null,RestartDelay,30000);
										try {
											SetWindowEnabled(Process.GetCurrentProcess().MainWindowHandle,false);
										} catch {}
									};
									EncryptedLicenseProvider.ShowMessage(message);
								};
								HostContext.Manager.Shutdown();
								if (config.ShowExpiryNotice) {
									try {
										EncryptedLicenseProvider.TerminateProcess(EncryptedLicenseProvider.GetCurrentProcessHandle(),1);
									} catch{}
									return;
								}
							} catch{}
						}
					}
				} finally {
					if (lockTaken)
						Monitor.Exit(syncRoot);
				};
			}
		}

		/// <summary>
		/// RestartTimer2 keeps a static reference to the forced-shutdown timer so it stays alive
		/// until it fires.
		/// </summary>
		class RestartTimer {
			static internal Timer RestartTimer2;

			/// <summary>
			/// Fires after RestartDelay, disposes its timer so it runs once, shuts down the host,
			/// then terminates the process with exit code 1.
			/// </summary>
			internal void OnRestartTick(object state) {
				RestartTimer2.Dispose();
				HostContext.Manager.Shutdown();
				try {
					EncryptedLicenseProvider.TerminateProcess(EncryptedLicenseProvider.GetCurrentProcessHandle(),1);
				} catch{}
			}
		}

		/// <summary>
		/// Attempts is raised once per watcher, and Threshold applies only when Flag40 is set.
		/// </summary>
		class UsageCounters {
			internal int Threshold;
			internal int Attempts;
		}

		/// <summary>
		/// Performs one expiry action for the given assembly when its timer fires; it has no date
		/// test of its own.
		/// </summary>
		class ExpirationChecker {
			internal static ExpirationChecker Instance;
			internal Timer CheckTimer;
			bool counted;
			LicenseLoader config;
			Assembly assembly;
			internal UsageCounters Counters;

			public ExpirationChecker(LicenseLoader loader,Assembly target) {
				assembly = target;
				config = loader;
			}

			public void ReleaseInstance() {
				if (this.CheckTimer != null)
					this.CheckTimer.Dispose();
				Instance = null;
			}

			internal void OnTimerElapsed(object state) {
				try {
					// Disposing first makes this a single-shot check.
					CheckTimer.Dispose();
				} catch{}
				if (!counted) {
					Counters.Attempts++;
					counted = true;
				}
				try {
					// Uses the same Flag40 threshold rule and Flag14 choice between Disabled and
					// Expired as the other watchers; all exceptions are swallowed.
					if ((this.config.Flag40 && this.Counters.Threshold <= this.Counters.Attempts) || (!this.config.Flag40 && this.Counters.Attempts > 0)) {
						if (config != null && this.config.Flag14)
							HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Disabled);
						else
							HostContext.Manager.GetLicenseState().SetAction(LicenseActions.LicenseAction.Expired);
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.HDD)
							HostContext.Manager.GetLicenseState().ApplyToDisk(HostContext.Manager.GetLicenseState().GetAction());
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
							HostContext.Manager.GetLicenseState().ApplyToAssembly(HostContext.Manager.GetLicenseState().GetAction());
						// Flag55 shows the fixed Text66 message, with no tokens replaced, after
						// the optional window disable and restart timer.
						if (config.Flag55) {
							if (config.ShowExpiryNotice) {
								if (RestartEnabled)
									RestartTimer.RestartTimer2 = new Timer(new TimerCallback(new RestartTimer().OnRestartTick),null,RestartDelay,30000);
								try {
									SetWindowEnabled(Process.GetCurrentProcess().MainWindowHandle,false);
								} catch {}
							};
							string message = config.Text66;
							EncryptedLicenseProvider.ShowMessage(message);
						};
						HostContext.Manager.Shutdown();
						if (config.ShowExpiryNotice) {
							try {
								EncryptedLicenseProvider.TerminateProcess(EncryptedLicenseProvider.GetCurrentProcessHandle(),1);
							} catch{}
						}
					}
				} catch{}
			}
		}
	}
}
