/*
 * Shows a survey page that builds its own panel and contents under the caller's panel and plays an
 * enter animation. Unless ignoreAskSurvey is set, it then asks the player whether to take the
 * survey; otherwise the survey opens at once. Accepting opens the survey URL and requests a promo
 * code, and the reply or a decline each lead to a notify dialog. Its OK plays the leave animation,
 * and 0.25 s later the page pops itself from the manager and pushes nextPage if one is set.
 * Initialize must supply the manager before the page can leave, and Hide destroys the panel and
 * clears both cached objects so the next Show rebuilds them.
 */
using UnityEngine;
using System;
using Game;

public class SurveyPage : UIPageManager.UIPage
{
    [SerializeField]
    private string nextPage = string.Empty;
    [SerializeField]
    private AnimationClip[] storePageContentsAni;
    [SerializeField]
    private bool ignoreAskSurvey;
    /// <summary>
    /// Set by Initialize and read only on leaving, to pop this page and push nextPage.
    /// </summary>
    private UIPageManager manager = null;
    private GameObject panel = null;
    /// <summary>
    /// Non-null while the page is built; SetupUIWidgets uses it to tell whether a build already
    /// exists.
    /// </summary>
    private GameObject contents = null;

    // Use this for initialization
    void Start()
    {
    }

    public override string Name
    {
        get { return "SurveyPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // A second Show while contents exist does nothing, so the title, dialog and animation are
        // not created twice.
        if (contents != null)
        {
            return;
        }

        // FakeHiding destroys only contents, so an existing panel is reused and only the contents
        // are rebuilt inside it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "SurveyPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "SurveyPageContents";
        contents.transform.localPosition = Vector3.zero;
        // Order matters: the enter clip can only play after SetupAnimations has added the
        // Animation and its clips.
        SetupAniTop();
        SetupMain();
        SetupAnimations();
        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback)
    {
        // Without the serialized clips no Animation is added, so no clip plays, but the callback
        // below still runs.
        if (contents.animation != null)
        {
            contents.animation.Play(clipName);
        }
        if (!string.IsNullOrEmpty(callback))
        {
            // Invoke calls the method with this exact name on this component after a fixed 0.25 s,
            // whatever the clip's length.
            Invoke(callback, 0.25f);
        }
    }
    private void SetupAniTop()
    {
        string title = CommonData.Instance.TranslatedString(5004001);
        UIGeneralTopTitle ui = UIGeneralTopTitle.ShowTopTitle(contents,
                        title,
                        null,
                        null,
                        null,
                        null);
        ui.gameObject.name = "Ani_Top";
    }
    private void SetupMain()
    {
        if (!ignoreAskSurvey)
        {
            // The arguments are the message ID, the OK text ID and action, the cancel text ID and
            // action, and a top-left alignment for the message.
            ShowAnsDialog(5004004,
                5004002, OnSurvey, 5004003, OnSurveyCanceled, UIWidget.Pivot.TopLeft);
        }
        else
        {
            // With the question skipped, the survey opens during Show itself.
            OnSurvey();
        }
    }

    private void OnSurvey()
    {
        Application.OpenURL(GameApp.Instance.SurveyURL);

        // The listener slot is assigned, not added to, so this replaces any earlier promo-code
        // handler; the reply comes back through OnReceivePromoCode.
        GameApp.Instance.MsgHandler.Listener.OnGetPromoCode = OnReceivePromoCode;
        GameApp.Instance.MsgHandler.GetPromoCode("CB");
    }

    private void OnReceivePromoCode(WebMsg _msg)
    {
        GetPromoCodeMsg msg = _msg as GetPromoCodeMsg;

        if (string.Empty == msg.m_sPromoCode)
        {
            ShowNotifyDialog(5004007, 5001122, OnLeaveCompleted);

        }
        else
        {
            // The code is kept in user saves under a fixed key, then formatted into the translated
            // template as its first argument.
            UserSaves.SetString("PromoCodeCB", msg.m_sPromoCode);
            string formatString = MainUIGeneral.FormatString(5004006);
            string message = string.Format(formatString, msg.m_sPromoCode);
            ShowNotifyDialog(message, 5001122, OnLeaveCompleted);
        }
    }

    private void OnSurveyCanceled()
    {
        ShowNotifyDialog(5004005, 5001122, OnLeaveCompleted);
    }
    private void ShowAnsDialog(object message, int okID, Action ok, int cancelID, Action cancel, UIWidget.Pivot pivot)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo()
        {
            title = CommonData.Instance.TranslatedString(5000031),
            infomation = message.GetType() == typeof(string) ? (string)message : CommonData.Instance.TranslatedString((int)message),
            infoPivot = pivot,
            okString = CommonData.Instance.TranslatedString(okID),
            cancelBtnstring = CommonData.Instance.TranslatedString(cancelID)
        };

        UIMessageBox.Show(info, PagePanel, ok, cancel);
    }
    private void ShowNotifyDialog(object message, int okID, Action ok)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo()
        {
            title = CommonData.Instance.TranslatedString(5000031),
            infomation = message.GetType() == typeof(string) ? (string)message : CommonData.Instance.TranslatedString((int)message),
            okString = CommonData.Instance.TranslatedString(okID)
        };

        UIMessageBox.Show(info, PagePanel, ok);
    }

    private void SetupAnimations()
    {
        // At least two clips are needed: index 0 is registered as enter and index 1 as leave, and
        // any further clips are ignored.
        if (contents.animation == null && storePageContentsAni != null
            && storePageContentsAni.Length > 1)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(storePageContentsAni[0], "enter");
            contents.animation.AddClip(storePageContentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Removes only the contents and keeps the panel, so the next Show builds new contents in the
    /// same panel.
    /// </summary>
    private void FakeHiding()
    {
        GameObject.DestroyImmediate(contents);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;

    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void OnDestroy()
    {
        storePageContentsAni = null;
        manager = null;
        panel = null;
        contents = null;
        nextPage = null;
    }

    /// <summary>
    /// Passes the clicked object's CourseButton to CourseManager to advance a step.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        CourseButton btn = src.GetComponent<CourseButton>();
        CourseManager.Instance.NextStep(btn);
    }

    private void OnLeaveCompleted()
    {
        // The leave clip plays first, and OnLeaveCompleted2 runs by name 0.25 s later.
        PlayAnimation("leave", "OnLeaveCompleted2");
    }

    private void OnLeaveCompleted2()
    {
        // This page is popped before nextPage is pushed, so the new page takes its place on the
        // stack instead of stacking above it.
        manager.PopPage();
        if (!string.IsNullOrEmpty(nextPage))
        {
            manager.PushPage(nextPage);
        }
    }
}
