/*
 * Runs the game's login page, in which Show picks a login method and each method authenticates
 * with the login service. On success, OnLoggedIn either opens the server entry page in portal mode
 * or queries the player directly. Portal mode continues through SelectGameServer and
 * LoginGameServer, which end in the same player query. OnPlayerEnter sends a new player to name
 * input or fires the twenty preload requests built by SetupTasks, and OnTaskDone enters the main
 * scene when all succeed or offers a retry if any failed. ProceedLogin must run before any login
 * so that taskMap exists. The #define keeps calls to the UNITY_ANDROID-conditional methods
 * compiled into this file.
 */
#define UNITY_ANDROID
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using WebService;
using WebProtocol;
using Game;

public class LoginPage : UIPageManager.UIPage
{
	#region property
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the page component wakes and
	/// after it is destroyed.
	/// </summary>
	static public LoginPage Instance { get; private set; }
	
	/// <summary>
	/// One entry of the server list, built by DeserializeServerList from the login response; name
	/// and option are stored raw and localized on each read.
	/// </summary>
	public class ServerInfo
	{
		public enum Status
		{
			New = 0,
			Low = 1,
			Normal = 2,
			High = 3
		}

		public int id { get; private set; }
		public int group { get; private set; }
		public string url { get; private set; }
		private string _name;
		/// <summary>
		/// _name is parsed as JSON and the value under the current language key is returned; an
		/// empty string result falls back to the raw _name text.
		/// </summary>
		public string name { get { var text = GetText(_name); return string.Empty == text ? _name : text; } }
		public Status status { get; private set; }
		private string _option;
		/// <summary>
		/// Unlike name there is no fallback, so the result is whatever GetText returns for the
		/// current language key.
		/// </summary>
		public string option { get { return GetText(_option); } }

		public ServerInfo(int id, int group, string name, string url, Status status, string option)
		{
			this.id = id;
			this.group = group;
			this.url = url;
			_name = name;
			this.status = status;
			_option = option;
		}
		
		public override string ToString()
		{
			// Doubled braces are literal braces in string.Format, so this yields a JSON-like
			// object; name and option go through their localizing getters.
			return string.Format("{{\"id\":\"{0}\", \"group\":\"{1}\", \"name\":\"{2}\", \"url\":\"{3}\", \"status\":\"{4}\", \"option\":\"{5}\"}}", id, group, name, url, status, option);
		}

		/// <summary>
		/// Treats the stored text as a JSON object keyed by language and looks up CommonData.lang
		/// as a string key.
		/// </summary>
		private string GetText(string json)
		{
			var data = CJsonValue.Parse(json);
			return data.Get<string>(CommonData.lang.ToString());
		}
	}

