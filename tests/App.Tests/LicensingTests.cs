/*
 * Exercises the licence provider from outside: starting the program's Main without a licence,
 * refusing a licence file whose signature does not verify, RSA verification, the hardware key
 * builders, parsing of licence content, the usage record cipher and the watchers that stop the
 * program when a limit is hit. The tests share static state (HostContext.Manager,
 * EncryptedLicenseProvider.CachedAssemblyPath and FallbackKey), so parallel runs are switched off
 * for the assembly and each test that sets a static value resets it in a finally block. Watcher
 * tests read their outcome back through HostContext.Manager: IsShutDown, the licence state's
 * action and its state file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using App.Licensing;
using Licensing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
	public class LicensingTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with its own HostContext
		/// and sees no shutdown or action left by an earlier test.
		/// </summary>
		public LicensingTests()
		{
			HostContext.Manager = new HostContext();
		}

		private static string LicenseFile => Path.Combine(Path.GetTempPath(), EncryptedLicenseProvider.GetDefaultValue());

		/// <summary>
		/// Builds licence file bytes: the four-byte length written by BinaryWriter, the signature
		/// bytes, then the content as UTF-16LE; a 4-byte signature and content "ab" give 4 + 4 + 4
		/// = 12 bytes. LoadFromBytes is expected to accept such files with made-up signatures, as
		/// the parsing test shows.
		/// </summary>
		private static byte[] Signed(string content, byte[] signature)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(signature.Length);
			writer.Write(signature);
			writer.Write(Encoding.Unicode.GetBytes(content));
			return stream.ToArray();
		}

		[Fact]
		public void StartRefusesWithoutValidLicence()
		{
			// Main is private and static, so it is fetched by reflection; MethodInfo.Invoke wraps
			// whatever Main throws in a TargetInvocationException, hence the check on
			// GetBaseException.
			MethodInfo main = typeof(Devart.DbForge.Studio.Startup).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			Exception error = Assert.ThrowsAny<Exception>(() => main.Invoke(null, new object[] { new string[0] }));
			Assert.IsType<LicenseException>(error.GetBaseException());
			// GetLicense takes the LicenseProvider arguments in order (context, type, instance,
			// allowExceptions): with no licence the provider is expected to return null when
			// exceptions are not allowed and to throw when they are.
			Assert.Null(new EncryptedLicenseProvider().GetLicense(null, typeof(object), null, false));
			Assert.Throws<LicenseException>(() => new MachineLicenseProvider().GetLicense(null, typeof(object), null, true));
		}

		[Fact]
		public void LicenceFileWithFailingSignatureIsRefused()
		{
			// Points the provider's assembly path into the temp folder where LicenseFile is
			// written; both are undone in finally because the path is static and the file would
			// otherwise reach later tests.
			EncryptedLicenseProvider.CachedAssemblyPath = Path.Combine(Path.GetTempPath(), "program.exe");
			// The content uses a real key from MessageTokens, but the 256 signature bytes were not
			// made by signing it, so the refusal is expected to come from the signature check.
			File.WriteAllBytes(LicenseFile, Signed(EncryptedLicenseProvider.MessageTokens.ProductCountKey + "|1", new byte[256]));
			try
			{
				Assert.Throws<LicenseException>(() => new EncryptedLicenseProvider().GetLicense(null, typeof(object), null, true));
			}
			finally
			{
				File.Delete(LicenseFile);
				EncryptedLicenseProvider.CachedAssemblyPath = null;
			}
		}

		[Fact]
		public void SignatureCheckAcceptsOnlyTheSignedContent()
		{
			// Signs with a fresh 2048-bit key and gives the verifier only the public parameters
			// (ToXmlString(false)), so a pass shows verification needs no private key.
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
			{
				byte[] content = Encoding.Unicode.GetBytes("content");
				byte[] signature = rsa.SignData(content, "SHA256");
				MachineLicenseProvider.LicenseConfig key = MachineLicenseProvider.LoadRsaVerifier(rsa.ToXmlString(false), 2048);
				Assert.True(MachineLicenseProvider.VerifySignature(key, content, signature));
				// Flipping the lowest bit of one content byte must make the same signature fail.
				content[0] ^= 1;
				Assert.False(MachineLicenseProvider.VerifySignature(key, content, signature));
			}
		}

		[Fact]
		public void HardwareKeyIsStableAndCachedKeyKeepsItsGroups()
		{
			// Building the primary key twice from the same flags must give the same string.
			Assert.Equal(EncryptedLicenseProvider.BuildPrimaryKey(true, false, true, false, true, false, false), EncryptedLicenseProvider.BuildPrimaryKey(true, false, true, false, true, false, false));
			// FallbackKey is static: it is set from a build with the first six flags on and reset
			// in finally.
			EncryptedLicenseProvider.FallbackKey = EncryptedLicenseProvider.BuildFallbackKey(true, true, true, true, true, true, false);
			try
			{
				// Formatting the cached key with a subset of flags is expected to equal a fresh
				// build with that subset and the last argument true; with every flag off it must
				// equal a fresh build with all seven off.
				Assert.Equal(EncryptedLicenseProvider.FormatKeyParts(EncryptedLicenseProvider.FallbackKey, true, false, true, false, true, false),
					EncryptedLicenseProvider.BuildFallbackKey(true, false, true, false, true, false, true));
				Assert.Equal(EncryptedLicenseProvider.BuildFallbackKey(false, false, false, false, false, false, false),
					EncryptedLicenseProvider.FormatKeyParts(EncryptedLicenseProvider.FallbackKey, false, false, false, false, false, false));
			}
			finally
			{
				EncryptedLicenseProvider.FallbackKey = null;
			}
		}

		/// <summary>
		/// Text values in licence content are base64 of UTF-16LE, so text holding spaces or a '|'
		/// such as "a|b" cannot break the |-separated list.
		/// </summary>
		private static string Text(string value) => Convert.ToBase64String(Encoding.Unicode.GetBytes(value));

		[Fact]
		public void LicenceFileParsesEachValueKind()
		{
			EncryptedLicenseProvider.LicenseLoader loader = new EncryptedLicenseProvider.LicenseLoader();
			// Keys and values alternate with '|'. The test expects a base64 text trimmed to
			// "shown", plain integers, a twelve-digit stamp read as year, month, day, hour and
			// minute (202701020304 gives 2027-01-02 03:04), a base64 "a|b" kept as
			// ExtraValues["a"] = "b", and a trailing unknown key that does not fail the load.
			string content = "6682|296|6760|" + Text(" shown ") + "|7208|42|7488|202701020304|7412|4048|9022|" + Text("a|b") + "|unknown|1";
			Assert.True(loader.LoadFromBytes(Signed(content, new byte[4])));
			Assert.True(loader.Flag00);
			Assert.Equal("shown", loader.DisplayText);
			Assert.Equal(42, loader.Number22);
			Assert.Equal(new DateTime(2027, 1, 2, 3, 4, 0), loader.ExpiryDate);
			Assert.Equal(4048, loader.Number28);
			Assert.Equal("b", loader.ExtraValues["a"]);
			// Content made of only an unknown key fails, and so does a non-numeric value where a
			// number is expected.
			Assert.False(loader.LoadFromBytes(Signed("unknown|1", new byte[4])));
			Assert.False(loader.LoadFromBytes(Signed("7208|many", new byte[4])));
		}

		[Fact]
		public void UsageRecordRoundTripsThroughItsCipher()
		{
			// CipherKey and CipherIv are the provider's own, so the default record and the
			// hand-built one below both go through the key and IV the provider uses.
			byte[] key = EncryptedLicenseProvider.CipherKey, iv = EncryptedLicenseProvider.CipherIv;
			EncryptedLicenseProvider.LicenseData data = new EncryptedLicenseProvider.LicenseData();
			// A default LicenseData must survive Serialize followed by Deserialize into a new
			// instance.
			Assert.True(new EncryptedLicenseProvider.LicenseData().Deserialize(data.Serialize(key, iv), key, iv));
			SymmetricAlgorithm cipher = Support.CryptoHelper.ayd();
			// The hand-built record is UTF-16LE key|value text, encrypted with the helper's cipher
			// and base64-encoded; Deserialize is expected to read productCount 7, version 12 and
			// isActive false from it.
			byte[] plain = Encoding.Unicode.GetBytes("3962|7|3974|12|4016|4048");
			string record = Convert.ToBase64String(cipher.CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length));
			EncryptedLicenseProvider.LicenseData read = new EncryptedLicenseProvider.LicenseData();
			Assert.True(read.Deserialize(record, key, iv));
			Assert.Equal(7, read.productCount);
			Assert.Equal(12, read.version);
			Assert.False(read.isActive);
		}

		/// <summary>
		/// Polls every 50 ms until the shutdown flag is set or the time runs out (5000 ms is at
		/// most 100 polls), then returns the flag itself, so a shutdown during the last sleep still
		/// counts.
		/// </summary>
		private static bool ShutDownWithin(int milliseconds)
		{
			for (int waited = 0; waited < milliseconds && !HostContext.Manager.IsShutDown; waited += 50)
				Thread.Sleep(50);
			return HostContext.Manager.IsShutDown;
		}

		private static void Start(EncryptedLicenseProvider.LicenseLoader loader, EncryptedLicenseProvider.LicenseData data)
		{
			// Each start needs a state location and a fresh, empty temp file as StatePath; the
			// watchers write their outcome there, as the Expired check below reads back.
			HostContext.Manager.GetLicenseState().Location = LicenseLocation.LocationKind.HDD;
			HostContext.Manager.GetLicenseState().StatePath = Path.GetTempFileName();
			EncryptedLicenseProvider.StartWatchers(loader, data, typeof(LicensingTests));
		}

		[Fact]
		public void EachLockEndsTheLicenceAtItsLimit()
		{
			// Four limits, each run with a fresh HostContext: Flag27 with Number28 = 3 and version
			// 4 ends as Expired and writes Expired to the state file; Flag29 with Flag14 and
			// yesterday's expiry ends as Disabled; Flag35 with Number36 = 3 and productCount 2
			// shuts down at RunCount 3; Flag31 with Number32 = 0 ends as Expired.
			Start(new EncryptedLicenseProvider.LicenseLoader { Flag27 = true, Number28 = 3 }, new EncryptedLicenseProvider.LicenseData { version = 4 });
			Assert.True(ShutDownWithin(5000));
			Assert.Equal(LicenseActions.LicenseAction.Expired, HostContext.Manager.GetLicenseState().GetAction());
			Assert.StartsWith("Expired", File.ReadAllText(HostContext.Manager.GetLicenseState().StatePath));

			HostContext.Manager = new HostContext();
			Start(new EncryptedLicenseProvider.LicenseLoader { Flag29 = true, Flag14 = true, ExpiryDate = DateTime.Now.AddDays(-1) }, new EncryptedLicenseProvider.LicenseData());
			Assert.True(ShutDownWithin(5000));
			Assert.Equal(LicenseActions.LicenseAction.Disabled, HostContext.Manager.GetLicenseState().GetAction());

			HostContext.Manager = new HostContext();
			Start(new EncryptedLicenseProvider.LicenseLoader { Flag35 = true, Number36 = 3 }, new EncryptedLicenseProvider.LicenseData { productCount = 2 });
			Assert.True(ShutDownWithin(5000));
			Assert.Equal(3, HostContext.Manager.GetLicenseState().RunCount);

			HostContext.Manager = new HostContext();
			Start(new EncryptedLicenseProvider.LicenseLoader { Flag31 = true, Number32 = 0 }, new EncryptedLicenseProvider.LicenseData());
			Assert.True(ShutDownWithin(5000));
			Assert.Equal(LicenseActions.LicenseAction.Expired, HostContext.Manager.GetLicenseState().GetAction());
		}

		[Fact]
		public void LocksBelowTheirLimitKeepTheLicence()
		{
			// Every limit is set but none is reached: version 2 under 30, expiry tomorrow, and
			// productCount 4 giving RunCount 5 under 10 (one above the stored count, as 2 gave 3
			// above), so there is no shutdown in 1500 ms (30 polls) and no action.
			Start(new EncryptedLicenseProvider.LicenseLoader { Flag27 = true, Number28 = 30, Flag29 = true, ExpiryDate = DateTime.Now.AddDays(1), Flag35 = true, Number36 = 10 },
				new EncryptedLicenseProvider.LicenseData { version = 2, productCount = 4 });
			Assert.False(ShutDownWithin(1500));
			Assert.Equal(5, HostContext.Manager.GetLicenseState().RunCount);
			Assert.Equal(LicenseActions.LicenseAction.None, HostContext.Manager.GetLicenseState().GetAction());
		}
	}
}
