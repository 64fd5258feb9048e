/*
 * Holds the process-wide application state: config read from the Config text resource, player and
 * activity data, and the message handler. Initialize must run first. It loads the config and
 * creates the message handler only when a game URL is present, and only then reports Initialized.
 * The platform and operator checks, the URLs and the flags all come from that config, and
 * SetAssetUrl, SetGameUrl and SetPortalUrl can replace URLs later. BackToLogin logs out, drops
 * player data, audio and card assets, and reloads the update scene.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class GameApp
    {
        private GameApp()
        {
        }

        /// <summary>
        /// Built once, when the class is first used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly GameApp _instance = new GameApp();
        public static GameApp Instance
        {
            get
            {
                return _instance;
            }
        }

        public static bool IsControllerMenuShowed
        {
            set;
            get;
        }

        bool _Initialized = false;
        public bool Initialized
        {
            get { return _Initialized; }
        }

        PlayerData _SelfData = new PlayerData();
        public PlayerData SelfData
        {
            get { return _SelfData; }
        }

        ActivityData _ActivityData = new ActivityData();
        public ActivityData ActivityData
        {
            get { return _ActivityData; }
        }

        public string Mode
        {
            set;
            get;
        }
        
        /// <summary>
        /// Filled from the config's Flags params by _LoadConfig; CheckFlag and the key properties
        /// at the end read it.
        /// </summary>
        HashSet<string> _Flags = new HashSet<string>();
        public HashSet<string> Flags
        {
            get { return _Flags; }
        }
        public bool CheckFlag(string val)
        {
            return _Flags.Contains(val);
        }

        PlatformKind _Platform = PlatformKind.None;
        public PlatformKind Platform
        {
            get { return _Platform; }
        }
        public bool IsUC
        {
            get { return (_Platform == PlatformKind.UC); }
        }
        public bool IsBaidu
        {
            get { return (_Platform == PlatformKind.Baidu); }
        }
        /// <summary>
        /// True for either of the two platform kinds tested above.
        /// </summary>
        public bool IsCN
        {
            get { return (IsBaidu || IsUC); }
        }
        public bool IsQualeZa
        {
            get { return (_Platform == PlatformKind.QualeZa); }
        }
        public bool IsDorreNix
        {
            get { return (_Platform == PlatformKind.DorreNix); }
        }

        OperatorKind _Operator = OperatorKind.None;
        public OperatorKind Operator
        {
            get { return _Operator; }
        }

        public bool IsOnNet
        {
            get { return (_Operator == OperatorKind.OnNet); }
        }

        public bool IsInterServ
        {
            get { return (_Operator == OperatorKind.InterServ); }
        }

        public bool IsGlobal
        {
            get { return (_Operator == OperatorKind.Global); }
        }

        public bool IsUnityGame
        {
            get { return (_Operator == OperatorKind.UnityGame); }
        }

        public bool IsInterServCN 
        {
            get { return (_Operator == OperatorKind.InterServCN); }
        }

        string _Language = string.Empty;
        public string Language
        {
            // The config's Language takes priority. When it is empty, the language is fetched from
            // ServerInterface on every read.
            get { return string.IsNullOrEmpty(_Language) ? ServerInterface.GetLanguage() : _Language; }
        }

        bool _Debug = false;
        public bool IsDebug
        {
            get { return _Debug; }
        }

        string _AssetsURL = string.Empty;
        public string AssetURL
        {
            get { return _AssetsURL; }
        }
        /// <summary>
        /// Asset bundles count as enabled whenever an asset URL is set, whether by the config or by
        /// SetAssetUrl.
        /// </summary>
        public bool IsAssetBundleEnabled
        {
            get { return (!string.IsNullOrEmpty(_AssetsURL)); }
        }

        string _GameURL = string.Empty;
        public string GameURL
        {
            get { return _GameURL; }
        }

        string _PortalURL = string.Empty;
        public string PortalURL
        {
            get { return _PortalURL; }
        }

        RemoteNotification.Settings _RemoteNotificationSettings = null;
        public RemoteNotification.Settings RemoteNotificationSettings
        {
            get { return _RemoteNotificationSettings; }
            private set { _RemoteNotificationSettings = value; }
        }

        string _FanPageURL = string.Empty;
        public string FanPageURL
        {
            get { return _FanPageURL; }
        }

        string _SuerveyURL = string.Empty;
        public string SurveyURL
        {
            get { return _SuerveyURL; }
        }

        public string ReportIssue
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the iOS major version from the OS string, so "iPhone OS 9.3.2" gives 9. On other
        /// platforms the result stays -1. An unparseable string gives 0, because float.TryParse
        /// sets its output to 0 on failure.
        /// </summary>
        public static float iOSVersion
        {
            get
            {
                float version = -1;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    string strVer = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                    int dot = strVer.IndexOf('.');
                    float.TryParse(dot >= 0 ? strVer.Substring(0, dot) : strVer, out version);
                }
                return version;
            }
        }

        /// <summary>
        /// The prefix is Mode when the VersionPrefixByMode flag is set, otherwise the platform
        /// name, or empty for PlatformKind.None. It is then formatted together with the server
        /// version and build.
        /// </summary>
        public string PlatformVersionBuild
        {
            get
            {
                string pfx = string.Empty;
                if (CheckFlag("VersionPrefixByMode"))
                    pfx = Mode;
                else if (Platform != PlatformKind.None)
                    pfx = Platform.ToString();
                return string.Format(MainUIGeneral.FormatStringL(33), pfx, ServerInterface.Version(), ServerInterface.Build());
            }
        }

        int _DataVersion = 0;
        public int DataVersion
        {
            get { return _DataVersion; }
            // Each assignment also pushes the new data version, along with the server version, to
            // the web service.
            set
            {
                _DataVersion = value;
                WebService.CWebService.SetVersion(ServerInterface.Version(), value.ToString());
            }
        }

        MessageHandler _MsgHandler = null;
        public MessageHandler MsgHandler
        {
            get { return _MsgHandler; }
        }

        public string DataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        string EecryptKey
        {
            // Takes the first 8 characters of the device identifier; Substring throws if the
            // identifier is shorter.
            get { return SystemInfo.deviceUniqueIdentifier.Substring(0, 8); }
        }

        // A Cup of Coffee
        public bool Event_ACupOfCoffee
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before MsgHandler is used. The handler is created only if the config loads and
        /// names a game URL; otherwise MsgHandler stays null and Initialized stays false.
        /// </summary>
        public void Initialize()
        {
            if (_LoadConfig())
            {
                _MsgHandler = new MessageHandler(GameURL);

                WebService.CWebService.DebugParam = IsDebug;

                _Initialized = true;
            }
            else
            {
                Debug.LogError("Failed to load config. Please check your config settings!!!");
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
        }

        /// <summary>
        /// Reads the Config/Config text resource and selects the block named by its Mode value. The
        /// URL, debug, platform, operator, language and notification settings are then filled from
        /// that block. Returns true only when GameUrl is non-empty.
        /// </summary>
        bool _LoadConfig()
        {
            TextAsset configTxt = Resources.Load("Config/Config") as TextAsset;

            GUtConfiguration config = new GUtConfiguration();
            config.AppendString(configTxt.text);

            // Flags are read here, before SelectBlock, and read again after the other settings.
            // Both results are merged into Flags without duplicates.
            List<string> vFlags = config.GetParams("Flags");
            Mode = config.GetExt("Mode", string.Empty);
            config.SelectBlock(Mode);

            _AssetsURL = config.GetExt("AssetsURL", string.Empty);
            if (!string.IsNullOrEmpty(_AssetsURL))
            {
                // Every non-empty asset URL gets "Android/" appended, here and in SetAssetUrl, so
                // configured values are base URLs.
                _AssetsURL += "Android/";
            }
            _PortalURL = config.GetExt("PortalUrl", string.Empty);
            _GameURL = config.GetExt("GameUrl", string.Empty);
            _Debug = config.GetExt("Debug", false);
            _Platform = ParseEnum<PlatformKind>(config.GetExt("Platform", string.Empty), PlatformKind.None);
            _Operator = ParseEnum<OperatorKind>(config.GetExt("Operator", string.Empty), OperatorKind.None);
            _FanPageURL = config.GetExt("FanPageURL", string.Empty);
            _SuerveyURL = config.GetExt("SurveyURL", string.Empty);
            ReportIssue = config.GetExt("ReportIssue", string.Empty);
            _Language = config.GetExt("Language", string.Empty);

            List<string> remoteNotification = config.GetParams("RemoteNotification");
            // The first param is the host and the optional second one is the sender ID. With no
            // params the settings stay null.
            if (remoteNotification.Count >= 1)
            {
                RemoteNotificationSettings = new RemoteNotification.Settings();
                RemoteNotificationSettings.Host = remoteNotification[0];
                RemoteNotificationSettings.SenderID = remoteNotification.Count >= 2 ? remoteNotification[1] : string.Empty;
            }
            vFlags.AddRange(config.GetParams("Flags"));
            foreach (string flag in vFlags)
                if (!Flags.Contains(flag))
                    Flags.Add(flag);

            return (!string.IsNullOrEmpty(_GameURL));
        }

        /// <summary>
        /// Appends "Android/" just as _LoadConfig does, so pass the base URL.
        /// </summary>
        public void SetAssetUrl(string asset_url)
        {
            _AssetsURL = asset_url + "Android/";
        }

        /// <summary>
        /// Also updates the existing handler's BaseURL, so later requests use the new URL without a
        /// new Initialize.
        /// </summary>
        public void SetGameUrl(string game_url)
        {
            _GameURL = game_url;

            if (_MsgHandler != null)
                _MsgHandler.BaseURL = game_url;

            Debug.Log("gameURL : " + _GameURL);
        }

        public void SetPortalUrl(string url) 
        {
            _PortalURL = url;
            Debug.Log("portalURL : " + _PortalURL);
        }

        PlatformKind ParseOperator(string format)
        {
            PlatformKind kind = PlatformKind.None;

            if (!string.IsNullOrEmpty(format))
            {
                try
                {
                    kind = (PlatformKind)System.Enum.Parse(typeof(PlatformKind), format, false);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Failed to parse \"Operator\", " + e.ToString());
                }
            }

            return (kind);
        }

        /// <summary>
        /// Names are matched case-sensitively. Empty input returns defaultValue without a warning;
        /// an unknown name logs a warning and also returns defaultValue. Enum.Parse also accepts
        /// numeric strings, so "3" yields the value 3 even when no member has it.
        /// </summary>
        T ParseEnum<T>(string format, T defaultValue)
        {
            T kind = defaultValue;

            if (!string.IsNullOrEmpty(format))
            {
                try
                {
                    kind = (T)System.Enum.Parse(typeof(T), format, false);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(string.Format("Failed to parse {0}, {1}", format, e.ToString()));
                }
            }

            return (kind);
        }

        public delegate void DownloadVersionCallback(string error);
        /// <summary>
        /// Opens the store page for the configured platform; iOS and any kind not listed do
        /// nothing.
        /// </summary>
        public void ShowAppPage()
        {
            Debug.Log("ShowAppPage");
            switch(Instance.Platform)
            {
                case PlatformKind.iOS:
                    break;
                case PlatformKind.Hami:
                    // This store's daemon is initialized first. A checkUpdate result of 1 opens a
                    // web page, and any other result opens an app-scheme link.
                    CDaemon<HamiMarket>.Instance.Initialize();
                    if (CDaemon<HamiMarket>.Instance.checkUpdate() == 1)
                        Application.OpenURL("http://apps.emome.net/plaza/softIntro.jsp?id=YOUR_HAMI_APP_ID");
                    else
                        Application.OpenURL("hamiapps://details?id=YOUR_HAMI_APP_ID");
                    break;
                case PlatformKind.GooglePlay:
                {
                    AndroidCommonMethod.OpenMarket();
                }
                    break;
                case PlatformKind.Tstore:
                    Application.OpenURL("http://tsto.re/YOUR_TSTORE_APP_ID");
                    break;
                case PlatformKind.UC:
                    Application.OpenURL("http://www.9game.cn/game/detail_YOUR_UC_APP_ID.html");
                    break;
            }
        }

        /// <summary>
        /// Replaces the data objects instead of clearing them, so code still holding the old
        /// PlayerData or ActivityData keeps the old values.
        /// </summary>
        public void ResetData()
        {
            _SelfData = new PlayerData();
            _ActivityData = new ActivityData();
        }

        /// <summary>
        /// Always reloads UpdatePage, even when it is already loaded, unlike the overload without a
        /// message.
        /// </summary>
        public void BackToLogin(string sMsg)
        {

            Debug.Log("BackToLogin sMsg = " + sMsg);
            
            // Logout is skipped until Initialize has succeeded, because MsgHandler is only created
            // there.
            if (Initialized)
            {
                MsgHandler.Logout();
            }
            ResetData();

            // Pending asset loads are cancelled and assets unloaded before the scene switch;
            // GC.Collect then reclaims them.
            ABAssetModel.CancelAll();

            GameAudioManager.StopMusic();
            GameAudioManager.UnloadSoundAssets();
            GameAudioManager.UnloadMusicAssets();
            CardButton.AssetModel.UnloadAllAsset(true);
            System.GC.Collect();

            Application.LoadLevel("UpdatePage");
        }

         public void BackToLogin()
         {
             Debug.Log("BackToLogin");
             if (Initialized)
             {
                 MsgHandler.Logout();
             }
			// When the update scene is already loaded, data and assets are kept and the scene is
			// not reloaded on top of itself; only the logout happens.
			if( Application.loadedLevelName != "UpdatePage" )
			{
				ResetData();

                ABAssetModel.CancelAll();

				GameAudioManager.StopMusic();
				GameAudioManager.UnloadSoundAssets();
				GameAudioManager.UnloadMusicAssets();
                CardButton.AssetModel.UnloadAllAsset(true);
                System.GC.Collect();

                Application.LoadLevel("UpdatePage");
			}
         }

        /// <summary>
        /// V2 keys are the default. The PlayerInitV1 flag switches both this property and
        /// PlayerTrainingDataKey to the older keys.
        /// </summary>
        public string PlayerInitType
        {
            get
            {
                string playerType = "PlayerInitialDataV2";
                if (GameApp.Instance.Flags.Contains("PlayerInitV1"))
                    playerType = "PlayerInitialData";

                return playerType;
            }
        }

        public string PlayerTrainingDataKey
        {
            get
            {
                string key = "PlayerTrainingCardDataV2";
                if (GameApp.Instance.Flags.Contains("PlayerInitV1"))
                    key = "PlayerTrainingCardData";

                return key;
            }
        }
    }
}
