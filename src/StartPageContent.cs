/*
 * Builds and animates the start screen contents. Initialize, called by the owner right after
 * instantiation and so before Unity's Start, stores the event callback and the dev button
 * visibility. Start then sets the labels, wires the dev button, builds a clickable start widget
 * with a pulsing label, fits the background to the screen width and schedules sound and music.
 * Clicks on the dev button and on the start widget both arrive at OnBtnClicked and reach the
 * callback as "dev" or "start".
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Game;

public class StartPageContent : MonoBehaviour
{
    [SerializeField] private UILabel startLabel;

    [SerializeField] private UILabel devLabel;
    [SerializeField] private UIImageButton devBtn;
    [SerializeField] private UILabel verLabel;
    [SerializeField] private UILabel copyrightLabel;

    [SerializeField] private UITexture background;
    [SerializeField] private UISprite bottomSprite;

    [SerializeField] private GameObject startIn;
    [SerializeField] private GameObject startLoop;
    [SerializeField] private GameObject startOut;

    System.Action<string> eventHandler;

    GameObject currentAnimation;

    WidgetsCollector widget;

    Vector3 startPosition = new Vector3(0.0f, -0.0f, -50.0f);
    Vector3 startSize = new Vector3(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Size given to each start widget's BoxCollider, so the clickable area is this box rather than
    /// the widget's visible bounds.
    /// </summary>
    Vector3 startCollderSize = new Vector3(4000.0f, 4000.0f, 1.0f);
    float startTime = 0.5f;
    /// <summary>
    /// Overwritten by Initialize: 0.5 when the owner asks for a delay, otherwise 0.
    /// </summary>
    float startAnimationDelay = 1.0f;

    GameObject logo
    {
        // The first object registered in the start widget's WidgetsCollector; it can only be read
        // after SetupStartWidget has created widget.
        get { return widget.GetComponent<WidgetsCollector>().collects[0] as GameObject; }
    }

    public bool DevBtnEnabled
    {
        get {
            // The dev button is shown only when neither DevLogin nor DevBtnDisabled is set; with
            // DevLogin, StartPage's start path already opens the dev login window.
            return !GameApp.Instance.Flags.Contains("DevLogin") &&
                !GameApp.Instance.Flags.Contains("DevBtnDisabled");
        }
    }

    void Start()
    {
        SetupLabels();
        SetupBtns();
        SetupStartWidget();
        SetupBackgroundSize();

        // Both calls are delayed 0.2 seconds through Invoke by name, so PlaySound and PlayMusic
        // must keep these names.
        Invoke("PlaySound", 0.2f);
        Invoke("PlayMusic", 0.2f);
    }

    public void Initialize(System.Action<string> callback, bool startDelay)
    {
        eventHandler = callback;
        startAnimationDelay = startDelay ? 0.5f : 0.0f;

        NGUITools.SetActive(devBtn.gameObject, DevBtnEnabled);
    }

    void SetupLabels()
    {
        NGUITools.SetActive(startLabel.gameObject, false);
        startLabel.text = CommonData.Instance.TranslatedLocalString(1);

        devLabel.text = "Dev";
         verLabel.text = GameApp.Instance.PlatformVersionBuild;
        copyrightLabel.text = CommonData.Instance.TranslatedLocalString(22);
    }

    void SetupBtns()
    {
        MainUIGeneral.AddUIButtonMessage(devBtn.gameObject, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
    }

    void OnBtnClicked(GameObject target)
    {
        if (eventHandler != null) {
            // Any target other than the dev button, such as the start widget, reports "start".
            eventHandler(devBtn.gameObject == target ? "dev" : "start");
        }
    }

    public void ShowUI(bool show)
    {
        NGUITools.SetActive(devBtn.gameObject, show);
        NGUITools.SetActive(verLabel.gameObject, show);
        NGUITools.SetActive(gameObject, show);
    }

    void SetupStartWidget()
    {
        // The startIn prefab must carry a WidgetsCollector, because both this line and logo read
        // it.
        widget = NGUITools.AddChild(gameObject, startIn).GetComponent<WidgetsCollector>();

        widget.gameObject.transform.localPosition = startPosition;
        widget.gameObject.transform.localScale = startSize;

        BoxCollider bc = widget.gameObject.AddComponent<BoxCollider>();
        bc.size = startCollderSize;

        Vector3 center = bc.center;
        center.z = -1.0f;
        bc.center = center;

        // Clicks on the widget reach OnBtnClicked with the widget as target, which is not devBtn
        // and so yields "start".
        MainUIGeneral.AddUIButtonMessage(widget.gameObject, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

        NGUITools.SetActive(startLabel.gameObject, true);
        // The label first fades from 0.3 to full alpha over 0.3 seconds, then ping-pongs between
        // full and 0.3 alpha, each half taking 1 second.
        TweenAlpha t1 = TweenAlpha.Begin(startLabel.gameObject, 0.3f, 1.0f);
        t1.method = UITweener.Method.EaseIn;
        t1.from = 0.3f;
        t1.onFinished = (t) => {
            TweenAlpha t2 = TweenAlpha.Begin(startLabel.gameObject, 1.0f, 0.3f);
            t2.style = UITweener.Style.PingPong;
            t2.from = 1.0f;
        };
    }

    void SetupBackgroundSize()
    {
        // Scales the background to the screen width in UI units, keeping its aspect ratio, and
        // scales the logo by the same ratio. Example: with a 1280 pixel screen, an adjustment of 1
        // and a background scale of 1024 by 768, r1 is 1.25, the background becomes 1280 by 960
        // and a logo of 100 by 50 becomes 125 by 62.5.
        float adjustment = 1.0f;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root != null) {
            adjustment = UIRoot.GetPixelSizeAdjustment(background.gameObject);
        }

        float w = Screen.width * adjustment;
        float cw = background.transform.localScale.x;
        float r1 = w / cw;

        float h = background.transform.localScale.y * r1;

        float ch = background.transform.localScale.y;
        // r2 equals r1, and r3 also works out to r1 because h is ch times r1, so the logo is
        // scaled uniformly.
        float r2 = w / cw;
        float r3 = h / ch;

        background.transform.localScale = new Vector3(w, h, 1.0f);

        Vector3 s = logo.transform.localScale;
        s.x *= r2;
        s.y *= r3;
        
        logo.transform.localScale = s;

        // The bottom sprite is stretched to the full width; its height is kept.
        s = bottomSprite.transform.localScale;
        s.x = w;
        bottomSprite.transform.localScale = s;
    }

    void SetupInAnimation()
    {
        GameObject o = NGUITools.AddChild(gameObject, startIn);

        Animation a = o.GetComponentInChildren<Animation>();

        // The clip's animation events are forwarded by name to OnStartIn on this object, so
        // renaming that method breaks the link.
        AnimationEventMessage eventReveiver = a.gameObject.AddComponent<AnimationEventMessage>();
        eventReveiver.eventReveiver = this.gameObject;
        eventReveiver.functionName = "OnStartIn";

        o.transform.localPosition = startPosition;
        o.transform.localScale = startSize;

        // Created inactive and kept as currentAnimation; ActiveAnimation activates it and plays
        // its Animation.
        NGUITools.SetActive(o, false);
        currentAnimation = o;
    }

    void OnStartIn(string name)
    {
        // Every animation event name is passed to the owner's callback; StartPage's OnEvent acts
        // only on "dev" and "start".
        eventHandler(name);

        if (name == "startInFinished") {
            PlayLoopAnimation();
        }
    }
    
    void PlayLoopAnimation()
    {
        GameObject o = NGUITools.AddChild(gameObject, startLoop);

        o.transform.localPosition = startPosition;
        o.transform.localScale = startSize;

        BoxCollider bc = o.AddComponent<BoxCollider>();
        bc.size = startCollderSize;

        Vector3 center = bc.center;
        center.z = -1.0f;
        bc.center = center;

        MainUIGeneral.AddUIButtonMessage(o, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

        NGUITools.SetActive(startLabel.gameObject, true);
        TweenAlpha t1 = TweenAlpha.Begin(startLabel.gameObject, 0.3f, 1.0f);
        t1.method = UITweener.Method.EaseIn;
        t1.from = 0.3f;
        t1.onFinished = (t) => {
            TweenAlpha t2 = TweenAlpha.Begin(startLabel.gameObject, 1.0f, 0.3f);
            t2.style = UITweener.Style.PingPong;
            t2.from = 1.0f;
        };

        if (currentAnimation != null) {
            GameObject.Destroy(currentAnimation);
            currentAnimation = o;
        }
    }

    IEnumerator PlayOutAnimation(string value)
    {
        if (currentAnimation != null) {
            GameObject.Destroy(currentAnimation);
            currentAnimation = null;
        }

        GameObject o = NGUITools.AddChild(gameObject, startOut);
        o.transform.localPosition = startPosition;
        o.transform.localScale = startSize;

        // The out animation fades in from 0.25 to full alpha over 0.25 seconds; the tween
        // component is destroyed when it finishes, leaving the object itself.
        TweenAlpha t1 = TweenAlpha.Begin(o, 0.25f, 1.0f);
        t1.from = 0.25f;
        t1.onFinished = (tc) => {
            GameObject.Destroy(tc);
        };

        // The callback fires only after the same 0.25 seconds as the fade.
        yield return new WaitForSeconds(0.25f);

        if (eventHandler != null) {
            eventHandler(value);
        }
    }

    void ActiveAnimation()
    {
        NGUITools.SetActive(currentAnimation, true);

        Animation anim = currentAnimation.GetComponentInChildren<Animation>();
        if (anim != null) {
            anim.Play();
        }
    }

    void PlaySound()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundQuest);
    }

    void PlayMusic()
    {
        GameAudioManager.FadeIn(1.0f, "Sound/bgm/bgm_02", true);
    }

    void OnDestroy()
    {
        // Drops serialized and runtime references when this component is destroyed.
        startLabel = null;

        devLabel = null;
        devBtn = null;
        verLabel = null;

        startIn = null;
        startLoop = null;
        startOut = null;

        eventHandler = null;

        currentAnimation = null;

        background = null;
        bottomSprite = null;
    }

}
