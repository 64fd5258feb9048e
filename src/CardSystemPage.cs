/*
 * Builds and runs the card-system menu: a paged grid of buttons, each of which opens another page.
 * Awake fixes the entry list once. Show creates the panel, and SetupUIWidgets then builds a
 * "contents" child holding the title, the scrolling grid, the arrows and the enter/leave
 * animations. A click checks the feature gate and plays the leave clip; after a fixed delay,
 * FakeHiding destroys only the contents and the manager pushes the target page. Because contents
 * is then null, the next SetupUIWidgets call rebuilds everything under the kept panel, while Hide
 * destroys the panel itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;

public class CardSystemPage : UIPageManager.UIPage
{
    /// <summary>
    /// One menu entry; the list of these is handed to TouchScrollPanel as its data array, and each
    /// element comes back to MakeItem as an object.
    /// </summary>
    public class ItemData
    {
        /// <summary>
        /// String id of the button label, resolved through MainUIGeneral.FormatString in MakeItem.
        /// </summary>
        public int labelID;
        /// <summary>
        /// Passed to the button's DisplayInfo; the bag, surpass and reiki entries pass null here.
        /// </summary>
        public Activity activity;
        /// <summary>
        /// Page name copied to the button's pushPage and pushed on the manager after the leave
        /// animation.
        /// </summary>
        public string page = string.Empty;
        /// <summary>
        /// Key given to the button's CourseButton; it is only added the first time a button object
        /// is filled.
        /// </summary>
        public string courseNumber = string.Empty;
        /// <summary>
        /// OnBtnClicked passes this to Main.CheckFunctionState; if that returns false, the click
        /// does nothing.
        /// </summary>
        public string functionName = string.Empty;
        public ItemData(int id, string pageName, Activity activity, string courseNumber, string functionName = "")
        {
            this.labelID = id;
            this.page = pageName;
            this.activity = activity;
            this.courseNumber = courseNumber;
            this.functionName = functionName; //必須跟UIFeatureDefine.Key相同
        }
    }
    /// <summary>
    /// Needs at least two clips: index 0 is registered as "enter" and index 1 as "leave" in
    /// SetupAnimations.
    /// </summary>
    public AnimationClip[] contentsAni;
    /// <summary>
    /// Items sit at -x and +x, so the two columns are 2x apart; y is the vertical step between rows
    /// (see LayoutItems).
    /// </summary>
    [SerializeField]
    private Vector2 itemUnit = Vector2.zero;
    /// <summary>
    /// Vertical offset added to every grid slot and to the arrow object, so the two stay aligned.
    /// </summary>
    [SerializeField]
    private float itemYShift = 0f;

    /// <summary>
    /// Holds the target page between the click and the delayed OnLeaveCompleted call.
    /// </summary>
    private string pushPage;
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgetCollector;//FeedCard, CardRankup, CardBag, SaleCard
    private GameObject leftArrow;
    private GameObject rightArrow;
    private UIPageManager manager;
    private List<ItemData> itemData;
    private TouchScrollPanel itemPanel;
    /// <summary>
    /// Current scroll page. CleanPart does not reset it, so Show returns the grid to the page the
    /// user left.
    /// </summary>
    private int page;
    /// <summary>
    /// Only valid while SetupUIWidgets runs; SetupTopLeftUI attaches its widgets here before the
    /// field is cleared.
    /// </summary>
    private GameObject aniTop;

    #region 開放方法和屬性
    public override string Name
    {
        get { return "CardSystemPage"; }
    }
    /// <summary>
    /// Builds the widgets under the manager's panel and scrolls to the remembered page;
    /// SetupUIWidgets must come first because EnterPage needs itemPanel.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        this.SetupUIWidgets(p.PagePanel.gameObject);
		this.EnterPage(page);
    }

    /// <summary>
    /// DestroyImmediate removes the panel and its children at once; CleanUp then drops the stale
    /// references so a later Show creates a new panel.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        this.CleanUp();
    }

    /// <summary>
    /// Only usable while panel exists, that is between Show and Hide.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return this.panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    #endregion

    #region 由UI btn觸發的callbacks
    /// <summary>
    /// Course step is advanced before the feature check, so a tutorial step counts even when the
    /// feature is locked.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        ListButtonProperty item = src.GetComponent<ListButtonProperty>();
        if (!Main.Instance.CheckFunctionState(item.functionName, true))
        {
            return;
        }
        pushPage = item.pushPage;
        // Invoke calls OnLeaveCompleted by name 0.25 s later; the delay is fixed and not read from
        // the clip length.
        PlayAnimation("leave", "OnLeaveCompleted");
    }

    public void OnLeaveCompleted()
    {
        // FakeHiding must run before PushPage so the contents are gone when the next page appears,
        // while the panel stays for ConfigBack or a later Show.
        FakeHiding();
        manager.PushPage(pushPage);
    }
    public void OnLeaveCompleted2()
    {
        FakeHiding();
        // ConfigBack rebuilds the contents when the dialog returns.
        ConfigurationDialog.ShowV2(panel, ConfigBack);
    }
    public void LeaveTo(string page)
    {
        FakeHiding();
        manager.PushPage(page);
    }
    #endregion

    #region 因彈出另一視窗而被callback
    private void ConfigBack()
    {
        // No parent is passed because panel still exists; SetupUIWidgets only uses parent when
        // panel is null.
        SetupUIWidgets();
    }
    #endregion

    #region 其他
    private GameObject FeedCard
    {
        get { return widgetCollector.collects[0] as GameObject; }
    }
    private GameObject CardRankup
    {
        get { return widgetCollector.collects[1] as GameObject; }
    }
    private GameObject CardBag
    {
        get { return widgetCollector.collects[2] as GameObject; }
    }
    private GameObject SaleCard
    {
        get { return widgetCollector.collects[3] as GameObject; }
    }

    /// <summary>
    /// Fixed entry order: feed, rank-up, bag, sale, then surpass (only with the "CardSurpass"
    /// flag), then reiki, giving five or six entries. Each activity is the first activity found
    /// among the listed types.
    /// </summary>
    void Awake()
    {
        ActivityType[] feedFlownTypes = new ActivityType[] { 
            ActivityType.CardExp, ActivityType.CardSkill, ActivityType.CardFeedFee };
        ActivityType[] cardRankupflownTypes = new ActivityType[] { ActivityType.CardRankupFee };
        ActivityType[] cardSaleflownTypes = new ActivityType[] { ActivityType.CardSalePrice };

        ItemData[] itemArray = new ItemData[] {
		                new ItemData(5000142, "UIFeedCardPage", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(feedFlownTypes.ToList()), "FeedCard", "Feedcard"),
		                new ItemData(5000143, "UICardRankUp", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(cardRankupflownTypes.ToList()), "CardRankUp", "CardRankUp"),
		                new ItemData(5000144, "UICardBag", null, "CardBag", "CardBag"),
		                new ItemData(5000145, "UICardSale", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(cardSaleflownTypes.ToList()), "SaleCard", "SaleCard")
		        };
        itemData = itemArray.ToList();
        if (GameApp.Instance.SelfData.Flags.Contains("CardSurpass"))
        {
            itemData.Add(new ItemData(5020001, "SurpassPage", null, "SurpassCard", "SurpassCard"));
        }

        itemData.Add(new ItemData(5001714, "ReikiPage", null, "CardReiki", "Reiki"));
    }

    private void SetupUIWidgets(GameObject parent = null)
    {
        // Guard: contents is non-null only while the page is built, so repeated calls do not
        // duplicate widgets.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "CardSystemPanel";
            panel.AddComponent<UIPanel>();
        }

        // DayPassPage is pushed on top, but the contents below are still built.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "CardSystemContents";
        contents.transform.localPosition = Vector3.zero;

		// Order matters: SetupAniTop fills aniTop for SetupTopLeftUI, and SetupAnimations must run
		// before PlayAnimation.
		this.SetupAniTop();
        this.SetupItems();
        this.SetupArrow();
        this.SetupAnimations();
        this.SetupTopLeftUI();

        aniTop = null;

        PlayAnimation("enter", null);
    }
    /// <summary>
    /// The callback is a method name on this component, run by Invoke after 0.25 s; null plays the
    /// clip without a follow-up.
    /// </summary>
    void PlayAnimation(string clipName, string callback = null)
    {
        contents.animation.Play(clipName);
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }
    void SetupAniTop()
    {
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5003013), null, null, null, null);
        top.gameObject.name = "Ani_Top";
        aniTop = top.gameObject;
    }
    void SetupAnimations()
    {
        // contents is newly created on each build, so the component and both clips are normally
        // added every time.
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    void SetupItems()
    {
        TouchScrollPanel.Properties itemProp = new TouchScrollPanel.Properties();
        itemProp.itemPrefab = Resources.Load("UILocal/Prefabs/ListButton") as GameObject;
        // Eight items per page match the eight slots LayoutItems places; pages are 1024 units
        // apart when scrolling.
        itemProp.pageDistance = 1024f;
        itemProp.Data = itemData.ToArray();

        itemProp.layoutCallback = LayoutItems;
        itemProp.makeItemCallback = MakeItem;
        itemProp.itemsPerPage = 8;
        itemProp.btnClickedCallback = OnBtnClicked;
        itemProp.scrollPageChanged = OnPageChanged;
        itemProp.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        itemProp.pageIdxPosition = new Vector3(0f, -196f, -1f);

        itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, itemProp);

    }
    /// <summary>
    /// The arrows call EnterPreviousPage and EnterNextPage on this object by message name;
    /// UpdateArrows hides them at the ends.
    /// </summary>
    void SetupArrow()
    {
        GameObject arrowObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrowObj.name = "Ani_Arrow";

        leftArrow = arrowObj.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "systempageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = arrowObj.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "systempageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        arrowObj.transform.localPosition = new Vector3(0f, itemYShift, -1f);
    }
    /// <summary>
    /// An online event takes precedence; the prepaid gift button only appears when there is no
    /// online event.
    /// </summary>
    void SetupTopLeftUI()
    {
        OnlineEvent olEvent = GameApp.Instance.ActivityData.OnlineEvent;
        if (olEvent != null)
        {
            OnlineEventUI.Show(aniTop, new Vector3(-440f, 210f, 0f));
        }
        else if (GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
        {
            SetupPrepaidGiftButton(aniTop);
        }
    }
    void SetupPrepaidGiftButton(GameObject parent)
    {
        var preTicketBtn = PrepaidGiftButton.Show(parent, new Vector3(-431f, 205f, 0f), string.Empty);
        MainUIGeneral.AddUIButtonMessage(preTicketBtn.gameObject, this.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(preTicketBtn.gameObject, "cardSystem", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(preTicketBtn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(preTicketBtn.gameObject);
    }
    /// <summary>
    /// Same leave pattern as OnBtnClicked, but the target page is fixed to StoreGiftPage.
    /// </summary>
    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }
    public void OnLeaveCompleted_PrepaidGift()
    {
        FakeHiding();
        manager.PushPage("StoreGiftPage");
    }

    /// <summary>
    /// Slots 0-3 form the left column and 4-7 the right. From top to bottom, each column is at 1.5,
    /// 0.5, -0.5 and -1.5 times itemUnit.y, plus itemYShift. Example with itemUnit.y = 100 and
    /// shift 0: slots 0..3 get y = 150, 50, -50, -150. aniItems must hold at least 8 objects.
    /// </summary>
    void LayoutItems(GameObject[] aniItems)
    {
        for (int i = 0; i < 8; ++i)
        {
            Vector3 pos = new Vector3();
            pos.x = i / 4 == 0 ? -itemUnit.x : itemUnit.x;
            float y = i % 4 < 2 ? itemUnit.y : -itemUnit.y;
            if (i % 4 < 2)
            {
                if (i % 2 == 0)
                {
                    pos.y = ((y / 2f) + y + itemYShift);
                }
                else
                {
                    pos.y = ((y / 2f) + itemYShift);
                }
            }
            else
            {
                if (i % 2 == 0)
                {
                    pos.y = ((y / 2f) + itemYShift);
                }
                else
                {
                    pos.y = ((y / 2f) + y + itemYShift);
                }
            }

            aniItems[i].transform.localPosition = pos;
        }
    }
    /// <summary>
    /// Called for each data entry; callbackAdapter is the panel's message name, which is routed on
    /// to OnBtnClicked.
    /// </summary>
    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        ListButtonProperty item = aniItem.GetComponent<ListButtonProperty>();
        ItemData value = (ItemData)data;
        item.DisplayInfo(MainUIGeneral.FormatString(value.labelID), value.activity);
        item.pushPage = value.page;
        item.functionName = value.functionName;
        // Button objects can be refilled with new data; this check stops them from receiving a
        // second set of message, sound and course components.
        if (aniItem.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(aniItem, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(aniItem, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(aniItem);
            MainUIGeneral.AddCourseButton(aniItem, "cardSystem", value.courseNumber);
        }
    }
    void OnPageChanged(TouchScrollPanel src)
    {
        // Reads the page from the panel so that Show's EnterPage can restore it later.
        page = itemPanel.Page;
        UpdateArrows();
    }
    void UpdateArrows()
    {
        // Gives the index of the last page. Example: 6 items at 8 per page gives 0 + 0 = 0; 8
        // items gives 1 - 1 = 0; 9 items gives 1 + 0 = 1. With one page, both arrows stay hidden.
        int pages = itemData.Count / itemPanel.ItemsPerPage + ((itemData.Count % itemPanel.ItemsPerPage) == 0 ? -1 : 0);
        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }
        if (page >= pages)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }
    /// <summary>
    /// The page field is set here only when it is behind the panel's current page; otherwise it is
    /// left to OnPageChanged.
    /// </summary>
    void EnterPage(int to)
    {
        if (page < itemPanel.Page)
        {
            page = to;
        }
        itemPanel.Page = to;

    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, but CleanPart nulls contents at once so
    /// SetupUIWidgets can rebuild.
    /// </summary>
    void FakeHiding()
    {
        Destroy(contents);
        this.CleanPart();
    }

    void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }
    /// <summary>
    /// Used by Hide after the panel is destroyed; page is kept.
    /// </summary>
    void CleanUp()
    {
        this.CleanPart();
        panel = null;
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
