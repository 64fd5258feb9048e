/*
 * Binds the player's account to a partner game account through a server call and an in-app web
 * page. Bind asks the server for binding data; on success the data is appended to the returned or
 * default URL and, on Android or iPhone, OpenWebPage shows it in a full-screen web view. The view
 * closes when the page sends "close" or, on Android, when Escape is pressed, and onFinished then
 * runs. Several methods carry Conditional attributes, so calls to them are left out of builds that
 * define none of the listed symbols.
 */
using UnityEngine;
using System;
using System.Collections;
using WebService;
using Game;

/// <summary>
/// 绑定合作方游戏账号
/// </summary>
[RequireComponent( typeof( UIPageManager.UIPage ) )]
public class BindPelvoNoScreen : MonoBehaviour
{
    /// <summary>
    /// Stays an empty Rect unless CalculateWebViewRect has run.
    /// </summary>
    private Rect webViewRect;
    private Vector2 webViewSize = Vector2.zero;
    private WebViewObject webView;
    private UIPageManager.UIPage uiPage;
    /// <summary>
    /// Used when the server reply has no url.
    /// </summary>
    private string defaultURL = "https://oauth.gamebinding.example/gamebinding.html";

    private void Awake ()
    {
        this.CalculateWebViewRect();
    }

    [System.Diagnostics.Conditional( "UNITY_IPHONE" )]
    [System.Diagnostics.Conditional( "UNITY_ANDROID" )]
    private void CalculateWebViewRect ()
    {
        // The view fills the screen, so both offsets below work out to 0; a smaller webViewSize
        // would center it.
        this.webViewSize = new Vector2( Screen.width, Screen.height );
        this.webViewRect = new Rect( 
            (Screen.width - this.webViewSize.x) / 2, 
            (Screen.height - this.webViewSize.y) / 2, 
            this.webViewSize.x, 
            this.webViewSize.y
        );
    }

    public void Bind ( Action onFinished )
    {
        // The page is looked up on each call, and the message boxes below appear on its panel.
        uiPage = this.GetComponent<UIPageManager.UIPage>();
        // The loading box is keyed by the request name and removed with the same key when the
        // reply arrives.
        Main.Instance.ShowUILoadingBox( "login/bindUser", 0 );
        // Each request gets a new GUID and an empty body.
        CWebService.Request( 
            "login/bindUser",
            Guid.NewGuid().ToString(), 
            new { }, 
            ( result ) =>
            {
                Main.Instance.RemoveUILoadingBox( "login/bindUser" );
                if ( result.IsError )
                {
                    // On a request error the player can retry, which calls Bind again with the
                    // same onFinished, or cancel, which runs onFinished.
                    UIMessageBox.Show( this.uiPage.PagePanel, 5000031, 5001233, 5000024, () =>
                    {
                        this.Bind( onFinished );
                    }, 5000023, onFinished );
                }
                else
                {
                    // 以下两个值都不应为空
                    var o = result.jsonValue;
                    // A missing result counts as false.
                    var result1 = o.Get<bool>( "result", false );
                    if ( !result1 )
                    {
                        // {"errorCode":500,"result":false,"status":0}
                        UIMessageBox.Show( this.uiPage.PagePanel, 5000031, 5001231, 5000014, onFinished );
                    }
                    else
                    {
                        var data = o.Get<string>( "data", string.Empty );
                        var url = o.Get<string>( "url", defaultURL );
                        // The server's data string is added as the query, e.g. "url?data", or after a
                        // '&' when the url already has one; with no url the default page is used.
                        url = url + ( url.Contains( "?" ) ? "&" : "?" ) + data;
                        var osList = new System.Collections.ArrayList() { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
                        // Runtime platform check: on other platforms a message is shown and
                        // onFinished is not called.
                        if ( osList.Contains( Application.platform ) )
                        {
                            OpenWebPage( url, onFinished );
                        }
                        else
                        {
                            UIMessageBox.Show( this.uiPage.PagePanel, 5000031, 5001232, 5000014, () => { } );
                        }
                    }
                }
            },
            LoginPage.webServiceOption );
    }

    private void DestoryWebView ()
    {
        if ( this.webView != null )
        {
            // Destroys the whole object that holds the view, including the key listener added to
            // it.
            UnityEngine.Object.Destroy( this.webView.gameObject );
            this.webView = null;
        }
    }

    [System.Diagnostics.Conditional( "UNITY_ANDROID" )]
    [System.Diagnostics.Conditional( "UNITY_IPHONE" )]
    private void OpenWebPage ( string url, Action onFinished )
    {
        // Any earlier view is removed first, so only one is open at a time.
        DestoryWebView();

        // Without a connection the player can retry this method with the same URL or cancel, which
        // runs onFinished.
        if ( !CWebCommon.IsConnectedToInternet )
        {
            UIMessageBox.Show( this.uiPage.PagePanel, 5000031, 5001233, 5000024, () =>
            {
                this.OpenWebPage( url, onFinished );
            }, 5000023, onFinished );
            return;
        }

        // Shared by the page's close message and the Escape key: it removes the loading box shown
        // below, reports completion, then destroys the view.
        Action closeWebView = () =>
        {
            Main.Instance.RemoveUILoadingBox( "bindiSGame" );
            onFinished();
            this.DestoryWebView();
        };

        Main.Instance.ShowUILoadingBox( "bindiSGame", 0 );

        this.webView = WebViewObject.OpenWebView( this.webViewRect, url, ( msg ) =>
        {
            if ( msg == "close" )
            {
                closeWebView();
            }
        } );
        // The view's own close button is hidden, so only the page or Escape can close it.
        this.webView.EnableCloseButton( false );
        this.EscapeWebViewTo( closeWebView );
    }

    [System.Diagnostics.Conditional( "UNITY_ANDROID" )]
    private void EscapeWebViewTo ( Action callback )
    {
        // The listener lives on the web view's object, so it goes when the view is destroyed; only
        // a "click" event for Escape closes the view.
        var key = this.webView.gameObject.AddComponent<UIKeyListener>();
        key.keyCode = KeyCode.Escape;
        key.callback = ( ev ) =>
        {
            if ( ev == "click" ) callback();
        };
    }

    [System.Diagnostics.Conditional( "UNITY_EDITOR" )]
    private void OpenWebPageEditor ( string url, Action onFinished )
    {
        Application.OpenURL( url );
        onFinished();
    }

    private void OnDestroy ()
    {
        // Only drops the references.
        this.webView = null;
        this.uiPage = null;
    }
}
