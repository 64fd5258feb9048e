/*
 * Shows a terms-of-use popup built from a Resources prefab, with agree, disagree and open-page
 * buttons whose labels and page address come from localized strings. Show instantiates the window
 * and stores the two result delegates and the button-enable flag, which Start later reads to wire
 * the buttons and play the "enter" clip. Agree and disagree play the "leave" clip, call the
 * matching delegate and destroy the window together with any web view. The open-page button shows
 * a full-screen web view, and closing it enables both buttons. When Show was given false, that
 * close is the only shown path that turns them on.
 */
using UnityEngine;

public class TermsOfUseWindowV2 : MonoBehaviour
{
    public delegate void BtnClicked();

    [SerializeField]
    private AnimationClip[] contentsAni;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject btnAgree;
    [SerializeField]
    private GameObject btnDisagree;
    [SerializeField]
    private GameObject btnOpenUrl;
    [SerializeField]
    private UILabel labelAgree;
    [SerializeField]
    private UILabel labelDisagree;
    [SerializeField]
    private UILabel labelTitle;
    [SerializeField]
    private UILabel labelText;
    [SerializeField]
    private UILabel labelOpenUrl;

    private Vector2 webViewSize = Vector2.zero;
    /// <summary>
    /// Set in Awake to cover the whole screen; every web view opened by OpenWebPage uses it.
    /// </summary>
    private Rect webViewRect;
    private WebViewObject webView;

    private string defaultURL = string.Empty;

    /// <summary>
    /// Read only in Start, where it sets the first state of the agree and disagree buttons;
    /// changing it later has no effect.
    /// </summary>
    private bool enableBtns;

    private BtnClicked agreeClicked;
    private BtnClicked disagreeClicked;

    /// <summary>
    /// Awake has already run inside AddChild by the time the fields below are set, but Start runs
    /// later, so the delegates and enableBtns are in place before Start reads them. Either delegate
    /// may be null.
    /// </summary>
    public static TermsOfUseWindowV2 Show(GameObject parent, BtnClicked fnAgree, BtnClicked fnDisAgree, bool enableBtns)
    {
        var window = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TermsOfUseWindowV2") as GameObject).GetComponent<TermsOfUseWindowV2>();
        window.transform.localPosition = Vector3.zero;
        window.agreeClicked = fnAgree;
        window.disagreeClicked = fnDisAgree;
        window.enableBtns = enableBtns;
        return window;
    }

    [System.Diagnostics.Conditional("UNITY_IPHONE")]
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    private void Awake()
    {
        // The size equals the screen, so both offsets are zero: on a 1280x720 screen the rect is
        // (0, 0, 1280, 720).
        webViewSize = new Vector2(Screen.width, Screen.height);
        webViewRect = new Rect(
            (Screen.width - webViewSize.x) / 2,
            (Screen.height - webViewSize.y) / 2,
            webViewSize.x,
            webViewSize.y);
    }

