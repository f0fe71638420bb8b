using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace App.Licensing
{
	internal partial class EncryptedLicenseProvider : LicenseProvider
	{
		internal partial class LicenseLoader
		{
			private static Dictionary<string, int> keyIndex;

			internal bool LoadFromBytes(byte[] c)
			{
				try
				{
					MemoryStream stream = new MemoryStream(c);
					BinaryReader reader = new BinaryReader(stream);
					stream.Position = 0;
					byte[] signature = reader.ReadBytes(reader.ReadInt32());
					//We read the remaining bytes of the array representing the license data (not encrypted)
					byte[] data = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
					reader.Close();

					string text = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);
					Entries.Clear();
					ExtraValues.Clear();
					string[] parts = text.Split('|');
					bool recognized = false;
					for (int i = 0; i < parts.Length / 2; i++)
					{
						string key = parts[i * 2];
						if (key == null)
						{
							continue;
						}
						if (keyIndex == null)
						{
							Dictionary<string, int> index = new Dictionary<string, int>(72);
							index.Add(Support.CryptoHelper.ayg(6682), 0);
							index.Add(Support.CryptoHelper.ayg(6726), 1);
							index.Add(Support.CryptoHelper.ayg(6760), 2);
							index.Add(Support.CryptoHelper.ayg(6802), 3);
							index.Add(Support.CryptoHelper.ayg(6830), 4);
							index.Add(Support.CryptoHelper.ayg(6850), 5);
							index.Add(Support.CryptoHelper.ayg(6872), 6);
							index.Add(Support.CryptoHelper.ayg(6894), 7);
							index.Add(Support.CryptoHelper.ayg(6920), 8);
							index.Add(Support.CryptoHelper.ayg(6948), 9);
							index.Add(Support.CryptoHelper.ayg(6958), 10);
							index.Add(Support.CryptoHelper.ayg(6968), 11);
							index.Add(Support.CryptoHelper.ayg(6980), 12);
							index.Add(Support.CryptoHelper.ayg(6988), 13);
							index.Add(Support.CryptoHelper.ayg(7012), 14);
							index.Add(Support.CryptoHelper.ayg(7038), 15);
							index.Add(Support.CryptoHelper.ayg(7064), 16);
							index.Add(Support.CryptoHelper.ayg(7074), 17);
							index.Add(Support.CryptoHelper.ayg(7096), 18);
							index.Add(Support.CryptoHelper.ayg(7124), 19);
							index.Add(Support.CryptoHelper.ayg(7144), 20);
							index.Add(Support.CryptoHelper.ayg(7174), 21);
							index.Add(Support.CryptoHelper.ayg(7208), 22);
							index.Add(Support.CryptoHelper.ayg(7242), 23);
							index.Add(Support.CryptoHelper.ayg(7266), 24);
							index.Add(Support.CryptoHelper.ayg(7310), 25);
							index.Add(Support.CryptoHelper.ayg(7342), 26);
							index.Add(Support.CryptoHelper.ayg(7380), 27);
							index.Add(Support.CryptoHelper.ayg(7412), 28);
							index.Add(Support.CryptoHelper.ayg(7456), 29);
							index.Add(Support.CryptoHelper.ayg(7488), 30);
							index.Add(Support.CryptoHelper.ayg(7532), 31);
							index.Add(Support.CryptoHelper.ayg(7556), 32);
							index.Add(Support.CryptoHelper.ayg(7592), 33);
							index.Add(Support.CryptoHelper.ayg(7610), 34);
							index.Add(Support.CryptoHelper.ayg(7640), 35);
							index.Add(Support.CryptoHelper.ayg(7664), 36);
							index.Add(Support.CryptoHelper.ayg(7700), 37);
							index.Add(Support.CryptoHelper.ayg(7722), 38);
							index.Add(Support.CryptoHelper.ayg(7756), 39);
							index.Add(Support.CryptoHelper.ayg(7772), 40);
							index.Add(Support.CryptoHelper.ayg(7820), 41);
							index.Add(Support.CryptoHelper.ayg(7874), 42);
							index.Add(Support.CryptoHelper.ayg(7900), 43);
							index.Add(Support.CryptoHelper.ayg(7934), 44);
							index.Add(Support.CryptoHelper.ayg(7982), 45);
							index.Add(Support.CryptoHelper.ayg(8008), 46);
							index.Add(Support.CryptoHelper.ayg(8034), 47);
							index.Add(Support.CryptoHelper.ayg(8072), 48);
							index.Add(Support.CryptoHelper.ayg(8118), 49);
							index.Add(Support.CryptoHelper.ayg(8154), 50);
							index.Add(Support.CryptoHelper.ayg(8184), 51);
							index.Add(Support.CryptoHelper.ayg(8208), 52);
							index.Add(Support.CryptoHelper.ayg(8248), 53);
							index.Add(Support.CryptoHelper.ayg(8288), 54);
							index.Add(Support.CryptoHelper.ayg(8332), 55);
							index.Add(Support.CryptoHelper.ayg(8364), 56);
							index.Add(Support.CryptoHelper.ayg(8402), 57);
							index.Add(Support.CryptoHelper.ayg(8440), 58);
							index.Add(Support.CryptoHelper.ayg(8490), 59);
							index.Add(Support.CryptoHelper.ayg(8548), 60);
							index.Add(Support.CryptoHelper.ayg(8596), 61);
							index.Add(Support.CryptoHelper.ayg(8638), 62);
							index.Add(Support.CryptoHelper.ayg(8674), 63);
							index.Add(Support.CryptoHelper.ayg(8726), 64);
							index.Add(Support.CryptoHelper.ayg(8782), 65);
							index.Add(Support.CryptoHelper.ayg(8834), 66);
							index.Add(Support.CryptoHelper.ayg(8878), 67);
							index.Add(Support.CryptoHelper.ayg(8908), 68);
							index.Add(Support.CryptoHelper.ayg(8952), 69);
							index.Add(Support.CryptoHelper.ayg(8996), 70);
							index.Add(Support.CryptoHelper.ayg(9022), 71);
							keyIndex = index;
						}
						int position;
						if (!keyIndex.TryGetValue(key, out position))
						{
							continue;
						}
						switch (position)
						{
						case 0:
							Flag00 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 1:
							Flag01 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 2:
							DisplayText = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 3:
							FallbackText = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 4:
							UseFallbackText = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 5:
							Flag05 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 6:
							Flag06 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 7:
							Flag07 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 8:
							Flag08 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 9:
							Flag09 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 10:
							Flag10 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 11:
							Flag11 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 12:
							Flag12 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 13:
							Flag13 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 14:
							Flag14 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 15:
							Text15 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 16:
							Flag16 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 17:
							Flag17 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 18:
							Flag18 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 19:
							Flag19 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 20:
							Text20 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 21:
							Flag21 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 22:
							Number22 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 23:
							Text23 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 24:
							Number24 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 25:
							Number25 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 26:
							Flag26 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 27:
							Flag27 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 28:
							Number28 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 29:
							Flag29 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 30:
							ExpiryDate = ParseDate(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 31:
							Flag31 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 32:
							Number32 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 33:
							Flag33 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 34:
							Number34 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 35:
							Flag35 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 36:
							Number36 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 37:
							Flag37 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 38:
							Number38 = ParseInt(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 39:
							RemindLater = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 40:
							Flag40 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 41:
							Flag41 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 42:
							Flag42 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 43:
							ShowExpiryNotice = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 44:
							Flag44 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 45:
							Flag45 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 46:
							Flag46 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 47:
							Flag47 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							recognized = true;
							continue;
						case 48:
							Flag48 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 49:
							Flag49 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 50:
							Flag50 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 51:
							Flag51 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 52:
							Flag52 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 53:
							Flag53 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 54:
							NotifyOnExpiry = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 55:
							Flag55 = ParseBool(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 56:
							Text56 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 57:
							Text57 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 58:
							Text58 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 59:
							Text59 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 60:
							Text60 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 61:
							Text61 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 62:
							Text62 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 63:
							Text63 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 64:
							NoticeText = DecodeText(parts[i * 2 + 1]);
							continue;
						case 65:
							Text65 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 66:
							Text66 = DecodeText(parts[i * 2 + 1]);
							continue;
						case 67:
							Flag67 = ParseBool(parts[i * 2 + 1]);
							continue;
						case 68:
							Number68 = ParseInt(parts[i * 2 + 1]);
							continue;
						case 69:
							Text69 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 70:
							Text70 = DecodeText(parts[i * 2 + 1]);
							recognized = true;
							continue;
						case 71:
						{
							recognized = true;
							string extra = DecodeText(parts[i * 2 + 1]);
							string[] pairs = extra.Split('|');
							for (int j = 0; j < pairs.Length / 2; j++)
							{
								ExtraValues.Add(pairs[j * 2].Replace(Support.CryptoHelper.ayg(9052), Support.CryptoHelper.ayg(4064)), pairs[j * 2 + 1].Replace(Support.CryptoHelper.ayg(9052), Support.CryptoHelper.ayg(4064)));
							}
							continue;
						}
						}
					}
					if (!recognized)
					{
						return false;
					}
					if (Flag27 || Flag29 || Flag31 || Flag33 || Flag35 || Flag37)
					{
						RemindLater = false;
					}
					if (UseFallbackText)
					{
						DisplayText = FallbackText;
					}
				}
				catch
				{
					return false;
				}
				return true;
			}

			internal bool ParseBool(string c)
			{
				if (c == Support.CryptoHelper.ayg(296))
				{
					return true;
				}
				return false;
			}

			internal int ParseInt(string c)
			{
				return Convert.ToInt32(c);
			}

			internal string DecodeText(string c)
			{
				if (c.Length > 0)
				{
					byte[] bytes = Convert.FromBase64String(c);
					return Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
				}
				return "";
			}

			internal DateTime ParseDate(string c)
			{
				string year = c.Substring(0, 4);
				string month = c.Substring(4, 2);
				string day = c.Substring(6, 2);
				string hour = Support.CryptoHelper.ayg(4048);
				string minute = Support.CryptoHelper.ayg(296);
				if (c.Length > 8)
				{
					hour = c.Substring(8, 2);
					minute = c.Substring(10, 2);
				}
				bool isUtc = c.EndsWith(Support.CryptoHelper.ayg(4054));
				if (isUtc)
				{
					return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Utc).ToLocalTime();
				}
				return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0);
			}
		}

		internal class ActivationClient
		{
			private object client;

			public ActivationClient(string c)
			{
				client = new ActivationService(c);
			}

			public byte[] SendActivation(byte[] c)
			{
				return ((ActivationService)client).Activate(c);
			}
		}

		[DesignerCategory("code")]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		[DebuggerStepThrough]
		[WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
		internal class ActivationService : SoapHttpClientProtocol
		{
			private SendOrPostCallback activateCompletedCallback;

			private ActivateCompletedHandler activateCompletedHandler;

			public ActivationService(string c)
			{
				base.Url = c;
			}

			public event ActivateCompletedHandler ActivateCompleted
			{
				add
				{
					activateCompletedHandler = (ActivateCompletedHandler)Delegate.Combine(activateCompletedHandler, value);
				}
				remove
				{
					activateCompletedHandler = (ActivateCompletedHandler)Delegate.Remove(activateCompletedHandler, value);
				}
			}

			[SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			[return: XmlElement(DataType = "base64Binary")]
			public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
			{
				string methodName = Support.CryptoHelper.ayg(9068);
				object[] parameters = new object[1] { license };
				object[] array = Invoke(methodName, parameters);
				return (byte[])array[0];
			}

			public IAsyncResult BeginActivate(byte[] license, AsyncCallback callback, object asyncState)
			{
				return BeginInvoke(Support.CryptoHelper.ayg(9068), new object[1] { license }, callback, asyncState);
			}

			public byte[] EndActivate(IAsyncResult asyncResult)
			{
				object[] array = EndInvoke(asyncResult);
				return (byte[])array[0];
			}

			public void ActivateAsync(byte[] license)
			{
				ActivateAsync(license, null);
			}

			public void ActivateAsync(byte[] license, object userState)
			{
				if (activateCompletedCallback == null)
				{
					activateCompletedCallback = OnActivateOperationCompleted;
				}
				InvokeAsync(Support.CryptoHelper.ayg(9068), new object[1] { license }, activateCompletedCallback, userState);
			}

			private void OnActivateOperationCompleted(object arg)
			{
				if (activateCompletedHandler != null)
				{
					InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
					activateCompletedHandler(this, new ActivateCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
				}
			}

			public void CancelActivate(object userState)
			{
				CancelAsync(userState);
			}
		}

		[GeneratedCode("wsdl", "2.0.50727.42")]
		[DebuggerStepThrough]
		[DesignerCategory("code")]
		internal class ActivateCompletedEventArgs : AsyncCompletedEventArgs
		{
			private object[] results;

			internal ActivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
				: base(exception, cancelled, userState)
			{
				this.results = results;
			}

			public byte[] Result
			{
				get
				{
					RaiseExceptionIfNecessary();
					return (byte[])results[0];
				}
			}
		}

		private class ExpiryTimerHelper
		{
			internal static Timer ExpiryTimer;

			private static bool expiryHandled;

			private static object syncRoot;

			static ExpiryTimerHelper()
			{
				expiryHandled = false;
				syncRoot = new object();
			}

			internal static void OnTimerElapsed(object c)
			{
				lock (syncRoot)
				{
					if (!expiryHandled && ExpiryPending)
					{
						expiryHandled = true;
						EndLicense(true);
						StopTimer();
					}
				}
			}

			public static void StopTimer()
			{
				if (ExpiryTimer != null)
				{
					ExpiryTimer.Dispose();
				}
				ExpiryTimer = null;
			}
		}

		internal class LicenseChecker
		{
			internal static LicenseChecker Instance;

			internal Timer CheckTimer;

			private ulong licenseId;

			private byte[] licenseKey;

			private int checkIntervalSeconds;

			private string serviceUrl;

			private DateTime lastValidated;

			private Guid installationId;

			private int graceDays;

			private LicenseLoader licenseData;

			internal static void HandleExpiry(LicenseLoader c)
			{
				if (c.NotifyOnExpiry)
				{
					string noticeText = c.NoticeText;
					if (c.ShowExpiryNotice)
					{
						if (RestartEnabled)
						{
							RestartTimer.RestartTimer2 = new Timer(new RestartTimer().OnRestartTick, null, RestartDelay, 30000);
						}
						try
						{
							SetWindowEnabled(Process.GetCurrentProcess().MainWindowHandle, false);
						}
						catch
						{
						}
					}
					ShowMessage(noticeText);
				}
				HostContext.Manager.Shutdown();
				if (c.ShowExpiryNotice)
				{
					try
					{
						TerminateProcess(GetCurrentProcessHandle(), 1);
					}
					catch
					{
					}
				}
			}

			public LicenseChecker(ulong licenseId, byte[] licenseKey, Guid installationId, int checkIntervalSeconds, string serviceUrl, int graceDays, LicenseLoader licenseData)
			{
				this.licenseId = licenseId;
				this.licenseKey = licenseKey;
				this.installationId = installationId;
				this.checkIntervalSeconds = checkIntervalSeconds;
				this.serviceUrl = serviceUrl;
				this.graceDays = graceDays;
				this.licenseData = licenseData;
				lastValidated = DateTime.Now;
			}

			public void StopCheckTimer()
			{
				if (CheckTimer != null)
				{
					try
					{
						CheckTimer.Change(-1, -1);
						CheckTimer.Dispose();
						CheckTimer = null;
					}
					catch
					{
					}
				}
				Instance = null;
			}

			internal void SendHeartbeat()
			{
				try
				{
					byte[] array = BitConverter.GetBytes(licenseId);
					RandomNumberGenerator random = RandomNumberGenerator.Create();
					byte[] array2 = new byte[8];
					random.GetBytes(array2);
					byte[] array3 = new byte[33 + licenseKey.Length];
					array3[0] = 2;
					Array.Copy(array, 0, array3, 1, 8);
					Array.Copy(array2, 0, array3, 9, 8);
					Array.Copy(installationId.ToByteArray(), 0, array3, 17, 16);
					Array.Copy(licenseKey, 0, array3, 33, licenseKey.Length);
					byte[] array4 = new ActivationClient(serviceUrl).SendActivation(array3);
					if (array4 != null && array4.Length >= 8)
					{
						byte[] array5 = new byte[0];
						SymmetricAlgorithm symmetricAlgorithm = Support.CryptoHelper.ayd();
						symmetricAlgorithm.Mode = CipherMode.CBC;
						ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(CipherKey, CipherIv);
						MemoryStream memoryStream = new MemoryStream();
						CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
						cryptoStream.Write(array4, 0, array4.Length);
						cryptoStream.FlushFinalBlock();
						array5 = memoryStream.ToArray();
						memoryStream.Close();
						cryptoStream.Close();
						if (array5 != null && array5.Length == 8 && BytesEqual(array5, array2, 0, 0, 8))
						{
							lastValidated = DateTime.Now;
						}
					}
				}
				catch
				{
				}
			}

			internal void CheckLicense(object c)
			{
				if ((DateTime.Now - lastValidated).TotalSeconds > (double)checkIntervalSeconds)
				{
					if (HostContext.Manager.GetLicenseState().IsDeferred)
					{
						HostContext.Manager.GetLicenseState().PendingAction = LicenseActions.LicenseAction.ConnectionLost;
					}
					else
					{
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.HDD)
						{
							HostContext.Manager.GetLicenseState().ApplyToDisk(LicenseActions.LicenseAction.ConnectionLost);
						}
						if (HostContext.Manager.GetLicenseState().GetLocation() == LicenseLocation.LocationKind.ExternalAssembly)
						{
							HostContext.Manager.GetLicenseState().ApplyToAssembly(LicenseActions.LicenseAction.ConnectionLost);
						}
					}
					StopCheckTimer();
					HostContext.Manager.NotifyStateChanged();
					HandleExpiry(licenseData);
					return;
				}
				try
				{
					byte[] array = BitConverter.GetBytes(licenseId);
					RandomNumberGenerator random = RandomNumberGenerator.Create();
					byte[] array2 = new byte[8];
					random.GetBytes(array2);
					byte[] array3 = new byte[33 + licenseKey.Length];
					array3[0] = 1;
					Array.Copy(array, 0, array3, 1, 8);
					Array.Copy(array2, 0, array3, 9, 8);
					Array.Copy(installationId.ToByteArray(), 0, array3, 17, 16);
					Array.Copy(licenseKey, 0, array3, 33, licenseKey.Length);
					ActivationClient client = new ActivationClient(serviceUrl);
					byte[] array4 = client.SendActivation(array3);
					if (array4 != null && array4.Length >= 8)
					{
						byte[] array5 = new byte[0];
						SymmetricAlgorithm symmetricAlgorithm = Support.CryptoHelper.ayd();
						symmetricAlgorithm.Mode = CipherMode.CBC;
						ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(CipherKey, CipherIv);
						MemoryStream memoryStream = new MemoryStream();
						CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
						cryptoStream.Write(array4, 0, array4.Length);
						cryptoStream.FlushFinalBlock();
						array5 = memoryStream.ToArray();
						memoryStream.Close();
						cryptoStream.Close();
						if (array5 != null && array5.Length == 8 && BytesEqual(array5, array2, 0, 0, 8))
						{
							lastValidated = DateTime.Now;
						}
					}
				}
				catch
				{
				}
			}
		}

		internal partial class LicenseSession
		{
			private static Dictionary<string, LicenseSession> sessions;

			internal Timer CheckTimer;

			private ulong licenseId;

			private byte[] licenseKey;

			private int checkIntervalSeconds;

			private string clientName;

			private DateTime lastContact;

			private Guid installationId;

			private int graceDays;

			private ILicenseService channel;

			private LicenseLoader licenseData;

			private ChannelFactory<ILicenseService> channelFactory;

			internal NetTcpBinding Binding;

			internal NetworkCredential Credential;

			internal string ServiceAddress;

			internal string ClientId;

			private bool isConnecting;

			private static void OnExpired(LicenseLoader c)
			{
				LicenseChecker.HandleExpiry(c);
			}

			internal static void CheckAllLicenses()
			{
				lock (sessions)
				{
					foreach (KeyValuePair<string, LicenseSession> item in sessions)
					{
						item.Value.StopHeartbeat();
					}
				}
			}
		}
	}
}
