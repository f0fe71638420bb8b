/*
 * Saves the encrypted usage counters to many places so that a later read can find at least one
 * copy. The places are a registry subkey in four hives, the owning assembly's folder, a matching
 * subfolder under the documents folder and under each drive, and a file in the common application
 * data folder. Each copy is the text from counters.Serialize with EncryptionKey and EncryptionIv.
 * Every step is wrapped in its own empty catch, so a failure in one place never stops the writes
 * that follow it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security.Permissions;
using System.IO;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using bu;
using UsageCounters = App.Licensing.EncryptedLicenseProvider.LicenseData;

///////////LicenseHelper///////////
namespace Licensing
{
	/// <summary>
	/// Provides the runtime license
	/// </summary>
	internal partial class MachineLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// A non-empty overrideKey replaces cachedLicenseKey as the key used for the file names and
		/// the second registry pass. When writeResolvedKey is true, a first registry pass is also
		/// written under resolvedKey.
		/// </summary>
		internal static void StoreLicense(ref UsageCounters counters, System.Type ownerType, bool writeResolvedKey, string overrideKey)
		{
			string licenseKey = cachedLicenseKey;
			if (((overrideKey != null) && (overrideKey.Length > 0)))
			{
				licenseKey = overrideKey;
			}
			if (writeResolvedKey)
			{
				// The hive order is CurrentUser, ClassesRoot, Users, LocalMachine. The default
				// case can't be reached because hiveIndex stays between 0 and 3. Each hive has its
				// own try, so a refused write, such as to LocalMachine without admin rights, skips
				// only that hive.
				for (int hiveIndex = 0; hiveIndex < 4; hiveIndex++)
				{
					try
					{
						string keyPrefix = MachineLicenseProvider.LicenseMessages.ProductKeyName;
						string keySuffix = resolvedKey + CryptoHelpers.LookupString(290);
						RegistryKey hive;
						switch (hiveIndex)
						{
							case 0:
								hive = Registry.CurrentUser;
								break;
							case 1:
								hive = Registry.ClassesRoot;
								break;
							case 2:
								hive = Registry.Users;
								break;
							case 3:
								hive = Registry.LocalMachine;
								break;
							default:
								hive = Registry.CurrentUser;
								break;
						}
						// The subkey is opened read-only, created if it is missing, and then
						// reopened writable. The value is written only when that writable reopen
						// returns a key.
						RegistryKey licenseRegKey = hive.OpenSubKey(keyPrefix + keySuffix, false);
						if ((licenseRegKey == null))
						{
							switch (hiveIndex)
							{
								case 0:
									hive = Registry.CurrentUser;
									break;
								case 1:
									hive = Registry.ClassesRoot;
									break;
								case 2:
									hive = Registry.Users;
									break;
								case 3:
									hive = Registry.LocalMachine;
									break;
								default:
									hive = Registry.CurrentUser;
									break;
							}
							licenseRegKey = hive.CreateSubKey(keyPrefix + keySuffix);
						}
						switch (hiveIndex)
						{
							case 0:
								hive = Registry.CurrentUser;
								break;
							case 1:
								hive = Registry.ClassesRoot;
								break;
							case 2:
								hive = Registry.Users;
								break;
							case 3:
								hive = Registry.LocalMachine;
								break;
							default:
								hive = Registry.CurrentUser;
								break;
						}
						licenseRegKey = hive.OpenSubKey(keyPrefix + keySuffix, true);
						if ((licenseRegKey != null))
						{
							string serialized = counters.Serialize(EncryptionKey, EncryptionIv);
							licenseRegKey.SetValue(CryptoHelpers.LookupString(296), serialized);
							licenseRegKey.Close();
						}
					}
					catch
					{
					}
				}
			}
			// This pass repeats the registry writes under licenseKey and runs whether or not
			// writeResolvedKey is set.
			for (int hiveIndex = 0; hiveIndex < 4; hiveIndex++)
			{
				try
				{
					string keyPrefix = MachineLicenseProvider.LicenseMessages.ProductKeyName;
					string keySuffix = licenseKey + CryptoHelpers.LookupString(290);
					RegistryKey hive;
					switch (hiveIndex)
					{
						case 0:
							hive = Registry.CurrentUser;
							break;
						case 1:
							hive = Registry.ClassesRoot;
							break;
						case 2:
							hive = Registry.Users;
							break;
						case 3:
							hive = Registry.LocalMachine;
							break;
						default:
							hive = Registry.CurrentUser;
							break;
					}
					RegistryKey licenseRegKey = hive.OpenSubKey(keyPrefix + keySuffix, false);
					if ((licenseRegKey == null))
					{
						switch (hiveIndex)
						{
							case 0:
								hive = Registry.CurrentUser;
								break;
							case 1:
								hive = Registry.ClassesRoot;
								break;
							case 2:
								hive = Registry.Users;
								break;
							case 3:
								hive = Registry.LocalMachine;
								break;
							default:
								hive = Registry.CurrentUser;
								break;
						}
						licenseRegKey = hive.CreateSubKey(keyPrefix + keySuffix);
					}
					switch (hiveIndex)
					{
						case 0:
							hive = Registry.CurrentUser;
							break;
						case 1:
							hive = Registry.ClassesRoot;
							break;
						case 2:
							hive = Registry.Users;
							break;
						case 3:
							hive = Registry.LocalMachine;
							break;
						default:
							hive = Registry.CurrentUser;
							break;
					}
					licenseRegKey = hive.OpenSubKey(keyPrefix + keySuffix, true);
					if ((licenseRegKey != null))
					{
						string serialized = counters.Serialize(EncryptionKey, EncryptionIv);
						licenseRegKey.SetValue(CryptoHelpers.LookupString(296), serialized);
						licenseRegKey.Close();
					}
				}
				catch
				{
				}
			}
			try
			{
				// The copy beside the assembly is written only when GetAssemblyPath gives a
				// non-empty path to a file that exists.
				if (((CryptoHelpers.GetAssemblyPath(ownerType.Assembly).ToString().Length > 0) && File.Exists(CryptoHelpers.GetAssemblyPath(ownerType.Assembly).ToString())))
				{
					TrySaveText(Path.GetDirectoryName(CryptoHelpers.GetAssemblyPath(ownerType.Assembly).ToString()), licenseKey, counters.Serialize(EncryptionKey, EncryptionIv));
				}
			}
			catch
			{
			}
			try
			{
				// The start letter comes from the key's first UTF-8 byte. Values up to 26 are
				// kept; larger ones are cut to their low four bits. For a key starting with "A",
				// byte 65 becomes 1, and adding 64 gives 65. An empty licenseKey throws here, and
				// the catch then skips the documents and drive copies.
				int startLetter = Encoding.UTF8.GetBytes(licenseKey)[0];
				startLetter &= 255;
				if ((startLetter > 26))
				{
					startLetter &= 15;
				}
				startLetter += 64;
				string content = counters.Serialize(EncryptionKey, EncryptionIv);
				DropLicenseCopy(Environment.GetFolderPath(Environment.SpecialFolder.Personal), licenseKey, content, startLetter);
				// Each drive has its own try, so an unready or denied drive doesn't stop the rest.
				List<DriveInfo> drives = GetDrives();
				foreach (DriveInfo drive in drives)
				{
					try
					{
						DropLicenseCopy(drive.Name, licenseKey, content, startLetter);
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			try
			{
				// The path is the folder path, ProductNameKey and licenseKey joined with no
				// separator. FileMode.Create overwrites an earlier file, and the text is written
				// as UTF-16 bytes.
				FileStream stream = new FileStream((Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + MachineLicenseProvider.LicenseMessages.ProductNameKey + licenseKey), FileMode.Create, FileAccess.ReadWrite);
				byte[] data = System.Text.Encoding.Unicode.GetBytes(counters.Serialize(EncryptionKey, EncryptionIv));
				stream.Write(data, 0, data.Length);
				stream.Close();
			}
			catch
			{
			}
		}
		/// <summary>
		/// The letter is raised before each try and wraps from 90 back to 65, so up to 26 letters
		/// are tried. For a start value of 89, it tries 90 first and then 65. For each letter it
		/// searches rootPath for directories matching that letter plus LookupString(328). The copy
		/// is saved in the first match, and the loop stops after the first save that doesn't throw.
		/// </summary>
		private static void DropLicenseCopy(string rootPath, string licenseKey, string content, int startLetter)
		{
			try
			{
				byte letter = ((byte)(startLetter));
				for (int attempt = 0; attempt < 26; attempt++)
				{
					letter++;
					if ((letter > 90))
					{
						letter = 65;
					}
					string[] matches = Directory.GetDirectories(rootPath, Encoding.ASCII.GetString(new byte[1] { letter }) + CryptoHelpers.LookupString(328));
					if (((matches != null) && (matches.Length > 0)))
					{
						try
						{
							TrySaveText(matches[0], licenseKey, content);
							break;
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
