/*
 * Wraps the base helper under paired aliases for string lookup by id, SHA-256 hashing and AES
 * cipher creation, and turns an assembly's escaped code-base URI into a local file path.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace bu
{
	internal class CryptoHelpers : Support.CryptoHelper
	{
		internal static string LookupString(int id) => ayg(id);
		internal static string GetString(int id) => ayg(id);
		internal static byte[] HashBytes(byte[] data) => aye(data);
		internal static byte[] ComputeHash(byte[] data) => aye(data);
		internal static SymmetricAlgorithm CreateCipher() => ayd();
		internal static SymmetricAlgorithm CreateAlgorithm() => ayd();

		internal static string GetAssemblyPath(Assembly assembly)
		{
			return new Uri(assembly.EscapedCodeBase).LocalPath;
		}
	}
}
