/*
 * Lists the player's inbox as a paged grid of six mails per page. Show builds the panel and
 * refetches the inbox when it is missing or older than 30 seconds. SetupUIWidgets then builds the
 * title, a TouchScrollPanel of MailPageItem rows sorted newest first, the page arrows and the
 * enter animation. Clicking a mail or the prepaid gift button plays the leave clip. Then, 0.25
 * seconds later, OnLeaveCompleted destroys only the contents and pushes the chosen page. Hide
 * destroys the whole panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailListPage : UIPageManager.UIPage {
    public AnimationClip[] PageContentsAni;
    /// <summary>
    /// Name of the page that OnLeaveCompleted pushes; it is set just before the leave clip starts.
    /// </summary>
    private string nextPage;
    /// <summary>
    /// Grid origin for LayoutItems: the first item sits at (-210, 100), rows step 120 down and the
    /// second column sits 420 to the right.
    /// </summary>
    private Vector2 itemUnit = new Vector2(-210, 100);
    private float itemYShift = -120;
    private float itemXShift = 420;
    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    /// <summary>
    /// Current scroll page; CleanPart does not reset it, so a rebuild from the cached inbox reopens
    /// the same page.
    /// </summary>
    private int page = 0;
    /// <summary>
    /// Holds the page passed to Show while the inbox request is pending, so OnGetMailInbox can
    /// still reach that page's panel.
    /// </summary>
    private UIPageManager.UIPage tmp;
    private GameObject aniTop;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private TouchScrollPanel pagePanel;
    private Game.PlayerData playerData
    {
        get
        {
            return Game.GameApp.Instance.SelfData;
        }
    }

    public Game.Mail CurrentMail
    {
        get
        {
            return Main.Instance.CurrentMail;
        }
        set
        {
            Main.Instance.CurrentMail = value;
        }
    }

    public override string Name {
        get {
            return "MailListPage";
        }
    }

    public override void Show(UIPageManager.UIPage p) {
        if (contents != null) {
            return;
        }

        if (panel == null) {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "MailListPanel";
            panel.AddComponent<UIPanel>();
        }

        // The day-pass page is pushed first, but building this page's contents continues below.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "MailListPanelContents";
        contents.transform.localPosition = new Vector3();

        // Time.time counts seconds, so an inbox fetched more than 30 seconds ago is requested
        // again, and the widgets are then built in the reply callback instead of here.
        if (playerData.Inbox == null || Time.time - Game.GameApp.Instance.SelfData.MailLastGotTime > 30)
        {
            tmp = p;
            Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
        }
        else
        {
            SetupUIWidgets(p.PagePanel.gameObject);
        }
    }

    public override void Hide() {
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel {
        get {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
		// Clicks are ignored while a leave is already scheduled, so one exit pushes only one page.
		if (IsInvoking("OnLeaveCompleted"))
			return;
        MailPageItem mailItem = src.GetComponent<MailPageItem>();
        CurrentMail = mailItem.Mail;
        nextPage = "MailContentPage";
        PlayLeave();
    }

    private void PlayLeave()
    {
        PlayAnimation("leave");
        Invoke("OnLeaveCompleted", 0.25f);
    }	

    public void OnLeaveCompleted()
    {
        // Destroying only contents keeps the panel, and the nulled contents lets the next Show
        // rebuild it.
        FakeHiding();
        manager.PushPage(nextPage);
    }
    private void PlayAnimation(string clipName)
    {
        pagePanel.ExtractItems();
        contents.animation.Play(clipName);
    }

    private void SetupUIWidgets(GameObject parent)
    {
        SetupAniTop();
        SetupItems();
        SetupArrow();
        SetupAnimations();

        // SetupTopLeftUI needs aniTop, set by SetupAniTop, as its parent; the field is cleared
        // once that is done.
        SetupTopLeftUI();
        aniTop = null;

        // Order matters here: EnterPage needs pagePanel from SetupItems, and PlayAnimation needs
        // the Animation component added by SetupAnimations.
        EnterPage(page);
        PlayAnimation("enter");

		// An empty inbox still builds the full page, then shows a message box over it.
		if(playerData.Inbox.Count <= 0) {
			string titleText = CommonData.Instance.TranslatedString(5000815);
			UIMessageBox.Show(PagePanel, string.Empty, titleText, CommonData.Instance.TranslatedString(5000014), null);
		}

        Game.GameApp.Instance.SelfData.ResetSimulationMailCount();
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
    }
    private void SetupAniTop()
    {
        var obj = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000802), null, null, null, null);
        obj.gameObject.name = "Ani_Top";
        aniTop = obj.gameObject;
    }
    private void SetupItems()
    {
        List<Game.Mail> temp = new List<Game.Mail>();
        temp.AddRange(playerData.Inbox.Values);
        // Sorts by SendTime, newest first; a null mail is placed ahead of a non-null one.
        temp.Sort((Game.Mail maila, Game.Mail mailb) =>
        {
            if (maila == null)
            {
                return -1;
            }
            if (mailb == null)
            {
                return 1;
            }
            if (maila.SendTime > mailb.SendTime)
            {
                return -1;
            }
            if (maila.SendTime < mailb.SendTime)
            {
                return 1;
            }
            return 0;
        });

        TouchScrollPanel.Properties p = new TouchScrollPanel.Properties();
        p.itemPrefab = Resources.Load("UILocal/Prefabs/MailPageItem") as GameObject;
        p.pageDistance = 1024;
        p.Data = temp.ToArray();
        p.layoutCallback = LayoutItems;
        p.makeItemCallback = MakeItem;
        // Six must agree with LayoutItems, whose loop always places exactly six items.
        p.itemsPerPage = 6;
        p.btnClickedCallback = OnBtnClicked;
        p.scrollPageChanged = OnPageChanged;
        pagePanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, p);
    }
    private void SetupArrow()
    {
        GameObject temp = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        temp.name = "Ani_Arrow";
        // The arrow prefab must contain LButton and RButton children; their clicks send
        // EnterPreviousPage and EnterNextPage to this object.
        leftArrow = temp.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "battlepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        rightArrow = temp.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "battlepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);

        temp.transform.localPosition = new Vector3(0, -15, -1);
    }
    private void SetupTopLeftUI()
    {
        OnlineEvent onlineEvent = Game.GameApp.Instance.ActivityData.OnlineEvent;
        // An active online event takes the top-left slot, and the prepaid gift button appears only
        // when there is no online event.
        if (onlineEvent != null)
        {
            OnlineEventUI.Show(aniTop, new Vector3(-440, 210, 0));
        }
        else if (Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
        {
            SetupPrepaidGiftButton(aniTop);
        }
    }
    private void SetupPrepaidGiftButton(GameObject parent)
    {
        var btn = PrepaidGiftButton.Show(parent, new Vector3(-431, 205, 0), string.Empty);

        MainUIGeneral.AddUIButtonMessage(btn.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btn.gameObject, "mailList", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(btn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(btn.gameObject);
    }
    private void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        nextPage = "StoreGiftPage";
        PlayLeave();
    }
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(this.PageContentsAni[0], "enter");
            contents.animation.AddClip(this.PageContentsAni[1], "leave");
        }
    }
    private void CleanPart()
    {
        contents = null;
        leftArrow = null;
        rightArrow = null;
        pagePanel = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void FakeHiding()
    {
        UnityEngine.Object.Destroy(contents);
        CleanPart();
    }

    private void LayoutItems(GameObject[] aniItems)
    {
        // Indexes 0-2 form the left column at x = -210 and 3-5 the right column at x = 210. Within
        // each column y is 100, -20 and -140, so index 4 lands at (210, -20).
        for (int i = 0; i < 6; i++)
        {
            Vector3 pos;
            pos = new Vector3();
            if (i / 3 == 0)
            {
                pos.x = itemUnit.x;
            }
            else
            {
                pos.x = itemUnit.x + itemXShift;
            }
            pos.y = itemUnit.y + itemYShift * (i % 3);

            aniItems[i].transform.localPosition = pos;
        }
    }
    private void EnterPage(int to)
    {
        page = to;
        pagePanel.Page = to;
    }
    private void OnPageChanged(TouchScrollPanel src)
    {
        // Reads the page back from the panel after a scroll, so the arrows follow it.
        page = pagePanel.Page;
        UpdateArrows();
    }
    private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter)
    {
        MailPageItem item = aniItem.GetComponent<MailPageItem>();
        if (item != null)
        {
            item.Mail = data as Game.Mail;
            UIButtonMessage msg = item.GetComponent<UIButtonMessage>();
            // An item can receive new data more than once. The button message, sound and
            // double-click preventer are added only when the item has none yet, so the handlers do
            // not stack. Clicks go to the scroll panel through the callbackAdapter method name.
            if (msg == null)
            {
                MainUIGeneral.AddUIButtonMessage(item.gameObject, pagePanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonSoundPlayer(item.gameObject, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(item.gameObject);
            }
        }
    }
    private void UpdateArrows()
    {
        List<Game.Mail> data = new List<Game.Mail>(playerData.Inbox.Values);
        // Gives the index of the last page: 13 mails give 2 + 0 = 2, 12 give 2 - 1 = 1, and an
        // empty inbox gives -1, which hides the right arrow on page 0.
        int maxpage = data.Count / 6 + (data.Count % 6 == 0 ? -1 : 0);

        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }
        if (page >= maxpage)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }
    private void OnGetMailInbox(WebMsg msg)
    {
        // Runs when the inbox reply arrives. The EnterPage(0) call after SetupUIWidgets overrides
        // the stored page, so a refetched inbox opens on the first page.
        SetupUIWidgets(tmp.PagePanel.gameObject);
        EnterPage(0);
    }
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    public void EnterPreviousPage()
    {
        pagePanel.PrevPage();
        UpdateArrows();
    }
    public void EnterNextPage()
    {
        pagePanel.NextPage();
        UpdateArrows();
    }
}