	/// <summary>
	/// Shared by all instances; replaced wholesale by every successful pelvoNo or game auth and
	/// read by SelectGameServer to validate ids and supply a fallback URL.
	/// </summary>
	static public Dictionary<int, ServerInfo> serverList = new Dictionary<int, ServerInfo>();
	static public void DeserializeServerList(object json)
	{
		// Accepts an already parsed CJsonValue, a JSON string, or any other object, which is
		// wrapped as is.
		var serverData = json is CJsonValue ? json as CJsonValue : json is string ? new CJsonValue(json as string) : new CJsonValue(json);

		// Cleared first, so a response whose list is empty leaves no servers at all.
		serverList.Clear();
		foreach (var i in serverData.GetList())
		{
			var data = i as Dictionary<string, object>;
			// Each entry is parsed on its own: a missing key throws KeyNotFoundException from the
			// dictionary indexer, a non-dictionary entry gives a null data, and either failure is
			// logged and only that entry is skipped.
			try
			{
				var id = Convert.ToInt32(data["server_id"]);
				// Indexer assignment, so a repeated server_id replaces the earlier entry instead
				// of throwing.
				serverList
					[id] = new ServerInfo(id,
					                      Convert.ToInt32(data["group"]),
					                      data["name"].ToString(),
					                      data["url"].ToString(),
					                      (ServerInfo.Status)Convert.ToInt32(data["status"]),
					                      data["option"] != null ? data["option"].ToString() : string.Empty);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	public static int portalAccountId { get; private set; }
	/// <summary>
	/// Portal mode is switched on by a "PortalLogin" flag in GameApp and decides both the web
	/// service option and what OnLoggedIn does.
	/// </summary>
	public static bool portalLogin { get { return GameApp.Instance.Flags.Contains("PortalLogin"); } }
	public static CWebService.Option webServiceOption { get { return portalLogin ? CWebService.Option.Portal : CWebService.Option.Normal; } }
	#endregion

	#region implimetation
	public override string Name { get { return "LoginPage"; } }
	/// <summary>
	/// Only valid after Show has created panel; before that panel is null.
	/// </summary>
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
	/// <summary>
	/// Persists the player's chosen login kind across runs under the PlayerPrefs key
	/// "OnNetLoginKind"; the getter uses Enum.Parse, which throws if the stored text is not a
	/// LoginKind name.
	/// </summary>
	private LoginKind UserLoginKind
	{
		get { return (LoginKind)Enum.Parse(typeof(LoginKind), PlayerPrefs.GetString("OnNetLoginKind", LoginKind.Undefined.ToString())); }
		set { PlayerPrefs.SetString("OnNetLoginKind", value.ToString()); }
	}

	/// <summary>
	/// Field initializers run before this body, so mobilePlatforms already exists; the list decides
	/// whether pelvoNoAuthByCode opens an in-app web view or the external browser.
	/// </summary>
	public LoginPage()
	{
		mobilePlatforms.Add(RuntimePlatform.Android);
		mobilePlatforms.Add(RuntimePlatform.IPhonePlayer);
	}

	private void Awake()
	{
		Instance = this;
		CalculateWebViewRect();
	}

	/// <summary>
	/// Conditional attributes keep calls only where UNITY_ANDROID or UNITY_IPHONE is defined; the
	/// #define above makes the call in Awake always compile here.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_ANDROID"),System.Diagnostics.Conditional("UNITY_IPHONE")]
	private void CalculateWebViewRect()
	{
		// Overwrites the 960x640 default with the full screen size, so the centering offsets below
		// work out to zero: for a 1920x1080 screen, x = (1920 - 1920) / 2 = 0.
		webViewSize = new Vector2(Screen.width, Screen.height);
		webViewRect = new Rect((Screen.width - webViewSize.x) / 2, (Screen.height - webViewSize.y) / 2, webViewSize.x, webViewSize.y);
	}

	private void Start()
	{
		// Routes message handler errors to the callbacks of this page; OnTaskDone turns it off
		// after a successful preload and OnDestroy turns it off otherwise.
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;

		ITapjoyAD.Initialize();
	}

	private void OnDestroy()
	{
		// Both are checked because GameApp may already be torn down when this page is destroyed.
		if (GameApp.Instance != null && GameApp.Instance.MsgHandler != null) GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
		MRelease.ClearAllObjectPoint(this);
		Instance = null;
	}

	public override void Show(UIPageManager.UIPage topPage)
	{
		// A page that is already showing keeps its contents, so a second Show does nothing.
		if (contents != null) return;
		
		// The panel is created only once under the top page's panel and reused; contents is
		// rebuilt on each Show after Hide cleared it.
		if (panel == null)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "LoginPagePanel";
			panel.AddComponent<UIPanel>();
		}

		contents = NGUITools.AddChild(panel);
		contents.name = "LoginPagePanelContents";
		contents.transform.localPosition = Vector3.zero;
		SetupUIWidget();
		
		// An explicit login kind from UpdatePage wins; otherwise the CN server on iOS reuses the
		// saved choice or asks the player, and every other case uses pelvoNo login.
		switch (UpdatePage.Instance.SpecificLogin)
		{
			case LoginKind.Inner:
				ProceedLogin(InnerLogin);
				break;
			case LoginKind.Guest:
				ProceedLogin(GuestLogin);
				break;
			case LoginKind.FB:
				ProceedLogin(FBLogin);
				break;
			case LoginKind.pelvoNo:
				ProceedLogin(pelvoNoLogin);
				break;
			default:
				if (GameApp.Instance.IsInterServCN && GameApp.Instance.Platform == PlatformKind.iOS)
				{
					switch (UserLoginKind)
					{
						case LoginKind.Guest:
							ProceedLogin(GuestLogin);
							break;
						case LoginKind.Weibo:
							ProceedLogin(WeiboLogin);
							break;
						default:
							AskLoginKind_CN();
							break;
					}
				}
				else if (GameApp.Instance.IsInterServ)
				{
					ProceedLogin(pelvoNoLogin);
					
				}
				else
				{
					ProceedLogin(pelvoNoLogin);
				}
				break;
		}
	}

	public override void Hide()
	{
		// Destroying panel immediately also removes contents, its child, before CleanUp drops the
		// references so that the next Show builds everything again.
		DestroyWebView();
		if (panel != null) DestroyImmediate(panel);
		CleanUp();
	}

	public override void Initialize(UIPageManager manager)
	{ this.manager = manager; }
	#endregion

	#region operation

	#region UI
	/// <summary>
	/// Only drops references; it does not destroy anything, so callers must destroy the objects
	/// first, as Hide does.
	/// </summary>
	private void CleanUp()
	{
		panel = null;
		contents = null;
		webViewBG = null;
	}

	private void FakeHiding()
	{
		DestroyWebView();
		Destroy(contents);
	}

	GameObject panel;
	GameObject contents;
	/// <summary>
	/// The loading label hangs under UpdatePage's state label parent rather than this page's panel,
	/// so Hide does not destroy it.
	/// </summary>
	private void SetupUIWidget()
	{
		var parent = UpdatePage.Instance.GetStateLabelParent();
		var bottomLeft = NGUITools.AddChild(parent);
		bottomLeft.name = "BottomLeft";
		var anchor = bottomLeft.AddComponent<UIAnchor>();
		anchor.side = UIAnchor.Side.BottomLeft;
		// Offsets are fractions of the screen, so the anchor sits 8% in from the left and 5% up
		// from the bottom.
		anchor.relativeOffset = new Vector2(0.08f, 0.05f);

		loadingLabel = (NGUITools.AddChild(bottomLeft, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject)).GetComponent<UILabel>();
		loadingLabel.transform.localScale = new Vector3(26f, 26f, 1f);
		loadingLabel.pivot = UIWidget.Pivot.Left;
		loadingLabel.transform.localPosition = new Vector3(0f, 0f, -1f);
		NGUITools.SetActive(loadingLabel.gameObject, false);
	}

	private void ShowLoadingText(bool show)
	{
		if (show)
		{ 
			// activeSelf guards against starting a second animation coroutine, or stopping one
			// that is not running.
			if (!loadingLabel.gameObject.activeSelf)
			{
				NGUITools.SetActive(loadingLabel.gameObject, true);
				// Started by name so the StopCoroutine by name below can stop it; Unity stops only
				// coroutines started by string this way.
				StartCoroutine("StartLoadingLabel");
			}
		}
		else
		{
			if (loadingLabel.gameObject.activeSelf)
			{
				NGUITools.SetActive(loadingLabel.gameObject, false);
				StopCoroutine("StartLoadingLabel");
			}
		}
	}

	private IEnumerator StartLoadingLabel()
	{
		var text = CommonData.Instance.TranslatedLocalString(13);
		string dots = "....";
		int count = 0;
		while (true)
		{
			loadingLabel.text = text;
			// count % 4 cycles 0,1,2,3, so the label shows the text with no dot, then 1, 2 and 3
			// dots, one step every 0.3 s, or a full cycle every 1.2 s; the fourth dot is never
			// used.
			if (count % 4 > 0)
				loadingLabel.text += dots.Substring(0, count % 4);
			count++;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	/// <summary>
	/// Every login path is entered here so that taskMap is rebuilt fresh before any authentication
	/// can reach OnPlayerEnter and WorkAllTasks.
	/// </summary>
	private void ProceedLogin(Action loginFunction)
	{
		SetupTasks();
		
		ShowLoadingText(true);
		loginFunction();
	}
	#endregion

	#region DL
	private void _PelvoNoSDKLogin()
	{
		// The success callback is assigned before DoLogin so that a result reported during the
		// call is not missed; the SDK's code is then exchanged by pelvoNoAuthByCode.
		CDaemon<PelvoNoMediator>.Instance.OnLoginSuccess = pelvoNoAuthByCode;
		CDaemon<PelvoNoMediator>.Instance.DoLogin();
	}
	#endregion

	#region pelvoNo
	private void pelvoNoLogin()
	{
		_PelvoNoSDKLogin();
	}

	/// <summary>
	/// Fetches a relogin URL and its parameters from the login service, then sends them with the
	/// given key to that URL and reports valid, code and msg to the callback.
	/// </summary>
	private void pelvoNoAuthByKey(string key, Action<bool, string, string> callback)
	{
		UpdatePage.Instance.ShowLoadingBox("login/pelvoNoUrl");
		CWebService.Request("login/pelvoNoUrl", Guid.NewGuid().ToString(), new packet.CAuthISByLogin(), result =>
		{
			UpdatePage.Instance.RemoveLoadingBox("login/pelvoNoUrl");
			if (!result.IsError)
			{
				var errorCode = 0;
				if (CheckVersion(result, out errorCode))
				{
					var json = result.jsonValue.GetMap();
					// Falls back to urlRelogin when the response carries no url; the url entry is
					// then removed so only the remaining fields plus key go out as the GET
					// parameters.
					var url = json.ContainsKey("url") ? json["url"] as string : urlRelogin;
					json.Remove("url");
					json.Add("key", key);

					UpdatePage.Instance.ShowLoadingBox("login/relogin");
					CHttp.Request
					(
						typeof(CHttpImp_WWW),
						url,
						json,
						"GET",
						"isbr",
						true,
						(resp) =>
						{
							UpdatePage.Instance.RemoveLoadingBox("login/relogin");
							// A transport error leaves valid false and code and msg empty, so the
							// callback always receives a result from this inner request.
							var rslt = new CWebServiceResult(resp.respText, resp.error);
							var valid = false;
							var code = string.Empty;
							var msg = string.Empty;
							if (!rslt.IsError)
							{
								valid = rslt.jsonValue.Get<bool>("valid");
								code = rslt.jsonValue.Get<string>("code", string.Empty);
								msg = rslt.jsonValue.Get<string>("msg", string.Empty);
							}
							callback(valid, code, msg);
						}
					);
				}
				else
				{ 
					// On a version rejection the callback is not invoked; HandleVersionUpdate's
					// dialog takes over the flow.
					HandleVersionUpdate(errorCode == 6);
				}
			}
			else
			{
				callback(false, string.Empty, "failed to get url");
			}
		},
		webServiceOption);
	}

	/// <summary>
	/// Exchanges a pelvoNo login code for a game session; when the server reports no result it
	/// opens the auth page, and the code obtained there comes back into this same method, so it
	/// repeats until the server accepts.
	/// </summary>
	private void pelvoNoAuthByCode(string code)
	{
		var action = "login/login";
		UpdatePage.Instance.ShowLoadingBox(action);
		var CN_authproc = string.Empty;
		// Only IsGlobal selects the "_UN" procedure; InterServ and every other case send the "_TW"
		// one.
		if(GameApp.Instance.IsGlobal){
			CN_authproc = "PelvoNoSDKLogin_UN";
		}else if(GameApp.Instance.IsInterServ){
			CN_authproc = "PelvoNoSDKLogin_TW";
		}else{
			CN_authproc = "PelvoNoSDKLogin_TW";
		}

		// A random 32-hex-digit password is created once when pelvoNo has none, and then reused
		// for later requests and the auth URL query.
		if (string.IsNullOrEmpty(pelvoNo.Password))
		{
			pelvoNo.Password = Guid.NewGuid().ToString("N");
		}
		// Cleared before the request so that a failed login does not leave the previous account id
		// for LoginGameServer.
		portalAccountId = 0;
		CWebService.Request(action,
		                    Guid.NewGuid().ToString(),
		                    new packet.CAuth(2, CN_authproc, pelvoNo.Password, code),
		                    result =>
		{
			UpdatePage.Instance.RemoveLoadingBox(action);
			var errorCode = 0;
			// The checks run in this order, so a network error is reported before any version,
			// frozen-account or result field is read.
			if (result.IsError)
			{
				LoginErrorDialog(ErrorKind.Network, () => pelvoNoLogin(), () => BackToStartPage());
			}
			else if (!CheckVersion(result, out errorCode))
			{
				HandleVersionUpdate(errorCode == 6);
			}
			else if (IsFreezed(result))
			{
				HandleFreezedUser();
			}
			else if (result.jsonValue.Get<bool>("result"))
			{
				var uid = result.jsonValue.Get<string>("pelvono_uid");
				var key = result.jsonValue.Get<string>("pelvono_key");
				// The username is the uid with a fixed account suffix appended; the same username
				// is sent as a query parameter if the auth page is needed later.
				pelvoNo.Username = uid + "@portal.example";
				pelvoNo.UID = uid;
				pelvoNo.Key = key;

				pelvoNo.BindType = result.jsonValue.Get<bool>("isbind") ? pelvoNo.BindState.Linked : pelvoNo.BindState.Independent;
				portalAccountId = result.jsonValue.Get<int>("account_id");
				DeserializeServerList(result.jsonValue.Get("server_list"));

				var now = result.jsonValue.Get<string>("now");
				var utcOffset = result.jsonValue.Get<int>("utcOffset");
				// utcOffset is read but only the "now" string goes to SetupServerTime.
				SetupServerTime(now);
				
				OnLoggedIn();

            }
            else
            {
                // Uses the server's authURL when given, otherwise urlLogin with
                // pelvoNo.Redirect_Uri appended, since urlLogin ends with an open redirect_uri
                // parameter.
                var authUrl = result.jsonValue.Get<string>("authURL", urlLogin + pelvoNo.Redirect_Uri);
                Dictionary<string, object> query = new Dictionary<string, object> { {"username", pelvoNo.Username}, {"password", pelvoNo.Password} };
                if (mobilePlatforms.Contains(Application.platform))
                {
                    query.Add("state", "mobile");
                    // Joined with '&', so the base URL is expected to already have a query; state
                    // tells the auth page whether a mobile web view or an editor browser made the
                    // request.
                    authUrl = authUrl + "&" + CWebCommon.BuildQueryString(query);
                    OpenUrl_WebView(authUrl);
                }
                else
                {
                    query.Add("state", "editor");
                    authUrl = authUrl + "&" + CWebCommon.BuildQueryString(query);
                    OpenUrl_Browser(authUrl);
                }
			}
		},
		webServiceOption);
	}

	/// <summary>
	/// Compiled only where UNITY_EDITOR is defined; elsewhere the call in pelvoNoAuthByCode is
	/// removed.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void OpenUrl_Browser(string authURL)
	{
		var msgBoxDesc = "請登入iSGame，複製Code到剪貼簿後，按下\"登入\"進入遊戲";
		// The player logs in in the browser and copies the code; the dialog button then reads the
		// system clipboard through TextEditor.Paste and submits that text as the code.
		UpdatePage.Instance.ShowDialog("提示", msgBoxDesc, "登入", () =>
		{
			var clipboard = new TextEditor();
			clipboard.Paste();
			pelvoNoAuthByCode(clipboard.content.text);
		}, UIWidget.Pivot.TopLeft);
		Application.OpenURL(authURL);
	}

	[System.Diagnostics.Conditional("UNITY_ANDROID"),System.Diagnostics.Conditional("UNITY_IPHONE")]
	private void OpenUrl_WebView(string authURL)
	{
		// Any previous web view is removed first so only one is open at a time.
		DestroyWebView();
		if (!CWebCommon.IsConnectedToInternet)
		{ 
			LoginErrorDialog(ErrorKind.Network, () => OpenUrl_WebView(authURL), () => BackToStartPage());
			return;
		}

		// The web view's callback string is treated as the login code, and the view is destroyed
		// once it has been submitted.
		webView = WebViewObject.OpenWebView(webViewRect, authURL, (str) =>
		{
			pelvoNoAuthByCode(str);
			DestroyWebView();
		});

		// Starts hidden and without a close button; PAGESTARTED below decides visibility per page.
		webView.SetVisibility(false);
		webView.EnableCloseButton(false);
		webView.eventHandler += (eve, str) =>
		{
			// When a page from the fixed portal host finishes loading, the auth URL is loaded
			// again.
			if (eve == WebViewObject.webEvent.LOADED && new Uri(str).Host == "www.portal.example")
			{
				webView.LoadURL(authURL);
			}
			else if (eve == WebViewObject.webEvent.PAGESTARTED)
			{
				// The view is shown only while the page host differs from the redirect_uri host,
				// so the redirect page that carries the code is never shown.
				var visibility = new Uri(str).Host != new Uri(CWebCommon.GetUrlQueryValue(authURL, "redirect_uri")).Host;
				webView.SetVisibility(visibility);
				webView.EnableCloseButton(false);
			}
			else if (eve == WebViewObject.webEvent.PAGEERROR)
			{
				LoginErrorDialog(ErrorKind.Network, () =>
				{
					DestroyWebView();
					// The retry repeats the login kind UpdatePage asked for, with pelvoNo as the
					// fallback.
					if (UpdatePage.Instance.SpecificLogin == LoginKind.Inner)
					{
						ProceedLogin(InnerLogin);
					}
					else if (UpdatePage.Instance.SpecificLogin == LoginKind.Guest)
					{
						ProceedLogin(GuestLogin);
					}
					else
					{
						ProceedLogin(pelvoNoLogin);
					}
				}, () => BackToStartPage());
			}
			else if (eve == WebViewObject.webEvent.CLOSED)
			{
				BackToStartPage();
			}
		};
	}
	
	/// <summary>
	/// Compiled only under UNITY_ANDROID; maps the Escape key to the given callback through a
	/// UIKeyListener added to the web view's object.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	private void EscapeWebViewTo(Action callback)
	{
		var wvKeyListener = ((Component)webView).gameObject.AddComponent<UIKeyListener>();
		wvKeyListener.keyCode = KeyCode.Escape;
		wvKeyListener.callback = (ev) => { if (ev == "click") callback(); };
	}
    	
	/// <summary>
	/// Safe to call repeatedly: each object is destroyed only if still set and then cleared, and
	/// the fade-out in TweenWebView relies on this.
	/// </summary>
	private void DestroyWebView()
	{
		if (webView != null)
		{
			Destroy(webView.gameObject);
			webView = null;
		}
		
		if (webViewBG != null)
		{
			Destroy(webViewBG);
			webViewBG = null;
		}
	}
	
	/// <summary>
	/// Fades the web view and its background over 0.3 s; each tween destroys itself when done, and
	/// on fade-out both tweens call DestroyWebView, whose null checks make the second call do
	/// nothing.
	/// </summary>
	private void TweenWebView(bool fadeIn)
	{
		if (fadeIn)
		{
			UITweener.OnFinished callback = (tween) => { Destroy(tween); };
			var tweenAlpha = TweenAlpha.Begin(webView.gameObject, 0.3f, 1f);
			tweenAlpha.from = 0f;
			tweenAlpha.onFinished = callback;
			tweenAlpha = TweenAlpha.Begin(webViewBG, 0.3f, 1f);
			tweenAlpha.from = 0f;
			tweenAlpha.onFinished = callback;
		}
		else
		{
			UITweener.OnFinished callback = (tween) => { Destroy(tween); DestroyWebView(); };
			var tweenAlpha = TweenAlpha.Begin(webView.gameObject, 0.3f, 0f);
			tweenAlpha.from = 1f;
			tweenAlpha.onFinished = callback;
			tweenAlpha = TweenAlpha.Begin(webViewBG, 0.3f, 0f);
			tweenAlpha.from = 1f;
			tweenAlpha.onFinished = callback;
		}
	}
	
	/// <summary>
	/// Development login with credentials stored in PlayerPrefs; a refusal offers only the way
	/// back, while any other failure offers a retry.
	/// </summary>
	private void InnerLogin()
	{
		// Cookies are cleared before every game auth so no earlier session is sent along.
		CWebCommon.ClearCookies();
		
		var username = PlayerPrefs.GetString("Username_Dev");
		var password = PlayerPrefs.GetString("Password_Dev");
		AuthByGame(username, password, string.Empty, LoginKind.Inner, (result, msg) =>
		{
			if (result == AuthKind.Authed)
			{
				OnLoggedIn();
			}
			else if (result == AuthKind.Refused)
			{
				LoginErrorDialog(ErrorKind.InnerAuth, () => BackToStartPage());
			}
			else
			{
				LoginErrorDialog(ErrorKind.Network, () => InnerLogin(), () => BackToStartPage());
			}
		});
	}
	
	private void GuestLogin()
	{
		UpdatePage.Instance.ShowTipInfo(true);
		UpdatePage.Instance.ShowLoadingState(true);
		CWebCommon.ClearCookies();

		var username = PlayerPrefs.GetString("Username_Guest");
		// A guest name is generated once as a 32-hex-digit GUID and stored, so the same guest
		// account is reused on later runs.
		if (string.IsNullOrEmpty(username))
		{
			username = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("Username_Guest", username);
		}
		var password = PlayerPrefs.GetString("Password_Guest", string.Empty);
		AuthByGame(username, password, string.Empty, LoginKind.Guest, (result, msg) =>
		{
			if (result == AuthKind.Authed)
			{
				// The guest choice is saved only when none was stored yet, so an earlier Weibo or
				// FB choice is kept.
				if ((GameApp.Instance.IsOnNet || GameApp.Instance.IsCN) && UserLoginKind == LoginKind.Undefined)
				{
					UserLoginKind = LoginKind.Guest;
				}
				else if (GameApp.Instance.IsInterServCN && UserLoginKind == LoginKind.Undefined)
				{
					UserLoginKind = LoginKind.Guest;

				}
				OnLoggedIn();
			}
			else if (result == AuthKind.ConnFailed)
			{
				LoginErrorDialog(ErrorKind.Common, () => GuestLogin(), () => BackToStartPage());
			}
			else
			{
				LoginErrorDialog(ErrorKind.Network, () => GuestLogin(), () => BackToStartPage());
			}
		});
	}
		
	/// <summary>
	/// Sends the login request for the given kind and reports Authed, Refused or ConnFailed; on a
	/// version or frozen-account rejection the callback is never invoked and the dialogs from
	/// HandleVersionUpdate or HandleFreezedUser take over.
	/// </summary>
	private void AuthByGame(string username, string password, string userData, LoginKind kind, Action<AuthKind, string> callback)
	{
		// Cleared before each auth; on success it is set from account_id for later use by
		// LoginGameServer.
		portalAccountId = 0;
		UpdatePage.Instance.ShowLoadingBox("login/login");
		CWebService.Request("login/login", Guid.NewGuid().ToString(), new packet.CAuth((int)kind, username, password, userData), result =>
		{
			UpdatePage.Instance.RemoveLoadingBox("login/login");
			var errorCode = 0;
			if (result.IsError)
			{
				Debug.LogError("AuthByGame Error: " + result.Error);
				callback.Invoke(AuthKind.ConnFailed, result.Error);
			}
			else if (!CheckVersion(result, out errorCode))
			{
				HandleVersionUpdate(errorCode == 6);
			}
			else if (IsFreezed(result))
			{
				HandleFreezedUser();
			}
			else
			{
				// A missing result field counts as a refusal.
				var success = result.jsonValue.Get<bool>("result", false);
				var msg = result.jsonValue.Get<string>("msg", string.Empty);
				if (success)
				{
					portalAccountId = result.jsonValue.Get<int>("account_id");
					DeserializeServerList(result.jsonValue.Get("server_list"));

					var now = result.jsonValue.Get<string>("now");
					SetupServerTime(now);
				}
				else
				{
					Debug.LogError("AuthByGame Error: " + msg);
				}

				callback.Invoke(success ? AuthKind.Authed : AuthKind.Refused, msg);
			}
		},
		webServiceOption);
	}

	/// <summary>
	/// On a parse failure the error is logged and ServerTime is still initialized with the default
	/// DateTimeOffset.
	/// </summary>
	private void SetupServerTime(string time_string)
	{
		DateTimeOffset time;
		if (!DateTimeOffset.TryParse(time_string, out time))
		{
			Debug.LogError("Failed to parse server time!!!! " + time_string);
		}
		
		ServerTime.Initialize(time);
		Debug.Log("Server Now : " + ServerTime.Now);
		Debug.Log("Client Now : " + ClientTime.Now);
	}
	
	/// <summary>
	/// Offers FB login first; the other button opens a second dialog offering guest or FB.
	/// </summary>
	private void AskLoginKind_OnNet()
	{
		var title = CommonData.Instance.TranslatedString(5002201);
		var descFB = CommonData.Instance.TranslatedString(5002202);
		var btnFB = CommonData.Instance.TranslatedString(5002203);
		SelectLoginDialog.Show(contents, title, descFB, () => ProceedLogin(FBLogin), btnFB, () =>
		{
			var anther = CommonData.Instance.TranslatedString(5000031);
			var descGuest = CommonData.Instance.TranslatedString(5002205);
			var btnGuest = CommonData.Instance.TranslatedString(5002203);
			var btnFB_ = CommonData.Instance.TranslatedString(5002204);
			var msgBox = UpdatePage.Instance.ShowDialog(anther, descGuest, btnGuest, () => ProceedLogin(GuestLogin), btnFB_, () => ProceedLogin(FBLogin), UIWidget.Pivot.TopLeft);
			var pos = msgBox.infomationLabel.transform.localPosition;
			// The information label is moved to y = 71 so the longer description fits the dialog.
			pos.y = 71f;
			msgBox.infomationLabel.transform.localPosition = pos;
		});
		
		UpdatePage.Instance.ShowTipInfo(false);
		UpdatePage.Instance.ShowLoadingState(false);
	}
	
	private void AskLoginKind_CN()
	{
		var title = CommonData.Instance.TranslatedString(5002201);
		// btnLabels, callbacks and tips are matched by index: entry 0 is Weibo, entry 1 opens a
		// dialog confirming guest login.
		var btnLabels = new string[]
		{
			CommonData.Instance.TranslatedString(5002207),
			CommonData.Instance.TranslatedString(5002203)
		};
		Action[] callbacks = new Action[]
		{
			() => ProceedLogin(WeiboLogin),
			() =>
			{
				var anther = CommonData.Instance.TranslatedString(5000031);
				var descGuest = CommonData.Instance.TranslatedString(5002208);
				var btnGuest = CommonData.Instance.TranslatedString(5002203);
				var btnWeibo = CommonData.Instance.TranslatedString(5002207);
				var msgBox = UpdatePage.Instance.ShowDialog(anther, descGuest, btnGuest, () => ProceedLogin(GuestLogin), btnWeibo, () => ProceedLogin(WeiboLogin), UIWidget.Pivot.TopLeft);
				var pos = msgBox.infomationLabel.transform.localPosition;
				pos.y = 71f;
				msgBox.infomationLabel.transform.localPosition = pos;
			}
		};
		string[] tips = new string[]{"weibo_login01", string.Empty};
		
		var selectPage = SelectLoginDialog_CN.Show(contents, title, btnLabels, callbacks, tips);
		// Shifts the selection content 75 units down.
		selectPage.Content.transform.localPosition = new Vector3(0f, -75f, 0f);
		UpdatePage.Instance.ShowTipInfo(false);
		UpdatePage.Instance.ShowLoadingState(false);
	}
	#endregion

	#region FB
	/// <summary>
	/// Only turns on the tip and loading indicators; the authentication itself is in _FBLogin.
	/// </summary>
	private void FBLogin()
	{
		UpdatePage.Instance.ShowTipInfo(true);
		UpdatePage.Instance.ShowLoadingState(true);
	}

	/// <summary>
	/// Runs only when both id and token are non-empty: the id goes as the username and the token as
	/// userData, with an empty password.
	/// </summary>
	private void _FBLogin(string userId, string accessToken)
	{
		if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(accessToken))
		{
			CWebCommon.ClearCookies();

			AuthByGame(userId, string.Empty, accessToken, LoginKind.FB, (result, msg) =>
			{
				if (result == AuthKind.Authed)
				{
					// The FB choice is saved only on the OnNet server and only when none is stored
					// yet.
					if (GameApp.Instance.IsOnNet && UserLoginKind == LoginKind.Undefined)
					{
						UserLoginKind = LoginKind.FB;
					}
					OnLoggedIn();
				}
				else if (result == AuthKind.ConnFailed)
				{
					LoginErrorDialog(ErrorKind.Network, () => FBLogin(), () => BackToStartPage());
				}
				else
				{
					LoginErrorDialog(ErrorKind.Common, () => FBLogin(), () => BackToStartPage());
				}
			});
		}
	}
	#endregion

	#region UC
	/// <summary>
	/// Starts the UC SDK login and assigns the success and failure handlers.
	/// </summary>
	private void UCLogin()
	{
		CDaemon<UCMediator>.Instance.Login();
		CDaemon<UCMediator>.Instance.OnUCLoginSucceed = _UCLogin;
		CDaemon<UCMediator>.Instance.OnUCLoginFail = _UCLoginFail;
	}
	
	private void _UCLogin(string sSid)
	{
		// An empty sid restarts the SDK login instead of authenticating.
		if (!string.IsNullOrEmpty(sSid))
		{
			Debug.Log("UC Sid received");
			
			CWebCommon.ClearCookies();

			// The UC mode is sent as the username and the sid as userData.
			AuthByGame(CDaemon<UCMediator>.Instance.mode, string.Empty, sSid, LoginKind.UC, (result, msg) =>
			{
				if (result == AuthKind.Authed)
				{
					OnLoggedIn();
				}
				else if (result == AuthKind.ConnFailed)
				{
					LoginErrorDialog(ErrorKind.Network, () => UCLogin(), () => BackToStartPage());
				}
				else
				{
					LoginErrorDialog(ErrorKind.Common, () => UCLogin(), () => BackToStartPage());
				}
			});
		}
		else
		{
			UCLogin();
		}
	}
	
	private void _UCLoginFail(string msg)
	{
		// An empty message is taken as the player cancelling and returns to the start page without
		// a dialog.
		if (string.IsNullOrEmpty(msg))
		{
			BackToStartPage();
		}
		else
		{
			var title = CommonData.Instance.TranslatedString(5000031);
			var confirm = CommonData.Instance.TranslatedString(5002113);
			UpdatePage.Instance.ShowDialog(title, msg, confirm, () => BackToStartPage(), UIWidget.Pivot.TopLeft);
		}
	}
	#endregion

	#region Baidu
	private void BaiduLogin()
	{
		CDaemon<BDMediator>.Instance.Initialize();
		CDaemon<BDMediator>.Instance.Login();

		CDaemon<BDMediator>.Instance.OnBDLoginSucceed = _OnBDLogin;
		CDaemon<BDMediator>.Instance.OnBDLoginFail = _OnBDLoginFail;
		// A login change reported by the SDK sends the whole game back to login through GameApp.
		CDaemon<BDMediator>.Instance.OnBDLoginChange = GameApp.Instance.BackToLogin;
		Debug.Log("BaiduLogin Initialize");
	}

	private void _OnBDLogin(string sSid)
	{
		Debug.Log("Login Page._OnBDLogin");
		if (!string.IsNullOrEmpty(sSid))
		{
			Debug.Log("Login Page._OnBDLogin : BD login msg received");

			CWebCommon.ClearCookies();
			
			// The Baidu mode is sent as the username and the sid as userData.
			AuthByGame(CDaemon<BDMediator>.Instance.mode, string.Empty, sSid, LoginKind.Baidu, (result, msg) =>
			{
				Debug.Log("Login Page._OnBDLogin : BD login result = " + result);
				if (result == AuthKind.Authed)
				{
					OnLoggedIn();
				}
				else if (result == AuthKind.ConnFailed)
				{
					LoginErrorDialog(ErrorKind.Network, () => BaiduLogin(), () => BackToStartPage());
				}
				else
				{
					LoginErrorDialog(ErrorKind.Common, () => BaiduLogin(), () => BackToStartPage());
				}
			});
		}
		else
		{
			BaiduLogin();
		}
	}
	
	private void _OnBDLoginFail(string msg)
	{
		Debug.Log("Login Page._OnBDLoginFail");
		// An empty message is treated as a cancel and returns to the start page; any other message
		// offers a retry.
		if (string.IsNullOrEmpty(msg))
		{
			Debug.Log("Login Page._OnBDLoginFail : cancel");
			BackToStartPage();
		}
		else
		{
			Debug.Log("Login Page._OnBDLoginFail : someerror");
			LoginErrorDialog(ErrorKind.Common, () => BaiduLogin(), () => BackToStartPage());
		}
	}
	#endregion

	#region Weibo
	private void WeiboLogin()
	{
		UpdatePage.Instance.ShowTipInfo(true);
		UpdatePage.Instance.ShowLoadingState(true);
		// The Weibo token is sent as the password, not as userData as in the FB and UC paths.
		CDaemon<WeiBoMediator>.Instance.Login((eventResult) =>
		{
			if (eventResult.m_Result == WeiBoMediator.Result.OK)
			{
				CWebCommon.ClearCookies();
				var userId = CDaemon<WeiBoMediator>.Instance.uid;
				var accessToken = CDaemon<WeiBoMediator>.Instance.token;
				AuthByGame(userId, accessToken, string.Empty, LoginKind.Weibo, (result, msg) =>
				{
					if (result == AuthKind.Authed)
					{
						// Unlike the guest and FB paths, the Weibo choice is saved on every
						// successful login.
						UserLoginKind = LoginKind.Weibo;
						OnLoggedIn();
					}
					else if (result == AuthKind.ConnFailed)
					{
						LoginErrorDialog(ErrorKind.Common, () => WeiboLogin(), () => BackToStartPage());
					}
					else
					{
						LoginErrorDialog(ErrorKind.Network, () => WeiboLogin(), () => BackToStartPage());
					}
				});
			}
			else
			{
				// A failed Weibo SDK login shows retry and back buttons instead of authenticating.
				UIMessageBox.Show(PagePanel, MainUIGeneral.FormatStringL(14), MainUIGeneral.FormatStringL(32),
				                  MainUIGeneral.FormatStringL(8), () => WeiboLogin(),
				                  MainUIGeneral.FormatStringL(9), () => BackToStartPage());
			}
		});
	}
	#endregion
	
	#region SKIP
	/// <summary>
	/// Handles the GetPlayer response sent by QueryPlayerData: an error shows a dialog, a missing
	/// player goes to name input, and an existing player starts the preload tasks.
	/// </summary>
	private void OnPlayerEnter(WebMsg _msg)
	{
		Debug.Log("Player Enter");
		var msg = _msg as GetPlayerMsg;
		if (msg.ErrorCode != ErrorCode.Success)
		{
			switch (_msg.ErrorCode)
			{
				case ErrorCode.Network:
					// Only network errors retry the query itself; Version and DataVersion map to
					// the two forms of the version dialog.
					LoginErrorDialog(ErrorKind.Network, () => QueryPlayerData(), () => BackToStartPage());
					break;
				case ErrorCode.Version:
					HandleVersionUpdate(false);
					break;
				case ErrorCode.DataVersion:
					HandleVersionUpdate(true);
					break;
				case ErrorCode.Session:
					LoginErrorDialog(CommonData.Instance.TranslatedString(5000073), () => BackToStartPage());
					break;
				default:
					LoginErrorDialog(CommonData.Instance.TranslatedString(5000075), () => BackToStartPage());
					break;
			}
		}
		else if (!msg.m_Exists)
		{	
			// Unless the SkipTraining flag is set, the tutorial is started from its first step.
			if (!GameApp.Instance.CheckFlag("SkipTraining"))
			{
				UpdatePage.Instance.StepRecord = CourseManager.StartStep;
			}
			UpdatePage.Instance.PageManager.PushPage("UIPlayerNameInput");
		}
		else
		{
			SetUserData_UC();
			
			// The user id handed to the ad SDK is Base64 of a small JSON object with the server
			// URL and account id, encoded with Encoding.Default, so the bytes depend on the
			// platform code page.
			var data = new Dictionary<string, string>();
			data["server"] = MessageHandler.Instance.BaseURL;
			data["snuid"] = GameApp.Instance.SelfData.AccountID;
			var jsonString = Json.Serialize(data);
			var encodeUserId = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(jsonString));
			ITapjoyAD.SetUserID(encodeUserId);
			Igaworks.setUserId(GameApp.Instance.SelfData.AccountID);

			// Written once, on the first login of an existing player, and kept afterwards.
			if (!UserSaves.HasKey("FirstPlayDateTime"))
				UserSaves.SetString("FirstPlayDateTime", ServerTime.Now.ToString());
			
			// The preload requests start only after the player's data has been loaded.
			WorkAllTasks();
		}
	}

	/// <summary>
	/// Does nothing unless the game runs the UC build; it then reports the logged-in role to the UC
	/// SDK.
	/// </summary>
	private static void SetUserData_UC()
	{
		if (GameApp.Instance.IsUC)
		{
			var extendData = new JSONObject();
			extendData.AddField("roldId", GameApp.Instance.SelfData.AccountID);
			extendData.AddField("roleName", GameApp.Instance.SelfData.Name);
			extendData.AddField("roleLevel", GameApp.Instance.SelfData.Level.ToString());
			extendData.AddField("zoneId", 1);
			extendData.AddField("zoneName", string.Empty);
			CDaemon<UCMediator>.Instance.SubmitExtendData("loginGameRole", extendData.ToString());
			Debug.Log("UC Extend data : " + extendData.print());
		}
	}
	
	private void BackToStartPage()
	{
		ShowLoadingText(false);
		UpdatePage.Instance.PageManager.PopPagesTo(2);
	}
	
	/// <summary>
	/// Builds one task per preload request; each key must equal the ActionUrl of that request's
	/// response message exactly, because OnTaskDone looks tasks up by it and an unknown key throws
	/// KeyNotFoundException.
	/// </summary>
	private void SetupTasks()
	{
		var msgHandler = GameApp.Instance.MsgHandler;
		taskMap = new Dictionary<string, Task>
		{
			{"player/getCardAlbum", new Task(msgHandler.GetCardAlbum, OnTaskDone)},
			{"player/getCardGroup", new Task(msgHandler.GetCardGroup, OnTaskDone)},
			{"activity/getEvents", new Task(msgHandler.GetActivityEvents, OnTaskDone)},
			{"contact/contactList", new Task(msgHandler.GetContactList, OnTaskDone)},
			{"player/getlevelRecords", new Task(msgHandler.GetLevelRecord, OnTaskDone)},
			{"player/getInstance", new Task(msgHandler.GetInstance, OnTaskDone)},
			{"card/newbieGachaRecord", new Task(msgHandler.GetNewbieGachaRecord, OnTaskDone)},
			{"mail/inbox", new Task(msgHandler.GetPersonalInbox, OnTaskDone)},
			{"promo/getActivityReward", new Task(msgHandler.GetActivityReward, OnTaskDone)},
			{"bulletin/getBulletins", new Task(msgHandler.GetBulletins, OnTaskDone)},
			{"activity/getactivityRecords", new Task(msgHandler.GetActivityRecord, OnTaskDone)},
			{"store/getEvents", new Task(msgHandler.GetStoreEvents, OnTaskDone)},
			{"store/gatPrepaidEvent", new Task(msgHandler.GetPrepaidEvents, OnTaskDone)},
			{"store/getPrepaidRecord", new Task(msgHandler.GetPrepaidEventRecords, OnTaskDone)},
			{"player/getSettings", new Task(msgHandler.GetSettings, OnTaskDone)},
			{"pvp/getTodayPVPEvent", new Task(msgHandler.GetPVPEvents, OnTaskDone)},
			{"pvp/getEventRecord", new Task(msgHandler.GetPVPEventRecords, OnTaskDone)},
			{"player/getCardReiki", new Task(msgHandler.GetCardReiki, OnTaskDone)},
			{"activity/getActivityPurchases", new Task(msgHandler.GetActivityPurchases, OnTaskDone)},
			{"promo/getOnlineEvent", new Task(msgHandler.GetOnlineEvent, OnTaskDone)},
		};
	}
	
	/// <summary>
	/// All requests are sent at once, so the responses can reach OnTaskDone in any order.
	/// </summary>
	private void WorkAllTasks()
	{
		foreach (var task in taskMap.Values)
		{
			task.Work();
		}
	}
	
	private void ResetAllTasks()
	{
		foreach (var task in taskMap.Values)
		{
			task.Status = Task.StatusKind.Undefined;
		}
	}

	/// <summary>
	/// Returns true only when no task is still Undefined, and then sets error if any task failed;
	/// for 19 succeeded and 1 failed it returns true with error true, while an early return false
	/// may leave error incomplete, and callers then ignore it.
	/// </summary>
	private bool CheckAllTasks(ref bool error)
	{
		error = false;
		var succeed = true;
		foreach (var task in taskMap.Values)
		{
			if (task.Status == Task.StatusKind.Undefined)
			{
				succeed = false;
				break;
			}
			else if (task.Status == Task.StatusKind.Failed)
			{
				error = true;
			}
		}

		return succeed;
	}
	
	private void OnTaskDone(WebMsg msg)
	{
		// The response's action URL selects the task, so each request is counted once per round.
		taskMap[msg.ActionUrl].Status = msg.ErrorCode == ErrorCode.Success ? Task.StatusKind.Succeeded : Task.StatusKind.Failed;
		
		var error = false;
		if (!CheckAllTasks(ref error)) return;
		
		if (error)
		{
			// Statuses are reset and the game data cleared before the retry, which goes through
			// OnLoggedIn and OnPlayerEnter to WorkAllTasks again with the same task map.
			ResetAllTasks();
			GameApp.Instance.ResetData();
			UpdatePage.Instance.ShowLoginFailMsgBox(()=>OnLoggedIn(),()=>BackToStartPage());
		}
		else
		{
			taskMap.Clear();
			// taskMap is dropped after success, so a new login has to pass through ProceedLogin
			// again to rebuild it.
			taskMap = null;
			GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
			DayPassPage.ResetCurrentDay();
			GameApp.Instance.ActivityData.BulletinsDirty = true;
			UpdatePage.Instance.EnterMainScene();
		}
	}
	#endregion

	#endregion

	#region Multiple Server
	private void QueryPlayerData()
	{
		// The listener is assigned before GetPlayer so that the response reaches OnPlayerEnter.
		GameApp.Instance.MsgHandler.Listener.OnPlayerEnter = OnPlayerEnter;
		GameApp.Instance.MsgHandler.GetPlayer(0);
	}

	private void OnLoggedIn()
	{
		if (portalLogin)
		{
			Debug.Log("====== On Logged In Portal Server =====");
			UpdatePage.Instance.PageManager.PushPage("ServerEnterPage");
		}
		else
		{
			QueryPlayerData();
		}
	}

	/// <summary>
	/// Asks the portal for access to the chosen server; an id not in serverList is only logged and
	/// the callback is not invoked.
	/// </summary>
	public void SelectGameServer(int serverId, Action<bool, string> callback = null)
	{
		var action = "login/select_server";
		if (serverList.ContainsKey(serverId))
		{
			UpdatePage.Instance.ShowLoadingBox(action);
			CWebService.Request(action, new packet.CSelectGameServer(serverId), result =>
			{
				var errorCode = 0;
				UpdatePage.Instance.RemoveLoadingBox(action);
				if (result.IsError)
				{
					Debug.LogError("SelectGameServer Error: " + result.Error);
					// On failure the callback is told first, then the retry dialog repeats this
					// request with the same id and callback.
					if (callback != null) callback(false, result.Error);
					UpdatePage.Instance.ShowLoginFailMsgBox(()=>SelectGameServer(serverId, callback),()=>BackToStartPage());
				}
				else if(!CheckVersion(result,out errorCode))
				{
					HandleVersionUpdate(errorCode == 6);
				}
				else if (IsFreezed(result))
				{
					HandleFreezedUser();
				}
				else
				{
					var msg = result.jsonValue.Get<string>("msg", string.Empty);
					if (result.jsonValue.Get<bool>("result", false))
					{
						// The game URL from the response wins, falling back to the server's URL
						// from the list; the returned code then logs in to that game server.
						GameApp.Instance.SetGameUrl(result.jsonValue.Get<string>("url", serverList[serverId].url));
						LoginGameServer(result.jsonValue.Get<string>("code"), callback);
					}
					else
					{
						Debug.LogError("SelectGameServer Error: " + msg);
						if (callback != null) callback(false, msg);
						UpdatePage.Instance.ShowLoginFailMsgBox(()=>SelectGameServer(serverId, callback),()=>BackToStartPage());
					}
				}
			},
			CWebService.Option.Portal);
		}
		else
		{
			Debug.Log(string.Format("<color=red>ServerID {0} not found</color>", serverId));
		}
	}

	/// <summary>
	/// Logs in to the selected game server with the portal account id from the last auth and the
	/// code from SelectGameServer; success sets the server time and then queries the player.
	/// </summary>
	public void LoginGameServer(string code, Action<bool, string> callback = null)
	{
		var action = "login/login";
		UpdatePage.Instance.ShowLoadingBox(action);
		CWebService.Request(action, new packet.CLoginGameServer(10000, portalAccountId, code, action), result =>
		{
			var errorCode = 0;
			UpdatePage.Instance.RemoveLoadingBox(action);
			if (result.IsError)
			{
				Debug.LogError("AuthByGame Error: " + result.Error);
				if (callback != null) callback(false, result.Error);
				UpdatePage.Instance.ShowLoginFailMsgBox(()=>LoginGameServer(code, callback),()=>BackToStartPage());
			}
			else if (!CheckVersion(result, out errorCode))
			{
				HandleVersionUpdate(errorCode == 6);
			}
			else if (IsFreezed(result))
			{
				HandleFreezedUser();
			}
			else
			{
				var success = result.jsonValue.Get<bool>("result", false);
				var msg = result.jsonValue.Get<string>("msg", string.Empty);
				if (success)
				{
					SetupServerTime(result.jsonValue.Get<string>("now"));
					QueryPlayerData();
				}
				else
				{
					Debug.LogError("AuthByGame Error: " + msg);
					UpdatePage.Instance.ShowLoginFailMsgBox(()=>LoginGameServer(code, callback),()=>BackToStartPage());
				}
				// The callback is invoked here for both success and refusal; on the version and
				// frozen-account paths it is not invoked.
				if (callback != null) callback(success, msg);
			}
		});
	}
	#endregion
		
	
	#region EXCEPTION
	//false->logout
	private bool CheckVersion(CWebServiceResult rslt, out int code)
	{
		// A missing errorcode reads as 0 and passes; only 2 and 6 fail, and callers pass errorCode
		// == 6 to HandleVersionUpdate.
		code = rslt.jsonValue.Get<int>("errorcode",0);
		return code != 2 && code != 6;
	}
	
	private void HandleVersionUpdate(bool out_of_data)
	{
		// With true the dialog only returns to the start page; with false it also opens the app
		// page before returning.
		if (out_of_data)
		{
			UpdatePage.Instance.ShowDialog(14, 34, 9, () =>
			{
				BackToStartPage();
			},UIWidget.Pivot.Top);
		}
		else
		{
			UpdatePage.Instance.ShowDialog(14, 15, 16, () =>
			{
				GameApp.Instance.ShowAppPage();
				BackToStartPage();
			},UIWidget.Pivot.Top);
		}
	}
	
	private bool IsFreezed(CWebServiceResult rslt)
	{
		var msg = rslt.jsonValue.Get<string>("msg", string.Empty);
		// Only an exact "freezed" message counts; it is checked after the version check in every
		// caller.
		return msg == "freezed";
	}
	
	private void HandleFreezedUser()
	{
		// The only button quits the application.
		UpdatePage.Instance.ShowDialog(14, 30, 204, ()=> Application.Quit(), UIWidget.Pivot.Top);
	}
	
	/// <summary>
	/// An ErrorKind is passed as its int value for the message text; any other object, such as a
	/// translated string, is passed as is to ShowDialog.
	/// </summary>
	private void LoginErrorDialog(object kind, Action fnYes)
	{
		if(kind is ErrorKind)
		{
			UpdatePage.Instance.ShowDialog(6, (int)kind, 204, fnYes, UIWidget.Pivot.Top);                                                                                                                         
		}
		else
		{
			UpdatePage.Instance.ShowDialog(6, kind, 204, fnYes, UIWidget.Pivot.Top);                                                                                                                         

		}
	}
	
	/// <summary>
	/// Same as the overload above with a second button: text 8 runs fnYes and text 9 runs fnNo.
	/// </summary>
	private void LoginErrorDialog(object kind, Action fnYes, Action fnNo)
	{
		if(kind is ErrorKind)
		{
			UpdatePage.Instance.ShowDialog(6, (int)kind, 8, fnYes, 9, fnNo, UIWidget.Pivot.Top);                                                                                                                         
		}
		else
		{
			UpdatePage.Instance.ShowDialog(6, kind, 8, fnYes, 9, fnNo, UIWidget.Pivot.Top);                                                                                                                         
		}
	}
	#endregion

	#region net member value
	/// <summary>
	/// Ends with an empty redirect_uri value, so pelvoNoAuthByCode appends pelvoNo.Redirect_Uri to
	/// complete it.
	/// </summary>
	private string urlLogin = "https://oauth.portal.example/login_webpage.html?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=";
    /// <summary>
    /// Fallback URL used by pelvoNoAuthByKey when the response carries no url.
    /// </summary>
    private string urlRelogin = @"https://oauth.portal.example/login_relogin_json.html";
	
	private UIPageManager manager;
	private UILabel loadingLabel;
	
	/// <summary>
	/// Replaced by the full screen size in CalculateWebViewRect.
	/// </summary>
	private Vector2 webViewSize = new Vector2(960f, 640f);
	private Rect webViewRect;
	private GameObject webViewBG;
	private WebViewObject webView;
	
	/// <summary>
	/// Holds RuntimePlatform values; Contains compares the boxed enum values, so
	/// Application.platform matches.
	/// </summary>
	private ArrayList mobilePlatforms = new ArrayList();
	#endregion

	#region tasks
	/// <summary>
	/// Null until SetupTasks runs in ProceedLogin, and nulled again after a successful preload.
	/// </summary>
	private Dictionary<string, Task> taskMap;
	
	/// <summary>
	/// Authed means the server accepted, Refused means a response without a true result, and
	/// ConnFailed means the request itself failed.
	/// </summary>
	private enum AuthKind
	{
		Authed,
		Refused,
		ConnFailed,
	}
	
	/// <summary>
	/// Values are dialog text ids passed by LoginErrorDialog; several names share 32 and so show
	/// the same text.
	/// </summary>
	private enum ErrorKind
	{
		Network = 7,
		Common = 32,
		InnerAuth = 31,
		GusetAuth = 32,
		FBAuth = 32,
		UCAuth = 32,
		pelvoNoAuth = 32,
		BaiduAuth = 32,
	}
	
	/// <summary>
	/// Pairs a preload request with its response handler; Work sends the request with that handler,
	/// and Status is kept by the page through OnTaskDone and ResetAllTasks.
	/// </summary>
	internal class Task
	{
		public enum StatusKind
		{
			Undefined,
			Succeeded,
			Failed,
		}
		
		private StatusKind status;
		private Action<Action<WebMsg>> request;
		private Action<WebMsg> onResponse;
		
		public Task(Action<Action<WebMsg>> s, Action<WebMsg> cb)
		{
			request = s;
			onResponse = cb;
		}
		
		public StatusKind Status
		{
			get { return status; }
			set { status = value; }
		}
		
		public void Work()
		{
			request(onResponse);
		}
	}
	#endregion
}
