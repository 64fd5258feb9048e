using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Net;
using UnityEngine;
using MiniJSON;
using GLib;
using WebProtocol;
using Game;
using Debug = UnityEngine.Debug;

namespace WebService
{
    public class CWebService
    {
        private static Dictionary<string, string> urls = new Dictionary<string, string>()
        {
            {"Local", "http://localhost:8080/"},
            {"Dev", "http://192.168.200.54:45410/"},
            {"QA", "http://192.168.200.54:45411/"},
            {"ExternalDev", "http://203.0.113.10:37410/mw/"},
            {"ExternalQA", "http://203.0.113.10:37410/mw_qa/"},
            {"ExternalRelease", "http://203.0.113.10:37410/mw_release/"},
            {"Publish", "http://publish.example:45412/"}
        };

        public static Type HttpImpType = typeof(CHttpImp_WWW);

		private static string m_sBaseURL = urls["ExternalDev"];

        private static string _portalUrl = null;

        public static string portalUrl 
        { 
            get 
            { 
                return !string.IsNullOrEmpty(_portalUrl) ? _portalUrl : GameApp.Instance.PortalURL; 
            } 
        }

        public enum Option
        {
            None,
            Portal,
            Normal,
        }

        public enum eEvent
        {
            AuthFail,
            VersionRequired,
        }

        public delegate void EventHandler(eEvent e, object o);
        public static event EventHandler eventHandler;

        private static System.Version m_versionClient = new System.Version(ServerInterface.Version());
        private static System.Version m_versionRequired = new System.Version("1.0.0.0");

        public static string BaseURL 
        { 
            get 
            { 
                return m_sBaseURL; 
            }
            set 
            { 
                m_sBaseURL = value;
                CommandLine.commandHandler += CommandHandler;
            }
        }
        public static string versionRequired { get { return m_versionRequired.ToString(4); } }
        public static string clientVersionRequired { get { return m_versionClient.ToString(4); } }

        public static bool isNewVersionRequired { get { return m_versionClient < m_versionRequired; } }

        private static string m_sToken = string.Empty;
        public static Action m_fnAlertInternetRequired = () =>
        {
			Debug.Log("Internet required");
        };
        public static Action m_fnAlertVersionRequired = () =>
        {
			Debug.Log("Version " + versionRequired + " requiered");
        };

        private static long m_tLastSyncedServerTime = 0;
        private static long m_tLastSyncedTimeCount = 0;

        private static readonly Stopwatch m_stopwatch = Stopwatch.StartNew();

        public static bool isTimeSynced { get { return m_tLastSyncedServerTime > 0; } }
        public static DateTime serverTime { get { return tServerTime.TimeStampToUniversalTime(); } }
        public static long tServerTime { get { return timeCount - m_tLastSyncedTimeCount + m_tLastSyncedServerTime; } }
        private static long timeCount { get { return (long)m_stopwatch.Elapsed.TotalSeconds; } }

#if UNITY_WEBPLAYER || UNITY_WEBGL
		private static bool m_DebugParam = true;
#else
        private static bool m_DebugParam = false;
#endif
        public static bool DebugParam
        {
            get { return m_DebugParam; }
            set { m_DebugParam = value; }
        }

        private static byte[] m_httpEncryptHeader = { 0x00, 0x00, 0x00, 0x00, };
        private static byte[] m_httpEncryptBody = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, };

        public static void SetVersion(string sAppVersion, string sDataVersion)
        {
            var versionApp = new System.Version(sAppVersion);
            m_versionClient = new System.Version(string.Format("{0}.{1}", versionApp.ToString(3), sDataVersion));
            Debug.Log("New m_versionClient " + clientVersionRequired);
        }

        private static string OS
        {
            get
            {
                return "android";
            }
        }

        public static void Request(string sAction, object postData, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            Request(sAction, Json.Serialize(ObjectHelper.ObjectToDictionary(postData)), fnCallback, userData);
        }

        public static void Request(string sAction, string guid, object postData, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            Request(sAction, guid, Json.Serialize(ObjectHelper.ObjectToDictionary(postData)), fnCallback, userData);
        }

        public static void Request(string sAction, string guid, Dictionary<string, string> post, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            Request(sAction, guid, Json.Serialize(post), fnCallback, userData);
        }

        public static void Request(string sAction, string guid, Dictionary<string, object> post, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            Request(sAction, guid, Json.Serialize(post), fnCallback, userData);
        }

        public static void Request(string sAction, Dictionary<string, object> post, Action<CWebServiceResult> fnCallback = null, params object[] userData)
        {
            Request(sAction, Json.Serialize(post), fnCallback, userData);
        }

