// Stand-in of the unity-webview plug-in (WebViewObject): there is no web view here, so no page is ever shown. A page
// that is opened (OpenWebView, LoadURL) fails to load: on the next frame the view reports LoadFailed with the page's
// address to eventHandler, and no page message ever comes to the callback. The view's object stays until its caller
// destroys it.
using System;
using UnityEngine;

/// <summary>
/// A web view over the game's screen, on its own object.
/// </summary>
public class WebViewObject : MonoBehaviour
{
    /// <summary>
    /// What the view reports to eventHandler, with a page address or text.
    /// </summary>
    public enum webEvent
    {
        PAGESTARTED,
        LOADED,
        PAGEERROR,
        LoadFailed,
        LEAVE,
        CLOSED,
        Destory,
    }

    public delegate void WebEventHandler(webEvent e, string param);

    public event WebEventHandler eventHandler;

    private string m_Url = string.Empty;
    private bool m_LoadPending = false;

    /// <summary>
    /// Opens a view on rect showing url; the page's messages would come to callback.
    /// </summary>
    public static WebViewObject OpenWebView(Rect rect, string url, Action<string> callback)
    {
        GameObject obj = new GameObject("WebViewObject");
        WebViewObject view = obj.AddComponent<WebViewObject>();
        view.LoadURL(url);
        return view;
    }

    /// <summary>
    /// Forgets the cookies of all web views; there are none.
    /// </summary>
    public static void ClearCookies()
    {
    }

    public void LoadURL(string url)
    {
        Debug.Log("WebViewObject: cannot show " + url + ", there is no web view");
        m_Url = url;
        m_LoadPending = true;
    }

    public void SetVisibility(bool visibility)
    {
    }

    public void EnableCloseButton(bool enable)
    {
    }

    private void Update()
    {
        if (m_LoadPending)
        {
            m_LoadPending = false;
            if (eventHandler != null)
            {
                eventHandler(webEvent.LoadFailed, m_Url);
            }
        }
    }
}
