/*
 * Drives an online licence session and the licence checker against loopback endpoints: a WCF
 * server that answers each Ping with an empty array, and ports with nothing listening. A session
 * or checker that fails within its interval keeps the program running; a failure after the
 * interval has passed ends in ConnectionLost, removes the session and shuts down through
 * HostContext.Manager. The constructor gives each test a fresh HostContext with a temp state file,
 * and sessions live in a static table reached through AddSession, SessionCount and CloseAll.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using App.Licensing;
using RefusingLicenseServer = LicenseServer.RefusingLicenseServer;
using Xunit;
using Session = App.Licensing.EncryptedLicenseProvider.LicenseSession;

namespace App.Tests
{
	public class OnlineTests
	{
		public OnlineTests()
		{
			HostContext.Manager = new HostContext();
			HostContext.Manager.GetLicenseState().Location = LicenseLocation.LocationKind.HDD;
			HostContext.Manager.GetLicenseState().StatePath = System.IO.Path.GetTempFileName();
		}

		/// <summary>
		/// Port 0 lets the system choose a free loopback port; the listener stops at once so the
		/// server or the checker URL can use that port.
		/// </summary>
		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// A session built without channel and factory has only Binding and ServiceAddress to reach
		/// the server, which the reconnect test relies on; each session is added to the static
		/// session table.
		/// </summary>
		private static Session NewSession(int port, int interval, bool connected)
		{
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			string address = "net.tcp://127.0.0.1:" + port + "/";
			ChannelFactory<ILicenseService> factory = new ChannelFactory<ILicenseService>(binding, new EndpointAddress(address));
			Session session = new Session(7, new byte[4], Guid.NewGuid(), interval, "client", 0, new EncryptedLicenseProvider.LicenseLoader(), connected ? factory.CreateChannel() : null, connected ? factory : null) { Binding = binding, ServiceAddress = address };
			Session.AddSession(session.ClientId, session);
			return session;
		}

		[Fact]
		public void RefusedSessionEndsInConnectionLost()
		{
			int port = FreePort();
			RefusingLicenseServer server = new RefusingLicenseServer(port);
			{
				Session session = NewSession(port, 1, true);
				bool noticed = false;
				HostContext.Manager.StateChanged += (sender, e) => noticed = true;
				// With an interval of 1, the first failed beat is tolerated; after sleeping 1100
				// ms the next failed beat is past the interval and ends the session.
				session.SendHeartbeat(null);
				Assert.Equal(1, server.Requests);
				Assert.False(HostContext.Manager.IsShutDown);
				Thread.Sleep(1100);
				session.SendHeartbeat(null);
				Assert.Equal(2, server.Requests);
				Assert.Equal(LicenseActions.LicenseAction.ConnectionLost, HostContext.Manager.GetLicenseState().GetAction());
				Assert.Equal(0, Session.SessionCount());
				Assert.True(noticed && HostContext.Manager.IsShutDown);
			}
		}

		[Fact]
		public void FaultedChannelReconnectsOnNextBeat()
		{
			int port = FreePort();
			// The first beat runs with no server on the port and no channel and must not shut
			// down; the second, after the server starts, is expected to reach it.
			Session session = NewSession(port, 60, false);
			session.SendHeartbeat(null);
			RefusingLicenseServer server = new RefusingLicenseServer(port);
			{
				session.SendHeartbeat(null);
				Assert.Equal(1, server.Requests);
			}
			// CloseAll empties the session table without shutting the program down.
			Session.CloseAll();
			Assert.False(HostContext.Manager.IsShutDown);
		}

		[Fact]
		public void CheckerPastItsIntervalEndsOrDefersConnectionLost()
		{
			{
				string url = "http://127.0.0.1:" + FreePort() + "/";
				EncryptedLicenseProvider.LicenseChecker checker = new EncryptedLicenseProvider.LicenseChecker(7, new byte[4], Guid.NewGuid(), 1, url, 0, new EncryptedLicenseProvider.LicenseLoader());
				EncryptedLicenseProvider.LicenseChecker.Instance = checker;
				// CheckTimer is set to a timer with an empty callback so the test can see the
				// checker clear it when it gives up.
				checker.CheckTimer = new Timer(state => { });
				checker.CheckLicense(null);
				Assert.False(HostContext.Manager.IsShutDown);
				Thread.Sleep(1100);
				// With IsDeferred set, ConnectionLost is expected as PendingAction while GetAction
				// stays None, yet the program still shuts down and both the timer and the static
				// Instance are cleared.
				HostContext.Manager.GetLicenseState().IsDeferred = true;
				checker.CheckLicense(null);
				Assert.Equal(LicenseActions.LicenseAction.ConnectionLost, HostContext.Manager.GetLicenseState().PendingAction);
				Assert.Equal(LicenseActions.LicenseAction.None, HostContext.Manager.GetLicenseState().GetAction());
				Assert.True(HostContext.Manager.IsShutDown);
				Assert.Null(checker.CheckTimer);
				Assert.Null(EncryptedLicenseProvider.LicenseChecker.Instance);
			}
		}
	}
}
