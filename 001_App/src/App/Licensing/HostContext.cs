/*
 * Host state that the sessions and watchers act on. It defines the licence outcomes, where the
 * licence is kept, the heartbeat service contract and the License object a provider returns. A
 * single HostContext holds the LicenseState, which records the action and counters, and its
 * Shutdown exits the WinForms application.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceModel;

namespace App.Licensing
{
	internal class LicenseActions
	{
		internal enum LicenseAction
		{
			None,
			Expired,
			Disabled,
			ConnectionLost,
			/// <summary>
			/// The aliases share values with the names above, so LicenseExpired equals Expired and
			/// a switch cannot list both.
			/// </summary>
			LicenseExpired = Expired,
			DateExpired = Disabled,
			SessionExpired = ConnectionLost
		}
	}

	internal class LicenseLocation
	{
		internal enum LocationKind
		{
			None,
			HDD,
			ExternalAssembly,
			Disk = HDD
		}
	}

	/// <summary>
	/// Ping receives the request SendHeartbeat builds and returns the signed reply it verifies.
	/// </summary>
	[ServiceContract]
	public interface ILicenseService
	{
		[OperationContract]
		byte[] Ping(byte[] request);
	}

	internal delegate void ActivateCompletedHandler(object sender, AsyncCompletedEventArgs e);

	/// <summary>The licence a provider grants: the parsed licence file and the usage record kept for it.</summary>
	internal class LicenseTable : License
	{
		private readonly string key;
		internal readonly EncryptedLicenseProvider.LicenseLoader Loader;
		internal readonly EncryptedLicenseProvider.LicenseData Data;

		internal LicenseTable(string key, EncryptedLicenseProvider.LicenseLoader loader, EncryptedLicenseProvider.LicenseData data)
		{
			this.key = key;
			Loader = loader;
			Data = data;
		}

		public override string LicenseKey => key;

		public override void Dispose()
		{
		}
	}

	/// <summary>The running program as the licence provider sees it: the licence state, its sessions and its shutdown.</summary>
	internal class HostContext
	{
		/// <summary>
		/// The single shared instance that every watcher and session reaches through
		/// HostContext.Manager.
		/// </summary>
		internal static HostContext Manager = new HostContext();
		private readonly LicenseState state = new LicenseState();
		internal bool IsShutDown;
		internal event EventHandler StateChanged;

		internal LicenseState GetLicenseState() => state;

		internal void Shutdown()
		{
			IsShutDown = true;
			// Application.Exit asks the message loops to close and returns; it does not end the
			// process, so callers may follow it with TerminateProcess.
			System.Windows.Forms.Application.Exit();
		}

		internal void RemoveSession(string id) => EncryptedLicenseProvider.LicenseSession.RemoveSession(id);

		internal void NotifyStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);

		internal class LicenseState
		{
			private LicenseActions.LicenseAction action;
			internal LicenseLocation.LocationKind Location;
			internal string StatePath;
			internal bool IsDeferred;
			internal LicenseActions.LicenseAction PendingAction;
			internal int UsedDays;
			internal int RunCount;

			internal LicenseActions.LicenseAction GetAction() => action;
			internal void SetAction(LicenseActions.LicenseAction value) => action = value;
			internal LicenseLocation.LocationKind GetLocation() => Location;
			internal void SetUsedDays(int days) => UsedDays = days;
			internal void UpdateRunCount(int count) => RunCount = count;

			internal void ApplyToDisk(LicenseActions.LicenseAction value)
			{
				action = value;
				try
				{
					// The line holds the action name, UsedDays and RunCount separated by bars, so
					// 31 used days and 4 runs end in |31|4. A failed write is ignored, but the
					// action in memory is already set.
					File.WriteAllText(StatePath, value + "|" + UsedDays + "|" + RunCount);
				}
				catch
				{
				}
			}

			/// <summary>
			/// Unlike ApplyToDisk, this only records the action in memory.
			/// </summary>
			internal void ApplyToAssembly(LicenseActions.LicenseAction value) => action = value;
		}
	}
}
