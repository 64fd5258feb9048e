/*
 * Builds and drives the main UI's persistent top bar and bottom strip of page buttons. Show loads
 * the panel prefab under the given page's panel and creates one button per entry of three parallel
 * arrays (sprite names, page names, function names). It then seeds the bars and calls Refresh.
 * Refresh copies player data into labels, tweens the experience and stamina bars, restarts the
 * named countdown coroutines, and rechecks button locks when the level changes. Clicking a page
 * button pops the page stack to its root and pushes that page, while the stamina package button
 * asks the server for a reward inside timed windows. A loading box is shared by callers identified
 * by strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;

public class TopFrame : UIPageManager.UIPage
{
	/// <summary>
	/// Each value's position is its index into WidgetsCollector.collects, because GetWidget casts
	/// the enum to int, so the order must match the prefab's collector list.
	/// </summary>
	private enum Widget
	{
		GoodsTime,
		Gold,
		GoodsStatus,
		ExpBar,
		Coin,
		GoodsBar,
		LV,
		Name,
		BottomButtons,
		GoodsTitle,
		EXPTitle,
		GoodsTimeTitle,
		TopInfoBar,
        TopBarBG,
		VitalityTimeTitle,
		PvpBar1,
		PvpBar2,
		PvpBar3,
        VitLabel,
        StaminaPackage,
	};
	
    /// <summary>
    /// Assigned in the inspector and instantiated once per page button.
    /// </summary>
    [SerializeField]
    private GameObject pageButtonPrefab;
    private GameObject[] pageBtns;
    /// <summary>
    /// Layout values: buttons are spread evenly across pageButtonWidth, centred on pageButtonX, at
    /// height pageButtonY.
    /// </summary>
    private float pageButtonY = -271;
    private float pageButtonWidth = 837;
    private float pageButtonX = -1;
    /// <summary>
    /// Index i pairs with pageNames[i] and funcNames[i], so all three arrays must keep the same
    /// length and order. Each name plus "a" is the highlighted sprite.
    /// </summary>
    private string[] pageBtnSpriteNames = { "01_p09_1", "01_p10_1", "01_p19_1", "01_p11_1", "01_p12_1", "01_p13_1", "01_p14_1", "01_p15_1", "01_p16_1", "01_p17_1" };
    /// <summary>
    /// Used both as each button's GameObject name and as the page name pushed to the manager.
    /// SetButtonLock and PageIndex look buttons up by these names.
    /// </summary>
    private string[] pageNames = { "BattlePage", "ActivityPage", "ArenaPage", "CardGroupPage", "CardSystemPage", "StorePage", "GachaPage", "MailListPage", "FriendPage", "SystemPage"};
    private string[] funcNames = { "Battle", "Activity", "PVP", "CardGroup", "CardSystem", "Store", "Gacha", "Mail", "Friend", "System"};
    /// <summary>
    /// A value of -1 means no page is selected, so UpdatePageBtnSelection draws every button in its
    /// unselected state.
    /// </summary>
    private int selectedIndex = -1;
    private GameObject panel;
    private WidgetsCollector widgetCollector;
    private UIPageManager manager;
    /// <summary>
    /// Each of these properties looks the widget up again on every access, so any of them throws
    /// once CleanUp has cleared widgetCollector.
    /// </summary>
    private UISlider expBar { get { return GetWidget(Widget.ExpBar).GetComponent<UISlider>(); } }
    private UISlider goodsBar { get { return GetWidget(Widget.GoodsBar).GetComponent<UISlider>(); } }
    private UILabel goodsStatus { get { return GetWidget(Widget.GoodsStatus).GetComponent<UILabel>(); } }
    private UILabel goodsTime { get { return GetWidget(Widget.GoodsTime).GetComponent<UILabel>(); } }
    private UILabel coin { get { return GetWidget(Widget.Coin).GetComponent<UILabel>(); } }
    private UILabel gold { get { return GetWidget(Widget.Gold).GetComponent<UILabel>(); } }
    private UILabel lv { get { return GetWidget(Widget.LV).GetComponent<UILabel>(); } }
    private UILabel nameLabel { get { return GetWidget(Widget.Name).GetComponent<UILabel>(); } }
    private UILabel goodsTitle { get { return GetWidget(Widget.GoodsTitle).GetComponent<UILabel>(); } }
    private UILabel expTitle { get { return GetWidget(Widget.EXPTitle).GetComponent<UILabel>(); } }
    private UILabel goodsTimeTitle { get { return GetWidget(Widget.GoodsTimeTitle).GetComponent<UILabel>(); } }
    private GameObject bottomBtns { get { return GetWidget(Widget.BottomButtons); } }
    private GameObject topInfoBar { get { return GetWidget(Widget.TopInfoBar); } }
    private GameObject topBar { get { return GetWidget(Widget.TopBarBG); } }
    
    private UILabel vitalityTimeTitle { get { return GetWidget(Widget.VitalityTimeTitle).GetComponent<UILabel>(); } }
    private UILabel vitalityTitle { get { return GetWidget(Widget.VitLabel).GetComponent<UILabel>(); } }
    private GameObject staminaPackage { get { return GetWidget(Widget.StaminaPackage); } }

    /// <summary>
    /// Number of PVP bar slots currently drawn as full. UpdatePvpBar moves it one step at a time
    /// toward SelfData.Vitality.
    /// </summary>
    private int lastVitality;
    /// <summary>
    /// Names of callers that asked for the loading box. Duplicates are kept, and each Remove call
    /// drops a single entry.
    /// </summary>
    private List<string> scriptCallStack;
    private UILoadingBox uiLoadingBox = null;
    
    public TopFrame() { }

    public override string Name { get { return "TopFrame"; } }

    public override void Show(UIPageManager.UIPage p)
    {
        // A non-null panel means the frame is already built, so repeated Show calls do nothing.
        if (panel != null) return;
        SetupUIWidgets(p.PagePanel.gameObject);
        SetupLogicData();
    }

    public override void Hide()
    {
        // CleanUp clears panel afterwards, so the next Show builds everything again.
        DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// Valid only between Show and Hide, while panel exists.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Initialize(UIPageManager manager) { this.manager = manager; }
    
    /// <summary>
    /// Receives clicks from both the stamina package button and every page button, all wired
    /// through UIButtonMessage in SetupUIWidgets.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (src == staminaPackage)
        {
            // A package can be claimed when a window covers the current time and the last claim
            // fell on an earlier day or outside that window. SetupStaminaPackageBtn and
            // StaminaPackageTimeCountDown use the same test.
            DateTimeOffset now = ServerTime.Now;
            DateTimeOffset record_time = ServerTime.ConvertUnixTime(Game.GameApp.Instance.SelfData.StaminaPackageTime);
            StaPackageSetting current = CommonData.Instance.GameSettings.GetStaminaPackage(now);
            if (current != null)
            {
                //未領取體力包
                if (record_time.Date < now.Date || !(current.CompareTimeRange(record_time)))
                {
                    // The server reply decides the message: success shows the amount gained,
                    // MaxValue shows a full-stamina notice, and any other result shows no box.
                    Game.GameApp.Instance.MsgHandler.GetStaminaPackage(delegate (WebMsg msg)
                    {
                        Game.GetStaminaPackageMsg m = (Game.GetStaminaPackageMsg)msg;
                        UIMessageBox box = null;
                        if (m.m_Result == Game.StaminaPackageResult.Success)
                        {
                            box = UIMessageBox.Show(PagePanel, string.Empty, string.Format(MainUIGeneral.FormatString(5025201), m.m_Increase), MainUIGeneral.FormatString(5000014), delegate ()
                            {
                                Refresh();
                            });
                        }
                        else if (m.m_Result == Game.StaminaPackageResult.MaxValue)
                        {
                            box = UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5025203), MainUIGeneral.FormatString(5000014), delegate ()
                            {
                                Refresh();
                            });
                        }
                        // Gives the box a z 10 less than the top info bar's, the same placement
                        // used for every message box in this method.
                        if (box != null)
                        {
                            Vector3 pos0 = box.transform.localPosition;
                            pos0.z = topInfoBar.transform.localPosition.z - 10;
                            box.transform.localPosition = pos0;
                        }
                    });
                }
                else
                {
                    // A window is open but the claim has already been made inside it.
                    UIMessageBox box = UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5025205), MainUIGeneral.FormatString(5000014), null);
                    Vector3 pos0 = box.transform.localPosition;
                    pos0.z = topInfoBar.transform.localPosition.z - 10;
                    box.transform.localPosition = pos0;
                }
            }
            else
            {
                // No window is open, so this picks the one whose start hour comes soonest. Hours
                // already passed count as 24. Example: at 13:00 with windows starting at 12 and
                // 18, the values are 24 and 5, so the 18 o'clock window wins. Minutes are ignored.
                List<StaPackageSetting> staPackages = CommonData.Instance.GameSettings.GetStaminaPackages();
                StaPackageSetting nearTime = staPackages[0];
                foreach (StaPackageSetting temp in staPackages)
                {
                    int value0 = (temp.m_StartTime.Hour - now.Hour) > 0 ? temp.m_StartTime.Hour - now.Hour : 24;
                    int value1 = (nearTime.m_StartTime.Hour - now.Hour) > 0 ? nearTime.m_StartTime.Hour - now.Hour : 24;
                    if (temp != current && value0 < value1)
                    {
                        nearTime = temp;
                    }
                }
                // Formats exactly the first two windows from the list, plus the nearest start
                // hour, so the settings must hold at least two packages.
                string text = string.Format(MainUIGeneral.FormatString(5025202), staPackages[0].m_StartTime.TimeStr, staPackages[0].m_EndTime.TimeStr, staPackages[1].m_StartTime.TimeStr, staPackages[1].m_EndTime.TimeStr, nearTime.m_StartTime.Hour);
                UIMessageBox box = UIMessageBox.Show(PagePanel, string.Empty, text, MainUIGeneral.FormatString(5000014), null);
                Vector3 pos0 = box.transform.localPosition;
                pos0.z = topInfoBar.transform.localPosition.z - 10;
                box.transform.localPosition = pos0;
            }
        }
        else
        {
            // Matches the sender by reference. A sender that is no page button changes nothing.
            for (int i = 0; i < pageBtns.Length; i++)
            {
                if (pageBtns[i] == src) { selectedPage = i; break; }
            }
        }
    }

    public void HideTopInfoBar(bool hide)
    {
        // The info bar and its background are toggled together.
        topInfoBar.SetActive(!hide);
        topBar.SetActive(!hide);
    }
    
    public void HidePageButton(bool hide)
    {
        bottomBtns.SetActive(!hide);
        // When the strip is shown again, the sprites are redrawn to match selectedIndex.
        if (!hide) { UpdatePageBtnSelection(); }
    }

    /// <summary>
    /// Disables only the click forwarders, so the buttons stay visible but clicks no longer reach
    /// OnBtnClicked.
    /// </summary>
    public void deactivePageButtons(bool disable)
    {
        foreach (UIButtonMessage m in bottomBtns.GetComponentsInChildren<UIButtonMessage>())
        {
            m.enabled = !disable;
        }
    }

    /// <summary>
    /// Recomputes the lock marker of every button from its function name. Refresh calls this only
    /// when the level changes.
    /// </summary>
    public void UpdatePageButtonsLock()
    {
        for (int i = 0; i < pageBtns.Length; ++i)
        {
            bool isLock = !Main.Instance.CheckFunctionState(funcNames[i], false);
            SetButtonLock(pageBtns[i], isLock);
        }
    }

    public Vector3 bottomBtnPosition { get { return bottomBtns.transform.position; } }
    
    /// <summary>
    /// The setter does the page switch. Reselecting is ignored only when the index matches and the
    /// top page already has that name. For example, tapping Store while a sub-page sits above Store
    /// pops back to the root and pushes Store again. The function check runs before selectedIndex
    /// changes, so a refused tap keeps the old highlight.
    /// </summary>
    int selectedPage { 
        get { return selectedIndex; } 
        set { 
            if (selectedIndex == value && pageNames[value] == manager.Peek().Name || string.IsNullOrEmpty(pageNames[value])) { return; }
            //判斷開放功能
            if (!Main.Instance.CheckFunctionState(funcNames[value], true)) { return; }
            selectedIndex = value;
            StartCoroutine(
                manager.PopPagesTo(0, delegate()
                {
                    // Reads selectedIndex when the pop finishes, then notifies CourseManager
                    // through the CourseButton added in SetupUIWidgets before pushing the page.
                    CourseManager.Instance.NextStep(pageBtns[selectedIndex].GetComponent<CourseButton>());
                    manager.PushPage(pageNames[selectedIndex]);
                    UpdatePageBtnSelection();
                }));
        }
    }
    
    /// <summary>
    /// Relies on GetComponentsInChildren returning buttons in creation order, so that btns[i]
    /// matches pageBtnSpriteNames[i]. The selected button uses its "a" sprite in every state. The
    /// others show the base sprite normally and the "a" sprite on hover or press.
    /// </summary>
    void UpdatePageBtnSelection()
    {
        UIImageButton[] btns = bottomBtns.GetComponentsInChildren<UIImageButton>();
        for (int i = 0; i < btns.Length; ++i)
        {
            if (i == selectedIndex)
            {
                string sprite = pageBtnSpriteNames[i] + "a";
                btns[i].normalSprite = btns[i].hoverSprite = btns[i].pressedSprite = btns[i].disabledSprite = sprite;
                // UpdateImage makes the button apply the sprite names just assigned.
                btns[i].gameObject.SendMessage("UpdateImage");
            }
            else
            {
                string s = pageBtnSpriteNames[i] + "a";
                btns[i].normalSprite = btns[i].disabledSprite = pageBtnSpriteNames[i];
                btns[i].hoverSprite = btns[i].pressedSprite = s;
                btns[i].gameObject.SendMessage("UpdateImage");
            }
        }
    }
    
    /// <summary>
    /// Shows the child named "Lock" while locked. The ArenaPage button also carries a fire effect
    /// only while unlocked. The effect is named "Fire" so later calls find it and never add a
    /// second one.
    /// </summary>
    void SetButtonLock(GameObject go, bool isLock)
    {
        Transform l = go.transform.FindChild("Lock");
        if (l != null) { NGUITools.SetActive(l.gameObject, isLock); }
        
        if (go.name == "ArenaPage")
        {
            Transform fire = go.transform.FindChild("Fire");
            if (isLock && fire != null) { Destroy(fire.gameObject); }
            else if (!isLock && fire == null)
            {
                GameObject g = NGUITools.AddChild(go, Resources.Load("UILocal/SFX/01_p19_fire") as GameObject);
                g.name = "Fire";
            }
        }
    }

    /// <summary>
    /// The 'as' cast yields null when an entry isn't a GameObject.
    /// </summary>
    GameObject GetWidget(Widget widget) { return widgetCollector.collects[(int)widget] as GameObject; }
    /// <summary>
    /// Indices 0 to 2 map to the three PVP bars, and any other index returns null. Callers must
    /// therefore keep the index within 0 to 2.
    /// </summary>
    UISlider GetPvpBar(int index)
    {
        UISlider slider = null;
        switch (index)
        {
            case 0: slider = GetWidget(Widget.PvpBar1).GetComponent<UISlider>(); break;
            case 1: slider = GetWidget(Widget.PvpBar2).GetComponent<UISlider>(); break;
            case 2: slider = GetWidget(Widget.PvpBar3).GetComponent<UISlider>(); break;
        }
        return slider;
    }
    
    /// <summary>
    /// Points regained per recovery and seconds per recovery, read from the level table for the
    /// current level on every access.
    /// </summary>
    int vitalityRecoverAmount { get { return CommonData.Instance.PlayerLevelDataTable.Get(Game.GameApp.Instance.SelfData.Level).m_VitalityRecovery; } }
    int vitalityRecoverTime { get { return (int)CommonData.Instance.PlayerLevelDataTable.Get(Game.GameApp.Instance.SelfData.Level).m_VitalityRecoveryTime; } }
    /// <summary>
    /// A value of -1 means the vitality countdown has never started. Refresh stops the coroutine
    /// only when it holds another value.
    /// </summary>
    int vitalityTimeRemain = -1;

    /// <summary>
    /// Level for which button locks were last computed. The initial -1 makes the first Refresh
    /// compute them.
    /// </summary>
    private int userRankDirty = -1;
    /// <summary>
    /// Same as Show but waits ten seconds between building widgets and loading data.
    /// </summary>
    IEnumerator ShowCoroutine(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
        yield return new WaitForSeconds(10.0f);
        SetupLogicData();
    }

    void SetupUIWidgets(GameObject parent)
    {
        GameObject prefab = Resources.Load("UILocal/Prefabs/TopFramePanel") as GameObject;
        panel = NGUITools.AddChild(parent, prefab);
        widgetCollector = panel.GetComponent<WidgetsCollector>();
        //UIPage Button Setup
        float distance = (pageBtnSpriteNames.Length <= 1) ? 0 : (pageButtonWidth / (pageBtnSpriteNames.Length - 1));
        pageBtns = new GameObject[pageBtnSpriteNames.Length];
        for (int i = 0; i < pageBtnSpriteNames.Length; ++i)
        {
            pageBtns[i] = NGUITools.AddChild(bottomBtns, pageButtonPrefab);
            pageBtns[i].name = pageNames[i];
            pageBtns[i].transform.localPosition = new Vector3(-distance * ((pageBtnSpriteNames.Length - 1) / 2.0f - i) + pageButtonX, pageButtonY, 0f);
            UIImageButton btn = pageBtns[i].GetComponent<UIImageButton>();
            btn.normalSprite = pageBtnSpriteNames[i];
            // The disabled state starts on the "a" sprite. UpdatePageBtnSelection later resets it
            // to the base sprite for unselected buttons.
            btn.disabledSprite = btn.normalSprite+"a";
            btn.hoverSprite = btn.pressedSprite = btn.normalSprite + "a";
            btn.target.spriteName = pageBtnSpriteNames[i];
            btn.target.MakePixelPerfect();
            
            //Check Lock State
            SetButtonLock(btn.gameObject, !Main.Instance.CheckFunctionState(funcNames[i], false));

            //Click Message
            MainUIGeneral.AddUIButtonMessage(pageBtns[i], gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
            // The CourseButton added here is what selectedPage passes to CourseManager.
            MainUIGeneral.AddCourseButton(pageBtns[i], "main", pageNames[i]);
            MainUIGeneral.AddUIButtonSoundPlayer(pageBtns[i], MainUIGeneral.SoundAgree);
        }
        // Reuses an existing KeyBindButton so that repeated Show calls don't stack components.
        KeyBindButton escButton = gameObject.GetComponent<KeyBindButton>();
        if (escButton == null) escButton = gameObject.AddComponent<KeyBindButton>();
        escButton.Initialize(gameObject, KeyCode.Escape);
        
        // Badges are attached to buttons found by page name. PageIndex returns -1 for an absent
        // name, which would be an invalid index, so these names must exist in pageNames.
        var infoLable = UIBottomStater.Show(pageBtns[PageIndex("MailListPage")], new Vector3(31f, 35f, 0), StaterManager.Type.Mail);
        // Makes the mail badge label pulse between full alpha and 0.4 every half second.
        TweenAlpha mailNewTween = infoLable.label.gameObject.AddComponent<TweenAlpha>();
        mailNewTween.to = 0.4f;
        mailNewTween.duration = 0.5f;
        mailNewTween.style = UITweener.Style.PingPong;
        mailNewTween.Reset();
        mailNewTween.Play(true);
        UIBottomStater.Show(pageBtns[PageIndex("FriendPage")], new Vector3(40f, 35f, 0), StaterManager.Type.Friend);
        UILogoStater.Show(pageBtns[PageIndex("BattlePage")], new Vector3(40f, 35f, 0), StaterManager.Type.Battle, "LogoStater");
        UILogoStater.Show(pageBtns[PageIndex("ActivityPage")], new Vector3(40f, 35f, 0), StaterManager.Type.ActBattle, "LogoStater");
        UILogoStater.Show(pageBtns[PageIndex("StorePage")], new Vector3(0f, 0f, 0), StaterManager.Type.StoreActivity, "StoreStater");
        UIBottomStater.Show(pageBtns[PageIndex("GachaPage")], new Vector3(40f, 35f, 0), StaterManager.Type.FriendGacha);

        //update text
        goodsTitle.text = CommonData.Instance.TranslatedString(5000010);
        expTitle.text = CommonData.Instance.TranslatedString(5003011);
        goodsTimeTitle.pivot = UIWidget.Pivot.Left;
        goodsTimeTitle.text = CommonData.Instance.TranslatedString(5003012);
        vitalityTitle.text = MainUIGeneral.FormatString(5001555);
        // The stamina countdown is written into goodsTimeTitle by GoodsTimeCountDown, so this
        // label is switched off.
        goodsTime.enabled = false;

        //体力包按钮text
        staminaPackage.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5025200);
        MainUIGeneral.AddUIButtonMessage(staminaPackage, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(staminaPackage, "main", "staminaPackage");
        MainUIGeneral.AddUIButtonSoundPlayer(staminaPackage, MainUIGeneral.SoundAgree);
        // Sets the package button's starting look. StaminaPackageTimeCountDown keeps it current
        // later.
        SetupStaminaPackageBtn();
    }

    /// <summary>
    /// Linear search returning the first match, or -1 if the name is absent.
    /// </summary>
    int PageIndex(string pageName)
    {
        int index = -1;
        for (int i = 0; i < pageNames.Length; ++i)
            if (pageNames[i] == pageName) { index = i; break; }
        return index;
    }

    /// <summary>
    /// Sets the bars directly without tweens, so the first Refresh finds equal values and starts no
    /// animation. Example: 30 of 120 exp gives 0.25. Beyond the table's max level the bar shows 0.
    /// The thumb is hidden at exactly empty or full.
    /// </summary>
    void InitBar()
    {
        //Update EXP Bar
        PlayerData self = GameApp.Instance.SelfData;
        float fromValue;
        if (self.Level <= CommonData.Instance.PlayerLevelDataTable.GetMaxLevel()) { fromValue = (float)self.Exp / (float)self.NextLvExp; }
        else { fromValue = 0f; }
        expBar.sliderValue = fromValue;
        expBar.thumb.gameObject.SetActive((fromValue != 1f) && (fromValue != 0f));

        //Update Goods Bar
        float fromValue2 = (float)self.StaminaTotal / (float)self.MaxStamina;
        // Stamina can exceed its maximum, so the ratio is clamped. For example, 130 of 100 gives
        // 1.
        fromValue = Mathf.Clamp(fromValue2, 0f, 1f);
        goodsBar.sliderValue = fromValue;
        goodsBar.thumb.gameObject.SetActive((fromValue != 1f) && (fromValue != 0f));

        lastVitality = GameApp.Instance.SelfData.Vitality;
        // The first Vitality slots are filled and the rest emptied, which assumes vitality stays
        // within the three bars.
        for (int i = 0; i < lastVitality; ++i) { GetPvpBar(i).sliderValue = 1f; }
        for (int i = lastVitality; i < 3; ++i) { GetPvpBar(i).sliderValue = 0f; }
    }
    
    void SetupLogicData()
    {
        // InitBar runs first so that Refresh compares against current values instead of animating
        // from stale ones.
        InitBar();
        Refresh();
    }

    public void Refresh()
    {
        // Refresh can be reached from message box callbacks or OnApplicationPause after Hide. It
        // does nothing while no panel exists.
        if (panel == null) return;

        PlayerData self = GameApp.Instance.SelfData;
        lv.text = CommonData.Instance.TranslatedString(5000071) + self.Level.ToString();
        nameLabel.text = self.Name;
        coin.text = self.SilverCoin.ToString();
        gold.text = self.GoldCoin.ToString();
        
        //Update EXP Bar
        float toValue = (self.Level <= CommonData.Instance.PlayerLevelDataTable.GetMaxLevel()) ? ((float)self.Exp / (float)self.NextLvExp) : 0f;
        // Animates from the slider's current value, and only when the value changed.
        if (toValue != expBar.sliderValue) StartCoroutine(TweenSlider(expBar, expBar.sliderValue, toValue, 0.5f));
        
        //Update Goods Bar
        toValue = Mathf.Clamp((float)self.StaminaTotal / (float)self.MaxStamina, 0f, 1f);
        if (toValue != goodsBar.sliderValue) StartCoroutine(TweenSlider(goodsBar, goodsBar.sliderValue, toValue, 0.5f));

        // Unity stops a coroutine by name only if it was started by name, so starting and stopping
        // both use the string. That restarts the countdown cleanly.
        StopCoroutine("GoodsTimeCountDown");
        StartCoroutine("GoodsTimeCountDown");

        //Update Pvp Bar
        UpdatePvpBar();
        if (vitalityTimeRemain != -1) StopCoroutine("VitalityTimeCountDown");
        int missing = (self.MaxVitality - self.RawVitality);
        // Missing points are divided by points per recovery and rounded up, multiplied by seconds
        // per recovery, then the seconds since the last vitality update are subtracted. Example: 3
        // missing, 2 per recovery, 600 s each gives 2*600 = 1200. If 200 s have passed, 1000
        // remain. The recovery amount must be nonzero.
        vitalityTimeRemain = missing / vitalityRecoverAmount + ((missing%vitalityRecoverAmount == 0) ? 0 : 1);
        vitalityTimeRemain *= vitalityRecoverTime;
        vitalityTimeRemain = vitalityTimeRemain - (int)(ServerTime.TimeStamp - self.VitalityUpdateTime);
        // Never negative, so a long absence shows 00:00 instead of a negative time.
        vitalityTimeRemain = Mathf.Max(0, vitalityTimeRemain);
        StartCoroutine("VitalityTimeCountDown");
        SetupStaminaPackageBtn();


        StopCoroutine("StaminaPackageTimeCountDown");
        StartCoroutine("StaminaPackageTimeCountDown");
        // Locks are recomputed only when the level differs from the last refresh.
        if (userRankDirty != self.Level)
        {
            UpdatePageButtonsLock();
            userRankDirty = self.Level;
        }
    }

    /// <summary>
    /// Invoked half a second after each bar step to allow the next step.
    /// </summary>
    void continuePvpBar()
    {
        canUpdateBar = true;
        UpdatePvpBar();
    }

    bool canUpdateBar = true;
    /// <summary>
    /// Each call moves one slot toward SelfData.Vitality over 0.5 s. canUpdateBar blocks
    /// overlapping steps, and the Invoke chain continues until the counts match. Example:
    /// lastVitality 3 and Vitality 1 empties slot 2, then half a second later slot 1.
    /// </summary>
    void UpdatePvpBar()
    {
        if (!canUpdateBar) return;

        PlayerData self = GameApp.Instance.SelfData;
        if (lastVitality != self.Vitality)
        {
            if (lastVitality > self.Vitality)
            {
                UISlider slider = GetPvpBar(lastVitality - 1);
                StartCoroutine(TweenSlider(slider, slider.sliderValue, 0f, 0.5f));
                lastVitality--;
            }
            else
            {
                UISlider slider = GetPvpBar(lastVitality);
                StartCoroutine(TweenSlider(slider, slider.sliderValue, 1f, 0.5f));
                lastVitality++;
            }
            canUpdateBar = false;
            Invoke("continuePvpBar", 0.5f);
        }
    }

    /// <summary>
    /// Applies the same availability test as OnBtnClicked. Any old TweenColor is removed first so
    /// repeated calls never stack tweens. An available package gets sprite 0 and a label pulsing
    /// white and red. Otherwise the button gets sprite 1 and a grey label.
    /// </summary>
    void SetupStaminaPackageBtn()
    {
        DateTimeOffset now = ServerTime.Now;
        DateTimeOffset record_time = ServerTime.ConvertUnixTime(Game.GameApp.Instance.SelfData.StaminaPackageTime);
        StaPackageSetting current = CommonData.Instance.GameSettings.GetStaminaPackage(now);
        string[] sprites = new string[] { "01_p027", "01_p027_A" };
        UIImageButton btn = staminaPackage.GetComponent<UIImageButton>();
        UILabel lb = staminaPackage.GetComponentInChildren<UILabel>();
        TweenColor tween = lb.gameObject.GetComponent<TweenColor>();
        if(tween != null)
        {
            Destroy(tween);
        }
        if (current != null)//現在有體力包
        {
            if (record_time.Date < now.Date || !(current.CompareTimeRange(record_time)))
            {
                btn.normalSprite = sprites[0];
                btn.pressedSprite = sprites[0];
                btn.hoverSprite = sprites[0];
                btn.disabledSprite = sprites[0];
                btn.target.spriteName = sprites[0];
                tween = lb.gameObject.AddComponent<TweenColor>();
                tween.from = Color.white;
                tween.to = Color.red;
                tween.style = UITweener.Style.PingPong;
                tween.duration = 0.5f;
                tween.Reset();
                tween.Play(true);
                return;
            }
            
        }
        btn.normalSprite = sprites[1];
        btn.pressedSprite = sprites[1];
        btn.hoverSprite = sprites[1];
        btn.disabledSprite = sprites[1];
        btn.target.spriteName = sprites[1];
        lb.color = Color.gray;
    }
    

    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming the app re-runs Refresh, which recomputes the countdowns from server time.
        if (pauseStatus == false) { Refresh(); }
    }
    
    /// <summary>
    /// Interpolates linearly from fromValue to toValue over timeInSec using frame time. The
    /// do-while sets at least one frame. The thumb stays visible during the move and is hidden at
    /// the end when the target is at 0 or at or above 1. If assigning the value throws, the
    /// coroutine ends.
    /// </summary>
    IEnumerator TweenSlider(UISlider slider, float fromValue, float toValue, float timeInSec)
    {
        float timePassed = 0;
        slider.thumb.gameObject.SetActive(true);
        toValue = Mathf.Clamp(toValue, 0f, 100f);
        do
        {
            try { slider.sliderValue = Mathf.Lerp(fromValue, toValue, Mathf.Clamp01(timePassed / timeInSec)); }
            catch { yield break; }
            yield return null; timePassed += Time.deltaTime;
        } while (timePassed < timeInSec);
        if (toValue >= 1f || toValue <= 0f) { slider.thumb.gameObject.SetActive(false); }
        slider.sliderValue = toValue;
    }
    
    IEnumerator VitalityTimeCountDown()
    {
        int lastRemain;
        do
        {
            // Shows time to the next single recovery, not to full vitality. Example: 1000 s
            // remaining with 600 s per recovery shows 400 s, that is 06:40. Each time this reaches
            // 0, another bar step is triggered.
            int timeLeft = vitalityTimeRemain % vitalityRecoverTime;
            int minutes =  timeLeft / 60;
            int seconds =  timeLeft % 60;
            try
            {
                vitalityTimeTitle.text = CommonData.Instance.TranslatedString(5003012) + " " + string.Format("{0:00}:{1:00}", minutes, seconds);
                if (timeLeft == 0) { UpdatePvpBar(); }
            }
            catch { yield break; }
            yield return new WaitForSeconds(1.0f);
            // Post-decrement, so the loop ends after the pass in which the counter was 0.
            lastRemain = vitalityTimeRemain--;
        } while (lastRemain > 0);
    }
    
    /// <summary>
    /// Runs StaminaFullRegenSeconds + 1 times, once per second. Each pass re-reads the seconds to
    /// the next stamina point from player data. The count is shown orange when stamina is full and
    /// green otherwise. A reading of 0 tweens the goods bar to the current ratio.
    /// </summary>
    IEnumerator GoodsTimeCountDown()
    {
        string formatText = CommonData.Instance.TranslatedString(5003012) + " {0:00}:{1:00}";
        int totalTime = GameApp.Instance.SelfData.StaminaFullRegenSeconds;
        while (totalTime >= 0)
        {
            int leftTime = GameApp.Instance.SelfData.StaminaRegenSeconds;
            int minutes = leftTime / 60;
            int seconds = leftTime % 60;
            goodsTimeTitle.text = string.Format(formatText, minutes, seconds);
            string color = (GameApp.Instance.SelfData.StaminaTotal >= GameApp.Instance.SelfData.MaxStamina) ? "FF9900" : "00FF00";
            if (leftTime == 0)
            {
                float percent = Mathf.Clamp((float)GameApp.Instance.SelfData.StaminaTotal / (float)GameApp.Instance.SelfData.MaxStamina, 0f, 1f);
                if (percent != goodsBar.sliderValue) StartCoroutine(TweenSlider(goodsBar, goodsBar.sliderValue, percent, 0.5f));
            }
            // NGUI colour markup: only the current value is tinted, and the maximum stays in the
            // default colour.
            goodsStatus.text = string.Format("[{2}]{0}[-]/{1}", GameApp.Instance.SelfData.StaminaTotal, GameApp.Instance.SelfData.MaxStamina, color);
            yield return new WaitForSeconds(1f);
            totalTime--;
        }
    }

    /// <summary>
    /// Polls availability every ten seconds and redraws the package button only when availability
    /// changes. It loops until Refresh or CleanUp stops it by name.
    /// </summary>
    IEnumerator StaminaPackageTimeCountDown()
    {
        DateTimeOffset now;
        DateTimeOffset record_time;
        StaPackageSetting current;
        bool current_state;
        bool last_state;
        now = ServerTime.Now;
        record_time = ServerTime.ConvertUnixTime(Game.GameApp.Instance.SelfData.StaminaPackageTime);
        current = CommonData.Instance.GameSettings.GetStaminaPackage(now);
        current_state = (current != null && (record_time.Date < now.Date || !(current.CompareTimeRange(record_time))));
        last_state = current_state;
        while (true)
        {
            yield return new WaitForSeconds(10f);
            now = ServerTime.Now;
            record_time = ServerTime.ConvertUnixTime(Game.GameApp.Instance.SelfData.StaminaPackageTime);
            current = CommonData.Instance.GameSettings.GetStaminaPackage(now);
            current_state = (current != null && (record_time.Date < now.Date || !(current.CompareTimeRange(record_time))));
            if(current_state != last_state)
            {
                SetupStaminaPackageBtn();
                last_state = current_state;
            }
        }
    }

    /// <summary>
    /// The first caller creates the box at the BottomZShift child, shifted 10 in z, with a 0.5 s
    /// delay. Later callers only add their name to the list.
    /// </summary>
    public void ShowUILoadingBox(string scriptCalled)
    {
        if (scriptCallStack == null) scriptCallStack = new List<string>();

        if (uiLoadingBox == null)
        {
            Vector3 pos0 = panel.transform.FindChild("BottomZShift").localPosition;
            pos0.z -= 10;
            uiLoadingBox = UILoadingBox.Show(panel, pos0, 0.5f);
        }
        scriptCallStack.Add(scriptCalled);
    }

    /// <summary>
    /// Delay and background state apply only when this call creates the box. If a box already
    /// exists, only the name is recorded.
    /// </summary>
    public void ShowUILoadingBox(string scriptCalled, float delay, bool backgroundState)
    {
        if (scriptCallStack == null) scriptCallStack = new List<string>();

        if (uiLoadingBox == null)
        {
            Vector3 pos0 = panel.transform.FindChild("BottomZShift").localPosition;
            pos0.z -= 10;
            uiLoadingBox = UILoadingBox.Show(panel, pos0, delay);
            uiLoadingBox.BackgroundState = backgroundState;
        }
        scriptCallStack.Add(scriptCalled);
    }

    /// <summary>
    /// Removes one occurrence of the name. When the list becomes empty, the box is asked to leave.
    /// </summary>
    public void RemoveUILoadingBox(string scriptCalled)
    {
        if (scriptCallStack != null)
        {
            scriptCallStack.Remove(scriptCalled);
            if (scriptCallStack.Count == 0 && uiLoadingBox != null)
            {
                uiLoadingBox.LeaveFunction(null);
            }
        }
    }

    /// <summary>
    /// onFinish runs at once when other callers remain or no box exists. Otherwise it is handed to
    /// the box's LeaveFunction. If no caller was ever recorded, onFinish is never called.
    /// </summary>
    public void RemoveUILoadingBox(string scriptCalled, UIPageEventHandler onFinish)
    {
        if (scriptCallStack != null)
        {
            scriptCallStack.Remove(scriptCalled);
            if (scriptCallStack.Count == 0)
            {
                if (uiLoadingBox != null)
                    uiLoadingBox.LeaveFunction(onFinish);
                else
                {
                    if (onFinish != null) onFinish(null);
                }
            }
            else
            {
                if (onFinish != null) onFinish(null);
            }
        }
    }

	void Start () 
    {
        
	}
    
    void OnDestroy()
    {
        // Stops the countdowns and clears references before passing this to
        // MRelease.ClearAllObjectPoint.
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Coroutines are stopped by name, matching how Refresh started them. Clearing panel is what
    /// lets Show build again afterwards.
    /// </summary>
    void CleanUp()
    {
        CancelInvoke("ViewGoods");
        StopCoroutine("GoodsTimeCountDown");
        StopCoroutine("VitalityTimeCountDown");
        StopCoroutine("StaminaPackageTimeCountDown");
        panel = null;
        widgetCollector = null;
        pageBtns = null;
        uiLoadingBox = null;
    }

    void OnClick()
    {
        // NGUI sends OnClick when this object itself is clicked, which opens the logout dialog.
        Main.Instance.ShowLogoutGameDialog();
    }
}