        //qid = guid
        public static void Request(string sAction, string guid, string postJson, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            if (!_Pretest(fnCallback, userData)) return;

            var bPortal = false;

            if (userData != null)
            {
                foreach (var o in userData)
                {
                    if (o is CWebService.Option && (Option)o == CWebService.Option.Portal)
                    {
                        bPortal = true;
                        break;
                    }
                }
            }
            string sUrl = string.Format("{0}{1}", bPortal ? portalUrl : BaseURL, sAction);

            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Set("CLIENT_VERISON", clientVersionRequired);
            headers.Set("AUTH_TOKEN", m_sToken);
            headers.Set("CLIENT_OS", OS);

            if (DebugParam)
            {
                //Debug
                Dictionary<string, object> sendPost = new Dictionary<string, object>();
                sendPost.Add("params", postJson);
                sendPost.Add("qid", guid);

                WebProtocol.CHttp.Request(HttpImpType, sUrl, sendPost, "POST", "isbr", true, (resp) =>
                {
                    _SyncServerInfo(resp);
                    _OnResponse(new CWebServiceResult(resp.respText, resp.error, userData), fnCallback);
                }, null, headers);

            }
            else
            {
                //Release
                var a = Encoding.UTF8.GetBytes(postJson);
                EncryptPostData(ref a);

                Dictionary<string, object> sendPost = new Dictionary<string, object>();
                sendPost.Add("byte_data", Encoding.UTF8.GetString(a));
                sendPost.Add("qid", guid);
                WebProtocol.CHttp.Request(HttpImpType, sUrl, sendPost, "POST", "isbr", true, (resp) =>
                {
                    _SyncServerInfo(resp);
                    _OnResponse(new CWebServiceResult(resp.respText, resp.error, userData), fnCallback);
                }, null, headers
                    );
            }
        }

        //nonqid
        public static void Request(string sAction, string postJson, Action<CWebServiceResult> fnCallback = null, params object[] userData)
        {
            if (!_Pretest(fnCallback, userData)) return;

            var bPortal = false;

            if (userData != null)
            {
                foreach (var o in userData)
                {
                    if (o is CWebService.Option && (Option)o == CWebService.Option.Portal)
                    {
                        bPortal = true;
                        break;
                    }
                }
            }

            string sUrl = string.Format("{0}{1}", bPortal ? portalUrl : BaseURL, sAction);

            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Set("CLIENT_VERISON", clientVersionRequired);
            headers.Set("AUTH_TOKEN", m_sToken);
            headers.Set("CLIENT_OS", OS);

            if (DebugParam)
            {
                //Debug
                Dictionary<string, object> sendPost = new Dictionary<string, object>();
                sendPost.Add("params", postJson);

                WebProtocol.CHttp.Request(HttpImpType, sUrl, sendPost, "POST", "isbr", true, (resp) =>
                {
                    _SyncServerInfo(resp);
                    _OnResponse(new CWebServiceResult(resp.respText, resp.error, userData), fnCallback);
                }, null, headers);

            }
            else
            {
                //Release
                var a = Encoding.UTF8.GetBytes(postJson);
                EncryptPostData(ref a);

                Dictionary<string, object> sendPost = new Dictionary<string, object>();
                sendPost.Add("byte_data", Encoding.UTF8.GetString(a));
                WebProtocol.CHttp.Request(HttpImpType, sUrl, sendPost, "POST", "isbr", true, (resp) =>
                {
                    _SyncServerInfo(resp);
                    _OnResponse(new CWebServiceResult(resp.respText, resp.error, userData), fnCallback);
                }, null, headers
                    );
            }
        }

        //nonqid and connectwindow
        public static void RequestWithConnectUI(string sAction, string postJson, bool bConnect, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            RequestWithConnectUI(sAction, postJson, bConnect, true, fnCallback, userData);
        }

        public static void RequestWithConnectUI(string sAction, string postJson, bool bConnect, bool bReconnect, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
        }
		#region webprotocol 
        private static bool _Pretest(Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            if (!CWebCommon.IsConnectedToInternet)
            {
                _OnResponse(new CWebServiceResult(string.Empty, "Disconnected from internet", userData), fnCallback);
                return false;
            }

            return true;
        }

        private static void _OnResponse(CWebServiceResult result, Action<CWebServiceResult> fnCallback)
        {
            if (fnCallback != null) fnCallback(result);

            if (result.jsonValue.Get<bool>("AuthFail"))
            {
                if (eventHandler != null) eventHandler(eEvent.AuthFail, "AuthFail");
            }

            try
            {
                var strVersion = result.jsonValue.Get<string>("VersionRequired");
                if (!string.IsNullOrEmpty(strVersion))
                {
                    m_versionRequired = new System.Version(strVersion);
                    if (isNewVersionRequired)
                    {
                        if (eventHandler != null) eventHandler(eEvent.VersionRequired, versionRequired);
                    }
                }
            }
            catch (Exception e)
            {
                if (e is System.ArgumentException ||
                    e is System.ArgumentNullException ||
                    e is System.ArgumentOutOfRangeException ||
                    e is System.FormatException ||
                    e is System.OverflowException)
                {
                    Debug.Log(e.Message);
                }
                else
                {
                    throw;
                }
            }
        }

