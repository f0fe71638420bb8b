/*
 * Returns a new seven-element array of runtime types on every call. Each type comes from passing a
 * numeric token to TokenResolver.GetRuntimeType and converting the handle with
 * Type.GetTypeFromHandle, and the array keeps the listed order.
 */
using Reflection.Metadata;
using System;
using System.Collections.Generic;

namespace MySqlDataCompare {

    public class ExportModule : Devart.Shell.Integration.Interfaces.IExportModule
{
  public IEnumerable<Type> GetExports()
  {
    return new Type[7]
    {
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554444)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554453)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554448)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554449)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554445)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554451)),
      Type.GetTypeFromHandle(TokenResolver.GetRuntimeType(33554443))
    };
  }
}
}
