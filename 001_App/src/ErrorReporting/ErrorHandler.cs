/*
 * Hooks into the shell's error reporting. No exception is handled, treated as a message or given
 * custom text, but an exception whose base exception is ConnectionsBlockedException is marked
 * fatal. For the additional-info part of a report, it appends a Connections section. That section
 * lists each connection from the connection service with current and open markers and a connection
 * string with insecure parameters cut. Open connections also get their server type and versions.
 */
using Devart.Shell;
using System.Collections.Generic;
using System.Text;
using Devart.DbForge;
using Devart.DbForge.Interfaces.Connectivity;
using Devart.DbForge.CommonServices.Connections;
using System.Globalization;
using System;

namespace ErrorReporting {
internal sealed class ErrorHandler : IErrorHandler
{
  public bool HandleException(object sender, Exception exception)
  {
    return false;
  }

  public bool IsMessageException(object sender, Exception exception)
  {
    return false;
  }

  public bool ShouldShowMessageException(object sender, Exception exception)
  {
    return false;
  }

  public string GetCustomMessage(Exception exception)
  {
    return null;
  }

  public bool IsFatalException(object sender, Exception exception)
  {
    // GetBaseException unwraps inner exceptions, so a blocked-connections error is still fatal
    // when other exceptions wrap it.
    return exception.GetBaseException() is DataConnectionService.ConnectionsBlockedException;
  }

  public void AddErrorReportText(
    ErrorReportInfoType infoType,
    StringBuilder builder,
    object sender,
    IProductInfo productInfo,
    ErrorReportData data)
  {
    // Every other report section gets nothing from this handler.
    if (infoType != ErrorReportInfoType.AdditionalInfo)
      return;
    ErrorHandler.AppendConnectionsInfo(builder);
  }

  private static void AppendConnectionsInfo(StringBuilder builder)
  {
    string separator = Environment.NewLine + "=========================" + Environment.NewLine;
    // Writes a newline, a rule and another newline, then a space and "Connections", then the rule
    // again between newlines.
    builder.AppendFormat(CultureInfo.InvariantCulture, "{0}Connections{1}", separator + " ", separator);
    // TryGetService lets the report be built when the service is missing; that case is written as
    // one line and nothing fails.
    IDataConnectionService connectionService = ServiceManager.TryGetService<IDataConnectionService>();
    if (connectionService == null)
    {
      builder.AppendLine("Connection service is not loaded");
    }
    else
    {
      IList<IDataConnection> dataConnections = connectionService.GetConnections();
      if (dataConnections.Count == 0)
      {
        builder.AppendLine("There are no connections in the service");
      }
      else
      {
        IDataConnection connection = null;
        IConnectionStringFormatter connectionStringFormatter = null;
        // The current connection is looked up only when an explorer service is registered;
        // otherwise connection stays null and no entry is marked current.
        if (((IIocContainerBuilder) ServiceManager.Container).IsRegistered<IExplorerService>())
        {
          connection = ServiceManager.Container.Resolve<IExplorerService>(new object[0]).CurrentConnection;
        }
        foreach (IDataConnection dataConnection in dataConnections)
        {
          if (dataConnection == connection)
            builder.Append(" (current) - ");
          if (dataConnection.ConnectionSupport.IsOpen)
            builder.Append(" (open) -  ");
          // The formatter is resolved once, from the container of the first connection's provider,
          // and is then reused for every later connection.
          if (connectionStringFormatter == null)
            connectionStringFormatter = ServiceManager.GetContainer(dataConnection.Provider).Resolve<IConnectionStringFormatter>(new object[0]);
          builder.AppendFormat(CultureInfo.InvariantCulture, "'{0}'", connectionStringFormatter.CutInsecureParameters(dataConnection.ConnectionSupport.ConnectionString));
          // Server details are read only for open connections.
          if (dataConnection.ConnectionSupport.IsOpen)
          {
            if (dataConnection.ConnectionSupport.ServerInformation.IsPropertySupported("ServerTypeName"))
            {
              string serverType = (string) dataConnection.ConnectionSupport.ServerInformation.GetProperty("ServerTypeName", new object[0]);
              if (!string.IsNullOrEmpty(serverType))
                builder.AppendFormat(CultureInfo.InvariantCulture, ". Server type: {0}", serverType);
            }
            builder.AppendFormat(CultureInfo.InvariantCulture, ". Server version: {0}", dataConnection.ConnectionSupport.ServerVersion);
            string clientVersion = (string) dataConnection.ConnectionSupport.GetProperty("ClientVersion");
            if (!string.IsNullOrEmpty(clientVersion))
              builder.AppendFormat(CultureInfo.InvariantCulture, ". Client version: {0}", clientVersion);
          }
          // Every entry ends with a newline, so each connection takes one line of the report.
          builder.Append(Environment.NewLine);
        }
      }
    }
  }
}
}
