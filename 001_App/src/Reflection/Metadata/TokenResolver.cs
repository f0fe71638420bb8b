/*
 * Turns integer metadata tokens into runtime type and field handles, resolving each against one
 * module handle captured when the class is first initialized.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace Reflection.Metadata
{
	internal class TokenResolver
	{
		internal static RuntimeTypeHandle GetRuntimeType(int token)
		{
			return TokenResolver.AssemblyModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		internal static RuntimeFieldHandle GetRuntimeField(int token)
		{
			return TokenResolver.AssemblyModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		/// <summary>
		/// Only the first module returned for this assembly is consulted.
		/// </summary>
		internal static ModuleHandle AssemblyModuleHandle = typeof(TokenResolver).Assembly.GetModules()[0].ModuleHandle;
	}
}
