/*
 * Checks a signed license blob against a key that is loaded once from an embedded assembly
 * resource. The first call reads the whole resource, decrypts it with a CBC-mode symmetric cipher,
 * and parses it into a modulus and exponent, plus six more components when enough bytes remain.
 * The result is cached in the static CachedConfig so that later calls skip loading. The blob is
 * split into a length-prefixed signature and the body that follows, and both go to
 * VerifySignature.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using bu;


namespace Licensing
{
	[DesignTimeVisible(false)]
	internal partial class MachineLicenseProvider : LicenseProvider
	{
		internal partial class KeyHolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool TryVerifyLicense(byte[] c)
			{
				try
				{
					try
					{
						// Loading runs only while CachedConfig is null. Errors during loading are
						// swallowed by the inner catch, so verification still goes ahead.
						if (MachineLicenseProvider.KeyHolder.CachedConfig == null)
						{
							BinaryReader binaryReader = new BinaryReader(Type.GetTypeFromHandle(Reflection.Metadata.TokenResolver.GetRuntimeType(33554587)).Assembly.GetManifestResourceStream(CryptoHelpers.GetString(6606)));
							binaryReader.BaseStream.Position = 0L;
							byte[] array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
							// Replace with the real 256-bit decryption key and initialization vector.
							byte[] array5 = new byte[32];
							byte[] array4 = new byte[16];
							SymmetricAlgorithm symmetricAlgorithm = CryptoHelpers.CreateAlgorithm();
							symmetricAlgorithm.Mode = CipherMode.CBC;
							ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(array5, array4);
							MemoryStream memoryStream = new MemoryStream();
							CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
							cryptoStream.Write(array, 0, array.Length);
							// FlushFinalBlock processes the final padded block; without it, the
							// decrypted output would be incomplete.
							cryptoStream.FlushFinalBlock();
							byte[] array6 = memoryStream.ToArray();
							memoryStream.Close();
							cryptoStream.Close();
							binaryReader.Close();
							MachineLicenseProvider.KeyHolder.CachedConfig = new MachineLicenseProvider.LicenseConfig(1024);
							// ReadBlock advances this offset past each block it reads, so these
							// calls must follow the order of the decrypted data.
							int num6 = 0;
							MachineLicenseProvider.KeyHolder.CachedConfig.Modulus = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
							MachineLicenseProvider.KeyHolder.CachedConfig.Exponent = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
							// The extra components are read only when at least two bytes remain.
							// With a length of 300, offset 298 reads them and offset 299 does not.
							if (num6 < array6.Length - 1)
							{
								MachineLicenseProvider.KeyHolder.CachedConfig.P = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
								MachineLicenseProvider.KeyHolder.CachedConfig.Q = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
								MachineLicenseProvider.KeyHolder.CachedConfig.DP = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
								MachineLicenseProvider.KeyHolder.CachedConfig.DQ = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
								MachineLicenseProvider.KeyHolder.CachedConfig.InverseQ = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
								MachineLicenseProvider.KeyHolder.CachedConfig.D = new MachineLicenseProvider.LicenseValue(ReadBlock(ref num6, array6));
							}
						}
					}
					catch
					{
					}
					if (c == null)
					{
						return false;
					}
					MemoryStream memoryStream2 = new MemoryStream(c);
					BinaryReader binaryReader2 = new BinaryReader(memoryStream2);
					memoryStream2.Position = 0L;
					// Blob layout is a 4-byte Int32 length, then the signature, then the body. A
					// 100-byte blob with prefix 64 gives a 32-byte body.
					byte[] array7 = binaryReader2.ReadBytes(binaryReader2.ReadInt32());
					byte[] array8 = binaryReader2.ReadBytes((int)(memoryStream2.Length - 4L - (long)array7.Length));
					binaryReader2.Close();
					return MachineLicenseProvider.VerifySignature(MachineLicenseProvider.KeyHolder.CachedConfig, array8, array7);
				}
				catch
				{
					// A malformed blob, such as one with a negative length prefix, makes ReadBytes
					// throw, and that ends here as false.
					return false;
				}
			}
		}
	}
}
