/*
 * Initialize and Report have empty bodies, so calling either has no effect.
 */
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace Runtime.Init
{
	internal class Hooks
	{
		internal static void Initialize()
		{
		}

		internal static void Report(string message)
		{
		}

		private static bool enabled;
	}
}