        public static bool CheckVersion() { return CheckVersion(true); }

        public static bool CheckVersion(bool bAlert)
        {
            if (bAlert)
            {
                if (!CWebCommon.IsConnectedToInternet)
                {
                    m_fnAlertInternetRequired();
                }
                else if (isNewVersionRequired)
                {
                    m_fnAlertVersionRequired();
                }
            }
            return !isNewVersionRequired && CWebCommon.IsConnectedToInternet;
        }

        private static void _SyncServerInfo(CHttpImp resp)
        {
            // sync server time
            string sTime = string.Empty;
            if (!resp.respHeaders.TryGetValue("Date", out sTime))
                resp.respHeaders.TryGetValue("DATE", out sTime);

            if (!string.IsNullOrEmpty(sTime))
            {
                m_tLastSyncedServerTime = DateTime.Parse(sTime).DateTimeToTimeStamp();
                m_tLastSyncedTimeCount = timeCount;
            }

            // get token
            if (resp.respHeaders.ContainsKey("TOKEN"))
            {
                m_sToken = resp.respHeaders["TOKEN"];
            }
        }
		#endregion 

        private static void _Encrypt(byte[] bData, int istart, int iend, byte[] encrypt, int iidx)
        {
            while (istart < iend)
            {
                bData[istart] ^= encrypt[iidx];
                ++iidx;
                ++istart;
                if (iidx >= encrypt.Length)
                {
                    iidx = 0;
                }
            }
        }

        private static string _HexString(byte[] bdata)
        {
            string str = string.Empty;
            if (bdata != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bdata.Length; i++)
                {
                    sb.Append(bdata[i].ToString("X2"));
                }
                str = sb.ToString();
            }
            return str;
        }

        public static void EncryptPostData(ref byte[] postData)
        {
            int startIndex = 18;
            int servLen = postData.Length;
            byte[] temp = new byte[servLen + startIndex];
            Array.Copy(postData, 0, temp, startIndex, servLen);

            int iidx = new System.Random().Next(m_httpEncryptBody.Length);
            temp[0] = (byte)(iidx & 0xFF);
            temp[1] = (byte)(iidx >> 8);
            _Encrypt(temp, startIndex, temp.Length, m_httpEncryptBody, iidx);

            var md5 = System.Security.Cryptography.MD5.Create();
            var hash = md5.ComputeHash(temp, startIndex, temp.Length - startIndex);
            Array.Copy(hash, 0, temp, 2, 16);

            _Encrypt(temp, 0, startIndex, m_httpEncryptHeader, 0);

            Array.Resize(ref postData, temp.Length);
            Array.Copy(temp, postData, temp.Length);

            var postStr = _HexString(postData);
            postData = System.Text.Encoding.ASCII.GetBytes(postStr);
        }

        public static bool CommandHandler(string[] command)
        {
            var cmd = command[0].ToLower();
            if (cmd == "webinfo")
            {
                Debug.Log(
                    string.Format("Portal URL: {0}\nWeb Service URL: {1}\nServer Time: {2}",
                    portalUrl,
                    m_sBaseURL, isTimeSynced ? serverTime.ToString() : "N/A")
                );
            }
            else if (cmd == "switchweb")
            {
                if (command.Length == 2 && urls.ContainsKey(command[1]))
                {
                    Debug.Log(
                        string.Format("Web Service URL: {0}",
                        m_sBaseURL = urls[command[1]])
                    );
                }
                else
                {
                    Debug.Log(
                        string.Format("Usage: SwitchWeb [{0}]",
                            string.Join(" | ", urls.Keys.ToArray())
                        )
                    );
                }
            }
            else if (cmd == "setweburl" || cmd == "setweb")
            {
                if (command.Length == 2)
                {
                    Debug.Log(
                        string.Format("Web Service URL: {0}",
                        m_sBaseURL = command[1])
                    );
                }
                else
                {
                    Debug.Log("Usage: SetWebURL [URL]");
                }
            }
            else if (cmd == "setportal")
            {
                if (command.Length == 2)
                {
                    Debug.Log(
                        string.Format("Portal URL: {0}",
                        _portalUrl = command[1])
                    );
                }
                else
                {
                    Debug.Log("Usage: SetPortal [URL]");
                }
            }
            else if (cmd == "webdebug" || cmd == "webtest")
            {
                Debug.Log(
                    string.Format("web debug {0}",
                    (CHttpImp.debug = !CHttpImp.debug) ? "on" : "off")
                );
            }
            else if (cmd == "request" || cmd == "req")
            {
                if (command.Length >= 2)
                {
                    Request(
                        command[1],
                        command.Length > 2 ? command[2] : string.Empty,
                        result =>
                        {
                            Debug.Log(result);
                        });
                }
                else
                {
                    Debug.Log("Usage: reqeust <urlEndPoint> <postJson>");
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
