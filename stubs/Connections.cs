// Stand-in of the maker's connection services (Devart.DbForge.*Connectivity, CommonServices):
// connections kept in a list, so the program's error report lists real entries. Not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.DbForge.Interfaces.Connectivity;
using Devart.Shell;

namespace Devart.DbForge.Interfaces.Connectivity
{
	public interface IServerInformation : IPropertyProvider
	{
	}

	public interface IConnectionSupport
	{
		bool IsOpen { get; }
		string ConnectionString { get; }
		IServerInformation ServerInformation { get; }
		Version ServerVersion { get; }
		object GetProperty(string name);
	}

	public interface IDataConnection
	{
		IConnectionSupport ConnectionSupport { get; }
		object Provider { get; }
	}

	public interface IDataConnectionService
	{
		IList<IDataConnection> GetConnections();
	}

	public interface IConnectionStringFormatter
	{
		string CutInsecureParameters(string connectionString);
	}
}

namespace Devart.DbForge
{
	public interface IExplorerService
	{
		IDataConnection CurrentConnection { get; }
	}
}

namespace Devart.DbForge.CommonServices.Connections
{
	public class DataConnectionService : IDataConnectionService
	{
		public readonly List<IDataConnection> Connections = new List<IDataConnection>();
		public IList<IDataConnection> GetConnections() => Connections;

		public class ConnectionsBlockedException : Exception
		{
		}
	}

	/// <summary>Drops the password from a "key=value;" connection string.</summary>
	public class ConnectionStringFormatter : IConnectionStringFormatter
	{
		public string CutInsecureParameters(string connectionString) =>
			string.Join(";", connectionString.Split(';').Where(part => !part.Trim().StartsWith("password", StringComparison.OrdinalIgnoreCase)));
	}

	public class DataConnection : IDataConnection, IConnectionSupport, IServerInformation
	{
		public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
		public readonly Dictionary<string, object> ServerProperties = new Dictionary<string, object>();
		public IConnectionSupport ConnectionSupport => this;
		public object Provider { get; set; }
		public bool IsOpen { get; set; }
		public string ConnectionString { get; set; }
		public IServerInformation ServerInformation => this;
		public Version ServerVersion { get; set; }
		public object GetProperty(string name) => Properties.TryGetValue(name, out object value) ? value : null;
		public bool IsPropertySupported(string name) => ServerProperties.ContainsKey(name);
		public object GetProperty(string name, params object[] arguments) => ServerProperties[name];
	}
}
