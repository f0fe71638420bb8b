using System.Security.Cryptography;

namespace Support
{
	internal class CryptoHelper
	{
		// The program hides some of its strings behind ids; no decoder ships, so the id's own text stands in.
		internal static string ayg(int id)
		{
			return id.ToString();
		}

		internal static byte[] aye(byte[] data)
		{
			using (SHA256 sha = SHA256.Create())
				return sha.ComputeHash(data);
		}

		internal static SymmetricAlgorithm ayd()
		{
			return Aes.Create();
		}
	}
}