    private void Start()
    {
        labelTitle.text = CommonData.Instance.TranslatedLocalString(23);
        labelAgree.text = CommonData.Instance.TranslatedLocalString(24);
        labelDisagree.text = CommonData.Instance.TranslatedLocalString(25);
        labelText.text = CommonData.Instance.TranslatedLocalString(28);
        labelOpenUrl.text = CommonData.Instance.TranslatedLocalString(27);
        defaultURL = CommonData.Instance.TranslatedLocalString(29);

        // All three buttons send OnBtnClicked to this object, which tells them apart by the source
        // object.
        MainUIGeneral.AddUIButtonMessage(btnAgree, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnAgree, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddUIButtonMessage(btnDisagree, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnDisagree, MainUIGeneral.SoundCancel);

        MainUIGeneral.AddUIButtonMessage(btnOpenUrl, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnOpenUrl, MainUIGeneral.SoundCancel);

        // Agree gets key code 0, so it never gets a key binding, while disagree gets Escape. No
        // web view exists yet, so the Escape binding targets this window.
        EnableBtn(btnAgree, enableBtns, 0);
        EnableBtn(btnDisagree, enableBtns, KeyCode.Escape);

        // Clips must be added before the first PlayAnimation, which otherwise finds no Animation
        // and plays nothing.
        SetupAnimations();

        PlayAnimation("enter", null);
    }

    private void SetupAnimations()
    {
        // Runs only when content has no Animation yet and at least two clips are set: clip 0
        // becomes "enter" and clip 1 becomes "leave". If content already has an Animation, that
        // component must carry those clip names itself.
        if (content != null && content.animation == null && contentsAni != null && contentsAni.Length > 1)
        {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    private void PlayAnimation(string clipName, System.Action callback)
    {
        if (content != null && content.animation != null)
        {
            if (callback != null)
            {
                // Only a call with a callback goes through the PlayWithOptions coroutine; a plain
                // Play has nothing to wait for.
                StartCoroutine(content.animation.PlayWithOptions(clipName, callback));
            }
            else
            {
                content.animation.Play(clipName);
            }
        }
        else
        {
            // With no Animation on content the callback runs at once, so a leave still calls the
            // delegate and destroys the window.
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Any source other than agree or the open-page button, including the call from OnClick, takes
    /// the disagree path.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        if (src == btnAgree)
        {
            PlayAnimation("leave", LeaveAgree);
        }
        else if (src == btnOpenUrl)
        {
            // Closing this page is what turns both buttons on after a Show with enableBtns false.
            OpenWebPage(defaultURL, () =>
                {
                    EnableBtn(btnAgree, true, 0);
                    EnableBtn(btnDisagree, true, KeyCode.Escape);
                });
        }
        else
        {
            PlayAnimation("leave", LeaveDisagree);
        }
    }

    private void OpenWebPage(string url, System.Action onFinished)
    {
        // Only one web view is kept; any earlier one is destroyed before a new one opens.
        DestoryWebView();

        // The view is destroyed before onFinished runs, so the buttons it enables bind to this
        // window. A "close" message, the Destroy event and Escape can each reach this, so
        // onFinished may run more than once.
        System.Action closeWebView = () =>
            {
                DestoryWebView();
                onFinished();
            };
        webView = WebViewObject.OpenWebView(webViewRect, url, (msg) =>
            {
                if (msg == "close")
                {
                    closeWebView();
                }
            });

        webView.eventHandler += (e, msg) =>
            {
                if (e == WebViewObject.webEvent.Destory)
                {
                    closeWebView();
                }
            };
        webView.EnableCloseButton(true);

        // Calls to EscapeWebViewTo are compiled only for Android, so on other platforms Escape
        // does not close the view.
        EscapeWebViewTo(closeWebView);
    }

    /// <summary>
    /// Resets the button's state. Any old KeyBindButton is removed, and a new one is added only for
    /// a nonzero key on an enabled button. The binding targets the web view if one is open at the
    /// call, or else this window.
    /// </summary>
    private void EnableBtn(GameObject btn, bool val, KeyCode code)
    {
        var uiButton = btn.GetComponent<UIImageButton>();
        if (uiButton != null)
        {
            uiButton.isEnabled = val;
        }

        var keyBindButton = btn.GetComponent<KeyBindButton>();
        if (keyBindButton != null)
        {
            Destroy(keyBindButton);
        }

        if (code != 0 && val)
        {
            keyBindButton = btn.AddComponent<KeyBindButton>();
            keyBindButton.Initialize(webView ? webView.gameObject : gameObject, code);
        }
    }

    private void DestoryWebView()
    {
        if (webView != null)
        {
            Destroy(webView.gameObject);
            webView = null;
        }
    }

    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    private void EscapeWebViewTo(System.Action callback)
    {
        // The listener sits on the web view object, so it is destroyed with the view.
        var keyListener = webView.gameObject.AddComponent<UIKeyListener>();
        keyListener.keyCode = KeyCode.Escape;
        keyListener.callback = (ev) =>
            {
                if (ev == "click")
                {
                    callback();
                }
            };
    }

    /// <summary>
    /// The delegate runs before the web view and the window are destroyed, while this component is
    /// still intact.
    /// </summary>
    private void LeaveAgree()
    {
        if (agreeClicked != null)
        {
            agreeClicked();
        }

        DestoryWebView();

        Destroy(gameObject);
    }

    private void LeaveDisagree()
    {
        if (disagreeClicked != null)
        {
            disagreeClicked();
        }

        DestoryWebView();

        Destroy(gameObject);
    }

    /// <summary>
    /// Closes without calling either delegate.
    /// </summary>
    private void Leave()
    {
        DestoryWebView();

        Destroy(gameObject);
    }

    /// <summary>
    /// Routes to the disagree path with its leave animation.
    /// </summary>
    private void OnClick()
    {
        OnBtnClicked(btnDisagree);
    }

    private void OnDestory()
    {
        contentsAni = null;
        content = null;
        btnAgree = null;
        btnDisagree = null;
        btnOpenUrl = null;
        labelAgree = null;
        labelDisagree = null;
        labelTitle = null;
        labelOpenUrl = null;
        labelText = null;
        webView = null;
    }
}
