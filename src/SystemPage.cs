/*
 * Builds a paged system menu from a fixed entry list filtered by per-entry conditions, and routes
 * each entry to an action, a web view, a dialog or another page. Show creates a panel and a
 * contents child, fills a touch-scroll panel eight entries per page and plays the "enter" clip.
 * Most entries play "leave" and then, through Invoke by method name after 0.25 s, run an
 * OnLeaveCompleted handler. That handler destroys only the contents and pushes a page or opens a
 * dialog. Dialog back callbacks rebuild the contents inside the kept panel and return to the saved
 * page index, while Hide destroys the whole panel.
 */
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SystemPage : UIPageManager.UIPage, AnnouncementPage.Caller
{
    /// <summary>
    /// Index 0 is added as the "enter" clip and index 1 as the "leave" clip in SetupAnimations.
    /// </summary>
    public AnimationClip[] contentsAni;

    private ItemData[] itemDataList;

    /// <summary>
    /// title, announcements and pivot are filled by About, FAQ and GuideBook (ExchangePromoCode
    /// sets title only) and are exposed read-only through Title, Contents and Pivot.
    /// </summary>
    private string title;
    private string announcements;
    /// <summary>
    /// OnLeaveCompleted3 reads this 0.25 s after PlayAnimation starts, so it must be set before
    /// PlayAnimation is called.
    /// </summary>
    private string nextPage;
    private UIWidget.Pivot pivot;

    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private GameObject leftArrow;
    private GameObject rightArrow;

    private WebViewObject webView;

    /// <summary>
    /// LayoutItems places items at plus or minus itemUnit.x and at half or one and a half times
    /// itemUnit.y.
    /// </summary>
    [SerializeField]
    private Vector2 itemUnit = Vector2.zero;

    private TouchScrollPanel itemPanel;

    /// <summary>
    /// Added to every item's y and used as the arrow row's y.
    /// </summary>
    [SerializeField]
    private float itemYShift;

    /// <summary>
    /// Index of the page shown; Show resets it to 0 and ConfigBack returns to it after a dialog.
    /// </summary>
    private int page;

    /// <summary>
    /// SetupTopLeftUI parents the event or gift button to this title object, and SetupUIWidgets
    /// clears the reference afterwards.
    /// </summary>
    private GameObject aniTop;

    public string Title { get { return this.title; } }
    public string Contents { get { return this.announcements; } }
    public UIWidget.Pivot Pivot { get { return this.pivot; } }

    private void Awake()
    {
        // The order here is the menu order. Entries with a null condition always appear, and the
        // others appear only when their lambda returns true at the time the menu is built, so a
        // changed flag shows on the next rebuild. The first number is the key that SystemPageItem
        // passes to TranslatedString for the label.
        itemDataList = new ItemData[]
		{
			new ItemData(5001202, Announcement, null),
			new ItemData(5001203, GuideBook, null),
			new ItemData(5001204, ReportIssues,() => { return !string.IsNullOrEmpty(GameApp.Instance.ReportIssue); }),
			new ItemData(5001205, Config, null),
			new ItemData(5001207, FAQ, null),
			new ItemData(5001208, FanPage, ()=>{ return string.IsNullOrEmpty(GameApp.Instance.FanPageURL) == false; }),
			new ItemData(5001230, BindUser, ()=>{ return Main.Instance.IsUserIDBindEnabled; }),
            new ItemData(5005001, ExchangeCoupon, ()=>{ return GameApp.Instance.IsDorreNix; }),
            new ItemData(5005001, ExchangePromoCode, ()=>{ return GameApp.Instance.IsUC; }),
            new ItemData(5001215, AppraiseScore, null),
			new ItemData(5001240, pelvoNoLogout, ()=>{ return GameApp.Instance.CheckFlag("pelvoNoLogout"); }),
			new ItemData(5001242, NotifyConfig,  NotifyConfigEnabled),
			new ItemData(5006120, About, null)
		};
    }

    public override string Name { get { return "SystemPage"; } }

    public override void Show(UIPageManager.UIPage p)
    {
        // SetupUIWidgets does nothing when contents already exists, so a repeated Show keeps the
        // current menu.
        SetupUIWidgets(p.PagePanel.gameObject);
        page = 0;
        EnterPage(page);
    }

    public override void Hide()
    {
        // Unlike FakeHiding, this removes the panel itself, and CleanUp then drops the cached
        // widget references so the next Show builds a new panel.
        if (webView != null) { GameObject.Destroy(webView); }
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        // The clicked object is the button, whose parent carries the SystemPageItem that MakeItem
        // filled; entries without a callback do nothing.
        ItemData did = src.transform.parent.GetComponent<SystemPageItem>().Data;
        if (did.callback != null) { did.callback(); }
    }

    /// <summary>
    /// Keeps entries whose validate is null or returns true, in itemDataList order, calling each
    /// condition once per call.
    /// </summary>
    List<ItemData> GetAvaliableItems()
    {
        var itemList = new List<ItemData>();
        foreach (var item in itemDataList)
        {
            if (item.validate == null) { itemList.Add(item); }
            else if (item.validate()) { itemList.Add(item); }
        }
        return itemList;
    }

    private void BindUser()
    {
        CDaemon<PelvoNoMediator>.Instance.DoBinding();
    }

    private void ExchangeCoupon()
    {
        // The query carries the redirect address and the account id and is appended to the coupon
        // URL.
        Dictionary<string, object> WebSettingKVP = new Dictionary<string, object>();
        WebSettingKVP.Add("redirect_uri", Game.GameApp.Instance.GameURL + "promo/redeemReward_DorreNix");
        WebSettingKVP.Add("uid", Game.GameApp.Instance.SelfData.AccountID);

        String WebSetting = CWebCommon.BuildQueryString(WebSettingKVP);
        String dorreNixCouponUrl = "http://www.publisher.example/k3/coupon?" + WebSetting;
        Rect r = new Rect(0f, 0f, Screen.width, Screen.height);

        // The message callback destroys the web view on every message. "close" only closes; "OK"
        // also resets the mail time and sets the Mail stater before a result box; any other
        // message shows a different box. webView is cleared at the end, so later Hide or
        // FakeHiding calls skip it.
        webView = WebViewObject.OpenWebView(r, dorreNixCouponUrl, (string msg) =>
        {
            if (msg == "close")
            {
                GameObject.Destroy(webView.gameObject);
            }
            else if (msg == "OK")
            {
                GameObject.Destroy(webView.gameObject);
                GameApp.Instance.SelfData.ResetMailGotTime(1);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
                UIMessageBox.Show(PagePanel, 5000031, 5005004, 5000014, null);
            }
            else
            {
                GameObject.Destroy(webView.gameObject);
                UIMessageBox.Show(PagePanel, 5000031, 5005005, 5000014, null);
            }
            webView = null;
        });
        webView.EnableCloseButton(true);
        // On LoadFailed the web view is destroyed and cleared; other events are ignored.
        webView.eventHandler += (WebViewObject.webEvent event_type, string param) =>
        {
            switch (event_type)
            {
                case WebViewObject.webEvent.LoadFailed:
                    GameObject.Destroy(webView);
                    webView = null;
                    return;
            }
        };
        var empty = webView.gameObject.AddComponent<KeyBindEmpty>();
        empty.Initialize(webView.gameObject, KeyCode.None);

    }

    private void ReportIssues()
    {
        CDaemon<PelvoNoMediator>.Instance.DoReport();
    }

    /// <summary>
    /// Opens a mailto URL through Application.OpenURL with subject and body escaped by EscapeURL.
    /// </summary>
    private void SendEmail(string email, string _subject, string _body)
    {
        string subject = EscapeURL(_subject);
        string body = EscapeURL(_body);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private void About()
    {
        title = CommonData.Instance.TranslatedString(5006120);
        // A missing "About" entry leaves announcements null, which the next line turns into an
        // empty string.
        CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out announcements);

        announcements = string.IsNullOrEmpty(announcements) ? string.Empty : MainUIGeneral.FormatString(announcements);

        string version = string.Format("{0}({1})", GameApp.Instance.PlatformVersionBuild, GameApp.Instance.DataVersion);

        // The template's {0} receives PlatformVersionBuild followed by DataVersion in parentheses,
        // {1} the language and {2} TranslatedLocalString(22); an empty template stays empty.
        announcements = string.Format(announcements, version, GameApp.Instance.Language, CommonData.Instance.TranslatedLocalString(22));

        pivot = UIWidget.Pivot.Top;

        // OnLeaveCompleted then pushes AnnouncementPage.
        PlayAnimation("leave", "OnLeaveCompleted");
    }

    void Survey()
    {
        // With the PromoCodeCB save key present, the survey URL is opened and the menu stays;
        // otherwise the menu leaves for SystemSurveyPage.
        if (UserSaves.HasKey("PromoCodeCB"))
        {
            Application.OpenURL(GameApp.Instance.SurveyURL);
        }
        else
        {
            nextPage = "SystemSurveyPage";
            PlayAnimation("leave", "OnLeaveCompleted3");
        }
    }

    private void FAQ()
    {
        title = CommonData.Instance.TranslatedString(5001207);
        CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out announcements);

        // Converts <br> markers in the stored text to newlines before the text is exposed through
        // Contents.
        announcements = announcements.Replace("<br>", "\n");


        pivot = UIWidget.Pivot.TopLeft;
        nextPage = "FAQPage";
        PlayAnimation("leave", "OnLeaveCompleted3");

    }
    private void GuideBook()
    {
        title = CommonData.Instance.TranslatedString(5001203);
        CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out announcements);

        announcements = announcements.Replace("<br>", "\n");


        pivot = UIWidget.Pivot.TopLeft;
        nextPage = "GuideBookPage";
        PlayAnimation("leave", "OnLeaveCompleted3");

    }

    private void Announcement()
    {
        // Only common bulletins count; with none a message box is shown and the menu stays open
        // instead of leaving.
        var bulletins = GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Common, false);
        if (bulletins.Count <= 0)
        {
            UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5021001), MainUIGeneral.FormatString(5000014), null);
            return;
        }

        PlayAnimation("leave", "OnLeaveCompleted4");
    }

    private void Config()
    {
        PlayAnimation("leave", "OnLeaveCompleted2");
    }

    private void NotifyConfig()
    {
        PlayAnimation("leave", "OnLeaveCompleted_Notify");
    }

    private void IDBoardSetting()
    {
        PlayAnimation("leave", "OnLeaveCompleted_FriendPCUIName");
    }

    private void FanPage()
    {
        // The handler is assigned, not added, so it replaces whatever AppraiseScore or another
        // caller set; it must be in place before the request on the last line so the reply is
        // handled here.
        GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (webMsg) =>
        {
            var msg = webMsg as Game.GetPromoReward;
            System.Action cb = () =>
            {
                Application.OpenURL(GameApp.Instance.FanPageURL);
            };

            // Both results pass cb, which opens the fan page URL, to the message box; only success
            // resets the mail time and sets the Mail stater.
            if (msg.eResult == Game.GetPromoReward.eActivityReward.Succeed)
            {
                GameApp.Instance.SelfData.ResetMailGotTime(1);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
                UIMessageBox.Show(PagePanel, 5000031, 5001209, 5000014, cb);
            }
            else
            {
                UIMessageBox.Show(PagePanel, 5000031, 5001210, 5000014, cb);
            }
        };

        GameApp.Instance.MsgHandler.GetPromoReward("facebooklike");
    }

    private void ExchangePromoCode() {
        title = CommonData.Instance.TranslatedString(5001205);
        nextPage = "PromoCodeRedeemedPage";
        PlayAnimation("leave", "OnLeaveCompleted3");
    }

    private void pelvoNoLogout()
    {
        WebViewObject.ClearCookies();
    }

    private void AppraiseScore()
    {
        // Same pattern as FanPage, with the request "appraiseScore".
        GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (webMsg) =>
        {
            var msg = webMsg as Game.GetPromoReward;
            System.Action cb = () =>
            {
                GameApp.Instance.ShowAppPage();
            };

            // Succeed and Already each show a box with cb attached; any other result calls cb
            // directly, so the app page opens without a message.
            if (msg.eResult == Game.GetPromoReward.eActivityReward.Succeed)
            {
                GameApp.Instance.SelfData.ResetMailGotTime(1);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
                UIMessageBox.Show(PagePanel, 5000031, 5001209, 5000014, cb);
            }
            else if (msg.eResult == Game.GetPromoReward.eActivityReward.Already)
            {
                UIMessageBox.Show(PagePanel, 5000031, 5001210, 5000014, cb);
            }
            else
            {
                cb();
            }
        };

        GameApp.Instance.MsgHandler.GetPromoReward("appraiseScore");
    }

    public void OnLeaveCompleted()
    {
        // Each OnLeaveCompleted handler is reached by name through Invoke, so renaming one breaks
        // the string passed to PlayAnimation. FakeHiding removes the menu contents but keeps the
        // panel that ConfigBack rebuilds into.
        FakeHiding();
        manager.PushPage("AnnouncementPage");
    }

    public void OnLeaveCompleted2()
    {
        FakeHiding();
        // ConfigBack is the return path that rebuilds the menu when the dialog closes.
        ConfigurationDialog.ShowV2(panel, ConfigBack);
    }

    public void OnLeaveCompleted3()
    {
        FakeHiding();
        manager.PushPage(nextPage);
    }

    public void OnLeaveCompleted4()
    {
        FakeHiding();
        manager.PushPage("OnlineAnnouncement");
    }

    public void OnLeaveCompleted_Notify()
    {
        FakeHiding();
        NotificationConfig.Show(panel, ConfigBack);
    }

    public void OnLeaveCompleted_FriendPCUIName()
    {
        FakeHiding();

        // The dialog is a child of the kept panel at z -25, and its OnBack rebuilds the menu
        // through ConfigBack.
        var FriendPCUINameConfig = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/FriendPCUINameConfig") as GameObject).GetComponent<FriendPCUINameConfig>();
        FriendPCUINameConfig.transform.localPosition = new Vector3(0f, 0f, -25f);
        FriendPCUINameConfig.OnBack = () =>
        {
            ConfigBack();
        };
    }

    private void ConfigBack()
    {
        // The null parent is not used because FakeHiding kept the panel, so only the contents are
        // rebuilt; EnterPage then returns to the saved page.
        SetupUIWidgets(null);
        EnterPage(page);
    }

    void SetupUIWidgets(GameObject parent)
    {
        // A second call while the menu exists returns here instead of duplicating widgets.
        if (contents != null) { return; }

        // The panel is created once and reused across rebuilds until Hide.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "SystemPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // On every build, the day-pass page is pushed when a day has passed, except during
        // training.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        // contents holds everything the "enter" and "leave" clips animate, and is the part
        // FakeHiding destroys.
        contents = NGUITools.AddChild(panel);
        contents.name = "SystemPageContents";
        contents.transform.localPosition = new Vector3();

        // Order matters: SetupAniTop sets aniTop before SetupTopLeftUI uses it, and
        // SetupAnimations adds the clips before "enter" is played.
        SetupAniTop();

        SetupItems();
        SetupArrow();
        SetupAnimations();

        SetupTopLeftUI();

        aniTop = null;
        PlayAnimation("enter", null);
    }

    void SetupTopLeftUI()
    {
        // An online event takes priority over a prepaid gift button; with neither, nothing is
        // added.
        var evt = Game.GameApp.Instance.ActivityData.OnlineEvent;
        if (evt != null)
        {
            OnlineEventUI.Show(this.aniTop, new Vector3(-440, 210, 0));
        }
        else if (Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
        {
            SetupPrepaidGiftButton(aniTop);
        }
    }

    void SetupItems()
    {
        TouchScrollPanel.Properties itemProps = new TouchScrollPanel.Properties();

        itemProps.itemPrefab = Resources.Load("UILocal/Prefabs/SystemPageItem") as GameObject;

        // itemsPerPage must stay 8 because LayoutItems always places exactly eight items; Data is
        // the filtered entry list taken at build time.
        itemProps.pageDistance = 1024f;
        itemProps.Data = GetAvaliableItems().ToArray();
        itemProps.layoutCallback = LayoutItems;
        itemProps.makeItemCallback = MakeItem;
        itemProps.itemsPerPage = 8;
        itemProps.btnClickedCallback = OnBtnClicked;
        itemProps.scrollPageChanged = OnPageChanged;

        itemProps.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        itemProps.pageIdxPosition = new Vector3(0, -196, -1);

        itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, itemProps);
    }

    void SetupPrepaidGiftButton(GameObject parent)
    {
        var prepaidGift = PrepaidGiftButton.Show(parent, new Vector3(-431, 205, 0), string.Empty);
        // Clicks send OnPrepaidGiftClick to this object, matched by method name.
        MainUIGeneral.AddUIButtonMessage(prepaidGift.gameObject, this.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);

        MainUIGeneral.AddCourseButton(prepaidGift.gameObject, "systemPage", "prePaidGiftBtn");

        MainUIGeneral.AddUIButtonSoundPlayer(prepaidGift.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(prepaidGift.gameObject);
    }

    void OnPrepaidGiftClick(GameObject src)
    {
        // The course step advances before the menu leaves for StoreGiftPage.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }

    public void OnLeaveCompleted_PrepaidGift()
    {
        this.FakeHiding();
        this.manager.PushPage("StoreGiftPage");
    }


    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        SystemPageItem item = aniItem.GetComponent<SystemPageItem>();

        item.Data = data as ItemData;

        // The handlers are added only when missing, so calling MakeItem again on the same item
        // object does not stack click messages, sounds or preventers. Clicks go to the scroll
        // panel under callbackAdapter, and that panel was given OnBtnClicked as its click
        // callback.
        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);

            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
        }
    }

    void LayoutItems(GameObject[] aniItems)
    {
        // Places eight slots in two columns of four rows, so aniItems must hold at least eight
        // objects. Indices 0–3 take x = -itemUnit.x and 4–7 take +itemUnit.x. With itemUnit.y =
        // 100 and itemYShift = 0, indices 0, 1, 2 and 3 land at y 150, 50, -50 and -150, and
        // indices 4–7 repeat those rows on the right.
        for (int i = 0; i < 8; i++)
        {
            Vector3 pos = new Vector3();

            pos.x = i / 4 == 0 ? -itemUnit.x : itemUnit.x;
            float yDistance = i % 4 < 2 ? itemUnit.y : -itemUnit.y;


            if (i % 4 < 2)
            {
                // occupies () positions
                // [o] [x] [x] [o]
                // [x] [o] [o] [x]

                if (i % 2 == 0) { pos.y = (yDistance / 2) + yDistance + itemYShift; }
                else { pos.y = (yDistance / 2) + itemYShift; }
            }
            else
            {
                // occupies () positions
                // [x] [o] [o] [x]
                // [o] [x] [x] [o]

                if (i % 2 == 0) { pos.y = (yDistance / 2) + itemYShift; }
                else { pos.y = (yDistance / 2) + yDistance + itemYShift; }
            }
            aniItems[i].transform.localPosition = pos;
        }
    }

    void SetupArrow()
    {
        var go = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        go.name = "Ani_Arrow";

        // The prefab must have LButton and RButton children; both arrows send their messages by
        // method name to this object.
        leftArrow = go.transform.FindChild("LButton").gameObject;

        MainUIGeneral.AddCourseButton(leftArrow, "systempageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = go.transform.FindChild("RButton").gameObject;

        MainUIGeneral.AddCourseButton(rightArrow, "systempageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        go.transform.localPosition = new Vector3(0f, itemYShift, -1f);
    }

    void PlayAnimation(string clipName, string callback)
    {
        // Without an Animation component the clip is skipped, but the callback still fires.
        if (contents.animation != null)
        {
            contents.animation.Play(clipName);
        }

        // Invoke finds the callback by method name on this component, and the fixed 0.25 s delay
        // is the time the "leave" clip gets before the contents are destroyed.
        if (callback != null) { Invoke(callback, 0.25f); }
    }

    void SetupAniTop()
    {
        var top = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5001201));
        top.name = "Ani_Top";

        aniTop = top.gameObject;
    }

    void SetupAnimations()
    {

        // Clips are added only once per contents object; indices 0 and 1 become "enter" and
        // "leave", the names PlayAnimation uses.
        if (contentsAni != null && contentsAni.Length > 0 && contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    void UpdateArrows()
    {
        // Highest valid page index. With 13 items, 13 / 8 = 1 with remainder 5, so maxPage is 1.
        // With 16 items it is 2 - 1 = 1. With no items it is -1, so the right arrow stays hidden.
        int maxPage = (itemPanel.Data.Length / itemPanel.ItemsPerPage) + (itemPanel.Data.Length % itemPanel.ItemsPerPage == 0 ? -1 : 0);
        if (page == 0) { leftArrow.SetActive(false); }
        else { leftArrow.SetActive(true); }

        if (page >= maxPage) { rightArrow.SetActive(false); }
        else { rightArrow.SetActive(true); }
    }

    public void EnterPreviousPage()
    {
        itemPanel.PrevPage();
        UpdateArrows();
    }

    public void EnterNextPage()
    {
        itemPanel.NextPage();
        UpdateArrows();
    }

    void EnterPage(int to)
    {
        // itemPanel.Page is always set to the requested index; page itself changes here only when
        // it is below the panel's current page.
        if (page < itemPanel.Page)
        {
            page = to;
        }

        itemPanel.Page = to;
    }

    void OnPageChanged(TouchScrollPanel src)
    {
        // Keeps page in step with swipes as well as arrow clicks, then refreshes the arrows.
        page = itemPanel.Page;
        UpdateArrows();
    }

    void FakeHiding()
    {

        // contents is destroyed at once and CleanPart clears its reference, which lets
        // SetupUIWidgets build it again inside the kept panel.
        if (webView != null) { Destroy(webView); }
        DestroyImmediate(contents);
        CleanPart();
    }

    /// <summary>
    /// Clean only the parts that shows the menu
    /// </summary>
    void CleanPart()
    {
        contents = null;
        webView = null;
    }

    void CleanUp()
    {
        // Also clears the panel and widget references, so the next Show creates a new panel.
        CleanPart();

        panel = null;
        leftArrow = null;
        rightArrow = null;
        itemPanel = null;
    }

    void OnDestroy()
    {
        contentsAni = null;
        announcements = null;
        title = null;
        manager = null;

        panel = null;
        contents = null;
        leftArrow = null;
        rightArrow = null;
        itemPanel = null;

        itemDataList = null;
        webView = null;
    }

    private bool NotifyConfigEnabled()
    {
        // Always true, so the notification entry is always listed.
        return true;
    }

    /// <summary>
    /// A null validate lists the entry unconditionally; a null callback makes the entry do nothing
    /// when clicked.
    /// </summary>
    public class ItemData
    {
        public delegate bool ValidateFN();

        public int labelID;
        public System.Action callback;
        public ValidateFN validate;

        public ItemData(int id, System.Action fn1, ValidateFN fn2)
        {
            labelID = id;
            callback = fn1;
            validate = fn2;
        }
    }
}
