// Stand-in of the licence server, which can't be had here: it serves the WCF Ping contract on
// loopback and refuses every request (it never echoes the caller's nonce).
using System;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace LicenseServer
{
	[ServiceContract(Name = "ILicenseService")]
	public interface ILicenseService
	{
		[OperationContract]
		byte[] Ping(byte[] request);
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class RefusingLicenseServer : ILicenseService
	{
		private readonly ServiceHost host;
		public int Requests;

		/// <summary>Serves WCF on net.tcp://127.0.0.1:{tcpPort}/ until the process ends (Mono's TCP listener crashes the process when closed).</summary>
		public RefusingLicenseServer(int tcpPort)
		{
			host = new ServiceHost(this);
			host.AddServiceEndpoint(typeof(ILicenseService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + tcpPort + "/");
			host.Open();
		}

		public byte[] Ping(byte[] request)
		{
			Interlocked.Increment(ref Requests);
			return new byte[0];
		}

	}
}
