/*
 * Forwards licence requests to a new EncryptedLicenseProvider on each call, and wraps an RSA
 * public key that checks SHA-256 signatures over licence data.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using App.Licensing;

namespace Licensing
{
	internal partial class MachineLicenseProvider
	{
		/// <summary>The same licence check as EncryptedLicenseProvider: this copy hands on to it.</summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// A fresh provider is created per call, so nothing is kept here between calls.
			return new EncryptedLicenseProvider().GetLicense(context, type, instance, allowExceptions);
		}

		/// <summary>An RSA public (and, when read from a key blob, private) key that checks licence signatures.</summary>
		internal class LicenseConfig
		{
			internal LicenseValue Modulus, Exponent, P, Q, DP, DQ, InverseQ, D;

			/// <summary>
			/// keySize is not stored; the key length comes from whatever XML FromXmlString reads.
			/// </summary>
			internal LicenseConfig(int keySize)
			{
			}

			internal void FromXmlString(string xml)
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString(xml);
					// ExportParameters(false) returns only the modulus and exponent, so P, Q, DP,
					// DQ, InverseQ and D stay unassigned.
					RSAParameters parameters = rsa.ExportParameters(false);
					Modulus = new LicenseValue(parameters.Modulus);
					Exponent = new LicenseValue(parameters.Exponent);
				}
			}

			internal bool CheckSignature(byte[] data, byte[] signature)
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					// FromXmlString must run first; otherwise Modulus is null and reading its
					// Bytes throws.
					rsa.ImportParameters(new RSAParameters { Modulus = Modulus.Bytes, Exponent = Exponent.Bytes });
					return rsa.VerifyData(data, "SHA256", signature);
				}
			}
		}

		internal class LicenseValue
		{
			internal readonly byte[] Bytes;

			internal LicenseValue(byte[] bytes)
			{
				Bytes = bytes;
			}
		}
	}
}
