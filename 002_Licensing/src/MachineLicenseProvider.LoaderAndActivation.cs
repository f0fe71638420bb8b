using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using ActivateCompletedEventHandler = App.Licensing.ActivateCompletedHandler;
using LicenseStatus = App.Licensing.LicenseActions.LicenseAction;
using ResourceLocation = App.Licensing.LicenseLocation.LocationKind;

namespace Licensing
{
    internal partial class MachineLicenseProvider : LicenseProvider
    {
        internal partial class KeyHolder
        {
            internal bool ParseLicense(byte[] data)
            {
                try
                {
                    System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    stream.Position = 0L;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(stream.Length - 4L - signature.Length));
                    reader.Close();
                    string text = System.Text.Encoding.Unicode.GetString(body, 0, body.Length);
                    TrustedKeys.Clear();
                    ExtraProperties.Clear();
                    String[] parts = text.Split(new Char[] { '|' });
                    bool recognized = false;
                    for (int i = 0; i < parts.Length / 2; i++)
                    {
                        string key = parts[i * 2];
                        if (key == null)
                        {
                            continue;
                        }
                        if (LookupTables.keywordIndex == null)
                        {
                            int[] keywordIds =
                            {
                                6682, 6726, 6760, 6802, 6830, 6850, 6872, 6894, 6920, 6948,
                                6958, 6968, 6980, 6988, 7012, 7038, 7064, 7074, 7096, 7124,
                                7144, 7174, 7208, 7242, 7266, 7310, 7342, 7380, 7412, 7456,
                                7488, 7532, 7556, 7592, 7610, 7640, 7664, 7700, 7722, 7756,
                                7772, 7820, 7874, 7900, 7934, 7982, 8008, 8034, 8072, 8118,
                                8154, 8184, 8208, 8248, 8288, 8332, 8364, 8402, 8440, 8490,
                                8548, 8596, 8638, 8674, 8726, 8782, 8834, 8878, 8908, 8952,
                                8996, 9022
                            };
                            Dictionary<string, int> index = new Dictionary<string, int>(keywordIds.Length);
                            for (int k = 0; k < keywordIds.Length; k++)
                            {
                                index.Add(bu.CryptoHelpers.LookupString(keywordIds[k]), k);
                            }
                            LookupTables.keywordIndex = index;
                        }
                        int keyIndex;
                        if (!LookupTables.keywordIndex.TryGetValue(key, out keyIndex))
                        {
                            continue;
                        }
                        switch (keyIndex)
                        {
                            case 0:
                                ShowReminder = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 1:
                                RequireNetwork = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 2:
                                Message = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 3:
                                ContactEmail = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 4:
                                AllowCopy = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 5:
                                AllowOffline = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 6:
                                CheckOnStart = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 7:
                                AllowTrial = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 8:
                                EnableLogging = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 9:
                                StrictMode = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 10:
                                AllowRemote = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 11:
                                AutoRenew = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 12:
                                ShowDialog = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 13:
                                ExitOnFail = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 14:
                                IsProtected = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 15:
                                LastError = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 16:
                                ValidateOnly = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 17:
                                UseCache = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 18:
                                RetryOnFail = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 19:
                                Notify = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 20:
                                ServerEndpoint = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 21:
                                SkipValidation = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 22:
                                TrialDays = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 23:
                                DefaultKey = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 24:
                                MaxRetries = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 25:
                                Timeout = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 26:
                                Verbose = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 27:
                                DebugMode = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 28:
                                ReminderDays = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 29:
                                LockDevice = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 30:
                                NextCheck = ParseDate(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 31:
                                Tolerant = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 32:
                                CacheMinutes = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 33:
                                AllowRoaming = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 34:
                                RetryDelay = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 35:
                                ForceOnline = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 36:
                                PollSeconds = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 37:
                                ShowSplash = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 38:
                                MinVersion = ParseInt(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 39:
                                UseSsl = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 40:
                                ReportUsage = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 41:
                                CompressPayload = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 42:
                                VerifySignature = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 43:
                                EncryptStorage = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 44:
                                CheckClock = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 45:
                                AllowReset = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 46:
                                LogEvents = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 47:
                                NotifyExpiry = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 48:
                                AllowExport = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 49:
                                PersistState = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 50:
                                AllowImport = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 51:
                                StrictDevice = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 52:
                                AllowBackup = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 53:
                                AllowTransfer = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 54:
                                RequireActivation = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 55:
                                ShowBanner = ParseBool(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 56:
                                ProductName = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 57:
                                EditionName = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 58:
                                PublicKey = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 59:
                                ServerHost = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 60:
                                ApiPath = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 61:
                                ClientId = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 62:
                                PurchaseUrl = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 63:
                                RenewUrl = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 64:
                                FallbackHost = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 65:
                                Salt = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 66:
                                SupportUrl = DecodeText(parts[i * 2 + 1]);
                                break;
                            case 67:
                                IsEnabled = ParseBool(parts[i * 2 + 1]);
                                break;
                            case 68:
                                HeartbeatSeconds = ParseInt(parts[i * 2 + 1]);
                                break;
                            case 69:
                                Token = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 70:
                                Tag = DecodeText(parts[i * 2 + 1]);
                                recognized = true;
                                break;
                            case 71:
                                recognized = true;
                                string extra = DecodeText(parts[i * 2 + 1]);
                                String[] pairs = extra.Split('|');
                                for (int j = 0; j < pairs.Length / 2; j++)
                                {
                                    ExtraProperties.Add(pairs[j * 2].Replace(bu.CryptoHelpers.LookupString(9052), bu.CryptoHelpers.LookupString(4064)), pairs[j * 2 + 1].Replace(
                                        bu.CryptoHelpers.LookupString(9052), bu.CryptoHelpers.LookupString(4064)));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    if (!recognized)
                    {
                        return false;
                    }
                    if (DebugMode || LockDevice || Tolerant || AllowRoaming || ForceOnline || ShowSplash)
                    {
                        UseSsl = false;
                    }
                    if (AllowCopy)
                    {
                        Message = ContactEmail;
                    }
                }
                catch
                {
                    return false;
                }
                return true;
            }
            internal bool ParseBool(string value)
            {
                if (value == bu.CryptoHelpers.LookupString(296))
                {
                    return true;
                }
                return false;
            }
            internal int ParseInt(string value)
            {
                return Convert.ToInt32(value);
            }
            internal string DecodeText(string value)
            {
                if (value.Length != 0)
                {
                    byte[] bytes = Convert.FromBase64String(value);
                    return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
                }
                return "";
            }
            internal DateTime ParseDate(string value)
            {
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                string hour = bu.CryptoHelpers.LookupString(4048);
                string minute = bu.CryptoHelpers.LookupString(296);
                if (value.Length > 8)
                {
                    hour = value.Substring(8, 2);
                    minute = value.Substring(10, 2);
                }
                bool isUtc = value.EndsWith(bu.CryptoHelpers.LookupString(4054));
                if (isUtc)
                {
                    return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0, DateTimeKind.Utc).ToLocalTime();
                }
                else
                {
                    return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(minute), 0);
                }
            }
            internal static bool AlwaysTrue()
            {
                return true;
            }
            internal static bool AlwaysFalse()
            {
                return false;
            }
        }

        internal class LicenseCipher
        {
            private object serviceProxy;
            public LicenseCipher(string url)
            {
                serviceProxy = new ActivationServiceProxy(url);
            }
            public byte[] Activate2(byte[] request)
            {
                return ((ActivationServiceProxy)serviceProxy).Activate(request);
            }
        }

        [GeneratedCode("wsdl", "2.0.50727.42")]
        [WebServiceBinding(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
        [DebuggerStepThrough]
        [DesignerCategory("code")]
        internal class ActivationServiceProxy : SoapHttpClientProtocol
        {
            private SendOrPostCallback activateCompletedCallback;

            public ActivationServiceProxy(string url)
            {
                this.Url = url;
            }

            public event ActivateCompletedEventHandler ActivateCompleted;

            [SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement(DataType = "base64Binary")]
            public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
            {
                object[] results = this.Invoke(bu.CryptoHelpers.LookupString(9068), new object[] { license });
                return (byte[])results[0];
            }

            public IAsyncResult BeginActivate(byte[] license, AsyncCallback callback, object asyncState)
            {
                return this.BeginInvoke(bu.CryptoHelpers.LookupString(9068), new object[] { license }, callback, asyncState);
            }

            public byte[] EndActivate(IAsyncResult asyncResult)
            {
                object[] results = this.EndInvoke(asyncResult);
                return (byte[])results[0];
            }

            public void ActivateAsync(byte[] license)
            {
                this.ActivateAsync(license, null);
            }

            public void ActivateAsync(byte[] license, object userState)
            {
                if (this.activateCompletedCallback == null)
                {
                    this.activateCompletedCallback = new SendOrPostCallback(this.OnActivateCompleted);
                }
                this.InvokeAsync(bu.CryptoHelpers.LookupString(9068), new object[] { license }, this.activateCompletedCallback, userState);
            }

            private void OnActivateCompleted(object arg)
            {
                ActivateCompletedEventHandler handler = this.ActivateCompleted;
                if (handler != null)
                {
                    InvokeCompletedEventArgs args = (InvokeCompletedEventArgs)arg;
                    handler(this, new ActivateCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
                }
            }

            public void CancelActivate(object userState)
            {
                this.CancelAsync(userState);
            }
        }

        [DebuggerStepThrough]
        [DesignerCategory("code")]
        [GeneratedCode("wsdl", "2.0.50727.42")]
        internal class ActivateCompletedEventArgs : AsyncCompletedEventArgs
        {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                    base(exception, cancelled, userState)
            {
                this.results = results;
            }

            public byte[] Result
            {
                get
                {
                    this.RaiseExceptionIfNecessary();
                    return (byte[])this.results[0];
                }
            }
        }

        private class ExpiryTimerHelper
        {
            internal static System.Threading.Timer ExpiryTimer;
            private static bool handled = false;
            private static object syncRoot = new object();

            internal static void CheckInitialization(object state)
            {
                lock (syncRoot)
                {
                    if (!handled && MachineLicenseProvider.ExpiryPending)
                    {
                        handled = true;
                        MachineLicenseProvider.EndLicense(true);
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

        internal class LeaseHeartbeat
        {
            internal static LeaseHeartbeat current;
            internal System.Threading.Timer heartbeatTimer;
            private ulong licenseId;
            private byte[] payload;
            private int timeoutSeconds;
            private string serverUrl;
            private DateTime lastContact;
            private Guid sessionId;
            private int interval;
            private KeyHolder settings;

            internal static void HeartbeatFailed(KeyHolder keyHolder)
            {
                if (keyHolder.RequireActivation)
                {
                    string message = keyHolder.FallbackHost;
                    if (keyHolder.EncryptStorage)
                    {
                        if (MachineLicenseProvider.RestartOnExit)
                        {
                            TimerCallbackHost.RestartTimer = new System.Threading.Timer(new TimerCallback(new TimerCallbackHost().OnRestartTimerElapsed), null, MachineLicenseProvider.RestartDelay, 30000);
                        }
                        try
                        {
                            MachineLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                        }
                        catch
                        {
                        }
                    }
                    MachineLicenseProvider.ShowMessage(message);
                }
                LicenseHost.Shutdown();
                if (keyHolder.EncryptStorage)
                {
                    try
                    {
                        MachineLicenseProvider.TerminateProcess(MachineLicenseProvider.GetCurrentProcessHandle(), 1);
                    }
                    catch
                    {
                    }
                }
            }

            public LeaseHeartbeat(ulong licenseId, byte[] payload, Guid sessionId, int timeoutSeconds, string serverUrl, int interval, KeyHolder settings)
            {
                this.licenseId = licenseId;
                this.payload = payload;
                this.sessionId = sessionId;
                this.timeoutSeconds = timeoutSeconds;
                this.serverUrl = serverUrl;
                this.interval = interval;
                this.settings = settings;
                lastContact = DateTime.Now;
            }

            public void StopHeartbeat()
            {
                if (heartbeatTimer != null)
                {
                    try
                    {
                        heartbeatTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                        heartbeatTimer.Dispose();
                        heartbeatTimer = null;
                    }
                    catch
                    {
                    }
                }
                current = null;
            }

            internal void SendHeartbeat()
            {
                try
                {
                    byte[] idBytes = BitConverter.GetBytes(licenseId);
                    byte[] challenge = new byte[8];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(challenge);
                    }
                    byte[] request = new byte[33 + payload.Length];
                    request[0] = 2;
                    Array.Copy(idBytes, 0, request, 1, 8);
                    Array.Copy(challenge, 0, request, 9, 8);
                    Array.Copy(sessionId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(payload, 0, request, 33, payload.Length);
                    LicenseCipher cipherClient = new LicenseCipher(serverUrl);
                    byte[] response = cipherClient.Activate2(request);
                    if (response != null && response.Length >= 8)
                    {
                        SymmetricAlgorithm algorithm = bu.CryptoHelpers.CreateCipher();
                        algorithm.Mode = CipherMode.CBC;
                        ICryptoTransform decryptor = algorithm.CreateDecryptor(MachineLicenseProvider.EncryptionKey, MachineLicenseProvider.EncryptionIv);
                        byte[] answer;
                        using (MemoryStream output = new MemoryStream())
                        {
                            CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                            crypto.Write(response, 0, response.Length);
                            crypto.FlushFinalBlock();
                            answer = output.ToArray();
                            crypto.Close();
                        }
                        if (answer != null && answer.Length == 8 && MachineLicenseProvider.CompareBytes(answer, challenge, 0, 0, 8))
                        {
                            lastContact = DateTime.Now;
                        }
                    }
                }
                catch
                {
                }
            }

            internal void CheckHeartbeat(object state)
            {
                if ((DateTime.Now - lastContact).TotalSeconds > timeoutSeconds)
                {
                    if (LicenseHost.GetInstance().IsDeferred)
                    {
                        LicenseHost.GetInstance().PendingAction = LicenseStatus.SessionExpired;
                    }
                    else
                    {
                        if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.Disk)
                        {
                            LicenseHost.GetInstance().SaveStatusToDisk(LicenseStatus.SessionExpired);
                        }
                        if (LicenseHost.GetInstance().GetStorageLocation() == ResourceLocation.ExternalAssembly)
                        {
                            LicenseHost.GetInstance().SaveStatusToAssembly(LicenseStatus.SessionExpired);
                        }
                    }
                    StopHeartbeat();
                    LicenseHost.NotifyConnectionLost();
                    HeartbeatFailed(settings);
                    return;
                }
                try
                {
                    byte[] idBytes = BitConverter.GetBytes(licenseId);
                    byte[] challenge = new byte[8];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(challenge);
                    }
                    byte[] request = new byte[33 + payload.Length];
                    request[0] = 1;
                    Array.Copy(idBytes, 0, request, 1, 8);
                    Array.Copy(challenge, 0, request, 9, 8);
                    Array.Copy(sessionId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(payload, 0, request, 33, payload.Length);
                    LicenseCipher cipherClient = new LicenseCipher(serverUrl);
                    byte[] response = cipherClient.Activate2(request);
                    if (response != null && response.Length >= 8)
                    {
                        SymmetricAlgorithm algorithm = bu.CryptoHelpers.CreateCipher();
                        algorithm.Mode = CipherMode.CBC;
                        ICryptoTransform decryptor = algorithm.CreateDecryptor(MachineLicenseProvider.EncryptionKey, MachineLicenseProvider.EncryptionIv);
                        byte[] answer;
                        using (MemoryStream output = new MemoryStream())
                        {
                            CryptoStream crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                            crypto.Write(response, 0, response.Length);
                            crypto.FlushFinalBlock();
                            answer = output.ToArray();
                            crypto.Close();
                        }
                        if (answer != null && answer.Length == 8 && MachineLicenseProvider.CompareBytes(answer, challenge, 0, 0, 8))
                        {
                            lastContact = DateTime.Now;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        internal partial class LeaseSession
        {
            private static Dictionary<string, LeaseSession> ActiveSessions;
            internal System.Threading.Timer HeartbeatTimer;
            private ulong licenseId;
            private byte[] payload;
            private int timeoutSeconds;
            private string deviceName;
            private DateTime lastAckTime;
            private Guid installationId;
            private int intervalSeconds;
            private IPayloadTransformService channel;
            private KeyHolder settings;
            private ChannelFactory<IPayloadTransformService> channelFactory;
            internal NetTcpBinding TcpBinding;
            internal NetworkCredential Credentials;
            internal string ServiceUrl;
            internal string SessionId;
            private bool disposed;

            private static void NotifyHeartbeatFailed(KeyHolder keyHolder)
            {
                LeaseHeartbeat.HeartbeatFailed(keyHolder);
            }

            internal static void StopAll()
            {
                lock (ActiveSessions)
                {
                    foreach (KeyValuePair<string, LeaseSession> entry in ActiveSessions)
                    {
                        entry.Value.StopHeartbeat();
                    }
                }
            }

            internal static void Close2(string sessionKey)
            {
                lock (ActiveSessions)
                {
                    if (ActiveSessions.ContainsKey(sessionKey))
                    {
                        ActiveSessions[sessionKey].StopHeartbeat();
                    }
                }
            }
        }
    }
}
