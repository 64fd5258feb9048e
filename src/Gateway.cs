/*
 * Runs the web checkout flow and reports its outcome to registered listeners. OrderPage asks the
 * server for an order URL and opens it in a web view. A message from the page cancels the order,
 * fails it, or starts FlushOrder, which asks the game server for the result and then raises PayOK
 * with the coin total or PayFailed. The define at the top keeps the calls to OpenUrl_WebView
 * compiled in this file, because ConditionalAttribute is checked at each call site.
 */
#define UNITY_ANDROID

using System;
using UnityEngine;
using System.Diagnostics;

public class Gateway : MonoBehaviour {
    /// <summary>
    /// The view covers the screen, and on iPhone it shrinks by 40 in each direction and is centred.
    /// For example, a 1136×640 screen gives a 1096×600 rectangle at (20, 20).
    /// </summary>
    void Awake() {
        webViewSize = new Vector2 (Screen.width, Screen.height);
        if( Application.platform == RuntimePlatform.IPhonePlayer )
            webViewSize -= Vector2.one * 40;

        webViewRect = new Rect( (Screen.width - webViewSize.x) / 2, (Screen.height - webViewSize.y) / 2, webViewSize.x, webViewSize.y );
    }

    private Vector2 webViewSize;
    private Rect webViewRect;
    private WebViewObject webView;
    private GameObject webViewBG;

    public void AddEventHandler(Action<Event, object> fn) {
        UnityEngine.Debug.Log("Gateway::AddEventHandler");
        gatewayEventHandler += fn;
    }
    public void RemoveEventHandler(Action<Event, object> fn) {
        UnityEngine.Debug.Log("Gateway::RemoveEventHandler");
        gatewayEventHandler -= fn;
    }
    public void OrderPage() {
        AppStoreManager.Instance.ShowConnectingDialog(true, "store/gatewayOrderPage");
        // The callback hides the connecting dialog whatever the result. The web view opens only
        // when the server reports success with a non-empty URL, and never in the editor.
        WebService.CWebService.Request("store/gatewayOrderPage", Guid.NewGuid().ToString(), new dp(),
        delegate (WebService.CWebServiceResult result) {
            AppStoreManager.Instance.ShowConnectingDialog(false, "store/gatewayOrderPage");

            bool ret = result.jsonValue.Get<bool>("result");
            string openid_url = result.jsonValue.Get<string>("url", string.Empty);
            if (ret && !string.IsNullOrEmpty(openid_url)) {
                if (!Application.isEditor) {
                    OpenUrl_WebView(openid_url + "&state=mobile");
                }
            }
        });
    }

    public class PaidInfo {
        public int money;
        public int goldCoin;
    }

    public enum Event {
        ConnectFailed = 0,
        PayOK,
        PayFailed,
        PayCancel
    }

    private static Gateway mInstance = null;
    /// <summary>
    /// Finds an existing Gateway on first use or creates one on a GameObject marked to survive
    /// scene loads.
    /// </summary>
    public static Gateway Instance {
        get {
            if (mInstance == null) {
                mInstance = FindObjectOfType(typeof(Gateway)) as Gateway;
                if (mInstance == null) {
                    GameObject go = new GameObject("__Gateway__");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<Gateway>();
                }
            }
            return mInstance;
        }
    }

    private event Action<Event, object> gatewayEventHandler;

    private void DestroyWebView() {
        UnityEngine.Debug.Log("Gateway::DestroyWebView");

        if (webView != null) {
            Destroy(webView.gameObject);
            webView = null;
        }
        if (webViewBG != null) {
            Destroy(webViewBG);
            webViewBG = null;
        }
    }

    [Conditional("UNITY_EDITOR")]
    private void OpenUrl_Browser(string url) {
        Application.OpenURL(url);
    }

    [Conditional("UNITY_ANDROID")]
    private void OpenUrl_WebView(string url) {
        // Any earlier web view is destroyed first, so at most one is open at a time.
        DestroyWebView();

        webView = WebViewObject.OpenWebView(webViewRect, url,
        (msg) => {
            UnityEngine.Debug.Log("Gateway::OpenUrl_WebView - " + msg);

            if (msg == "close") {
                gatewayEventHandler(Event.PayCancel, null);
            }
            else if (msg == "transferred") {
                FlushOrder();
            }
            else {
                gatewayEventHandler(Event.PayFailed, null);
            }

            DestroyWebView();
        });

        KeyBindEmpty kbe = webView.gameObject.AddComponent<KeyBindEmpty>();
        kbe.Initialize(webView.gameObject, KeyCode.Escape);
        webView.EnableCloseButton(false);
    }

    /// <summary>
    /// On success only goldCoin is set on the PaidInfo, and money stays 0.
    /// </summary>
    public void FlushOrder() {
        UnityEngine.Debug.Log("Gateway::FlushOrder");

        Game.GameApp.Instance.MsgHandler.GatewayFlush(
        (msg) => {
            Game.GatewayFlushMsg resp = msg as Game.GatewayFlushMsg;
            if (resp.result) {
                PaidInfo info = new PaidInfo();
                info.goldCoin = resp.totalCoin;
                gatewayEventHandler(Event.PayOK, info);
            }
            else {
                gatewayEventHandler(Event.PayFailed, null);
            }
        });
    }
}
