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
    return (string) null;
  }

  public bool IsFatalException(object sender, Exception exception)
  {
    return exception.GetBaseException() is DataConnectionService.ConnectionsBlockedException;
  }

  public void AddErrorReportText(
    ErrorReportInfoType infoType,
    StringBuilder builder,
    object sender,
    IProductInfo productInfo,
    ErrorReportData data)
  {
    if (infoType != ErrorReportInfoType.AdditionalInfo)
      return;
    ErrorHandler.AppendConnectionsInfo(builder);
  }

  private static void AppendConnectionsInfo(StringBuilder c)
  {
    string str1 = Environment.NewLine + "=========================" + Environment.NewLine;
    string str2 = str1 + " ";
    c.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, "{0}Connections{1}", (object) str2, (object) str1);
    IDataConnectionService connectionService = ServiceManager.TryGetService<IDataConnectionService>();
    if (connectionService == null)
    {
      c.AppendLine("Connection service is not loaded");
    }
    else
    {
      IList<IDataConnection> dataConnections = connectionService.GetConnections();
      if (dataConnections.Count == 0)
      {
        c.AppendLine("There are no connections in the service");
      }
      else
      {
        IDataConnection connection = (IDataConnection) null;
        IConnectionStringFormatter connectionStringFormatter = (IConnectionStringFormatter) null;
        if (((IIocContainerBuilder) ServiceManager.Container).IsRegistered<IExplorerService>())
        {
          connection = ServiceManager.Container.Resolve<IExplorerService>(new object[0]).CurrentConnection;
        }
        foreach (IDataConnection dataConnection in (IEnumerable<IDataConnection>) dataConnections)
        {
          if (dataConnection == connection)
            c.Append(" (current) - ");
          if (dataConnection.ConnectionSupport.IsOpen)
            c.Append(" (open) -  ");
          if (connectionStringFormatter == null)
            connectionStringFormatter = ServiceManager.GetContainer(dataConnection.Provider).Resolve<IConnectionStringFormatter>(new object[0]);
          c.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, "'{0}'", (object) connectionStringFormatter.CutInsecureParameters(dataConnection.ConnectionSupport.ConnectionString));
          if (dataConnection.ConnectionSupport.IsOpen)
          {
            if (((IPropertyProvider) dataConnection.ConnectionSupport.ServerInformation).IsPropertySupported("ServerTypeName"))
            {
              string serverType = (string) dataConnection.ConnectionSupport.ServerInformation.GetProperty("ServerTypeName", new object[0]);
              if (!string.IsNullOrEmpty(serverType))
                c.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, ". Server type: {0}", (object) serverType);
            }
            c.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, ". Server version: {0}", (object) dataConnection.ConnectionSupport.ServerVersion);
            string clientVersion = (string) dataConnection.ConnectionSupport.GetProperty("ClientVersion");
            if (!string.IsNullOrEmpty(clientVersion))
              c.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, ". Client version: {0}", (object) clientVersion);
          }
          c.Append(Environment.NewLine);
        }
      }
    }
  }
}
}
