/*
 * Builds and runs an NGUI page where the player types a promo code and then sees a message box
 * with the redemption outcome. Show adds a panel under the given page's panel and a contents
 * object inside it. It then attaches the top title, the prefab with the input, OK button and
 * prompt label, and the enter/leave clips, and plays "enter". Pressing OK with an empty input
 * reports result 1 at once. Otherwise it registers RedeemedResult as the listener and sends the
 * code. Hide destroys the panel and clears the cached references, so a later Show rebuilds
 * everything.
 */
using System;
using UnityEngine;
using Game;

public class PromoCodeRedeemedPage : UIPageManager.UIPage {
    public AnimationClip[] promoCodeRedeemedPageContentsAni;

    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector _widgetCollector;

    private UIInput InputText;
    private UIImageButton OKButton;

    private UIPageManager manager;

    public override string Name {
        get { return "PromoCodeRedeemedPage"; }
    }

    public override void Show(UIPageManager.UIPage p) {
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    public override void Hide() {
        // DestroyImmediate removes the panel and its children during this call. CleanUp then drops
        // the references, since SetupUIWidgets rebuilds only when contents and panel are null.
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel {
        // Valid only between Show and Hide, because panel is null outside that span.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src) {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // An empty code never reaches the server; it is shown with result code 1 through the same
        // message path as a server reply.
        if (String.IsNullOrEmpty(InputText.text)) {
            HandleRedeemedResult(1);
        }
        else {
            // The handler is assigned, not added, on each click, so it replaces whatever callback
            // the listener held before the request goes out.
            GameApp.Instance.MsgHandler.Listener.OnRedeemReward = RedeemedResult;
            GameApp.Instance.MsgHandler.GetPromoCodeReward(InputText.text);
        }
    }
    public void OnBackClicked(bool left) {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        // The pop waits for PlayAnimation's fixed 0.25 s delay, not for the clip's length.
        PlayAnimation("leave", "OnLeaveCompleted2");           
    }

    public void OnLeaveCompleted2() {
        manager.PopPage();        
    }


    #region Additional properties

    private WidgetsCollector widgetCollector {
        get { return _widgetCollector; }
        // Assigning a collector caches OKButton from slot 0 and InputText from slot 1, and
        // SetupMain relies on this before calling SetupBtn. Assigning null leaves the cached
        // widgets untouched, which is why CleanPart clears them separately.
        set {
            _widgetCollector = value;
            if (_widgetCollector != null) {
                OKButton = (_widgetCollector.collects[0] as GameObject).GetComponent<UIImageButton>();
                InputText = (_widgetCollector.collects[1] as GameObject).GetComponent<UIInput>();
            }
        }
    }

    GameObject InputWidget {
        get {
            return widgetCollector.collects[1] as GameObject;
        }
    }
    UILabel PleaseInputID {
        get {
            return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>();
        }
    }

    #endregion

    private void SetupUIWidgets(GameObject parent) {
        // A second Show while contents exists does nothing, so the page is not built twice.
        if (contents != null) {
            return;
        }
        // When only contents was destroyed, as FakeHiding does, the existing panel is reused.
        if (panel == null) {
            panel = NGUITools.AddChild(parent);
            panel.name = "PromoCodeRedeemedPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "PromoCodeRedeemedPageContents";
        contents.transform.localPosition = new Vector3();
        // Order matters: SetupMain fills the widgets, and SetupAnimations must run before
        // PlayAnimation because Play needs the Animation component.
        SetupAniTop();
        SetupMain();
        SetupAnimations();
        PlayAnimation("enter", null);
    }

    //动画相关的桥梁函数, 隐藏了具体的底层动画系统的API调用, 转而提供一个一致性的调用方式
    //这样, 在本类内部可以保证内部不会将具体的底层动画系统的调用写得处处都是, 而不得不在换用
    //底层系统时也要重写每一处具体的动画调用了, 只需修改PlayAnimation里的实现即可
    private void PlayAnimation(string clipName, string callback) {
        contents.animation.Play(clipName);
        if (callback != null) {
            // Invoke calls the named method on this component after 0.25 s, so callback must
            // exactly match a method name in this class.
            Invoke(callback, 0.25f);
        }
    }

    private void SetupAniTop() {
        var title = UIGeneralTopTitle.ShowTopTitle(contents,
                 CommonData.Instance.TranslatedString(5005001), //标题
                 CommonData.Instance.TranslatedString(5000011), //返回的文本

                         OnBackClicked, null, null);

        title.gameObject.name = "Ani_Top";
    }

    private void SetupMain() {

        // The prefab's WidgetsCollector must list the OK button, the input and the prompt label at
        // indices 0, 1 and 2.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PromoCodeRedeemedPageContent") as GameObject)
                                    .GetComponent<WidgetsCollector>();

        SetupBtn(OKButton.gameObject, 5005003, "ok");
        PleaseInputID.text = CommonData.Instance.TranslatedString(5005002);
    }

    // 按钮设置
    private void SetupBtn(GameObject button, int textID, String courseNumber) {
        //设置字符 
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        //设置CourseButton
        MainUIGeneral.AddCourseButton(button, "promoCoderedeemedpage", courseNumber);
        //设置MSG
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        //设置声音
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        //防重复点击
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupAnimations() {
        // Clips are added only when the component is missing. The array needs at least two
        // entries: index 0 becomes "enter" and index 1 becomes "leave".
        if (contents.animation == null) {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(promoCodeRedeemedPageContentsAni[0], "enter");
            contents.animation.AddClip(promoCodeRedeemedPageContentsAni[1], "leave");
        }
    }

    private void RedeemedResult(WebMsg msg) {
        // A reply arriving after Hide has cleared contents is dropped, so no message box opens on
        // a destroyed panel.
        if (contents == null) {
            return;
        }
        PromoCodeRedeemMsg result = msg as PromoCodeRedeemMsg;
        HandleRedeemedResult(result.m_iResult);
    }

    private void HandleRedeemedResult(int Result) {
        // Any value not matched, including Unknown, keeps the fallback text 5005005; for example,
        // a result cast to Expired picks 5005006 instead.
        PromoCodeRedeemKind rst = (PromoCodeRedeemKind)Result;
        int textId = 5005005;
        switch (rst) {
            case PromoCodeRedeemKind.OK:
                textId = 5005004;
                break;
            case PromoCodeRedeemKind.Expired:
                textId = 5005006;
                break;
            case PromoCodeRedeemKind.Exhausted:
                textId = 5005007;
                break;
            case PromoCodeRedeemKind.Redeemed:
                textId = 5005008;
                break;
            case PromoCodeRedeemKind.Unknown:
            default:
                textId = 5005005;
                break;
        }
        UIMessageBox.Show(PagePanel, 5000031, textId, 5005003, null);        
    }

    // destroy the contents but keep the panel
    private void FakeHiding() {
        // Destroy takes effect at the end of the frame, but the references are cleared now, so the
        // next Show builds fresh contents under the kept panel.
        Destroy(contents);
        CleanPart();
    }
    // clean up all contents
    private void CleanPart() {
        contents = null;
        widgetCollector = null;
        //These labels are in widget controller
        InputText = null;
        OKButton = null;
    }
    //clean the member variables for a little bit gain of memory
    private void CleanUp() {
        CleanPart();

        panel = null;
    }
    void OnDestroy() {
        // Drops every reference when the component is destroyed.
        promoCodeRedeemedPageContentsAni = null;

        panel = null;
        contents = null;
        _widgetCollector = null;

        //This labels are in widget controller
        InputText = null;
        OKButton = null;

        manager = null;
    }
}
