/*
 * Builds and runs an NGUI card information page. Show creates a panel with a top bar, a right
 * column of stats and a left widget that can be swapped, and Hide destroys the panel and resets
 * the cached state. The card and the starting left widget type are read lazily from Main.Instance
 * and kept until CleanUp. Buttons wired through SetupBtn report to OnBtnClicked, which either
 * leaves the page, asks the current left widget (a reiki list or a big picture view) to turn the
 * click into a ButtonData, or swaps the left widget. Reiki upgrades are applied locally at once
 * and sent to the server later in one batch, while loots go to the server and end with a
 * keep-or-replace choice.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Game;
using AttrDictionary = System.Collections.Generic.Dictionary<CalculateAttr.ExtraBonus, int>;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// A UIPage driven by UIPageManager. Initialize must have stored the manager before any leave path
/// runs, because OnLeaveComplete and the push handlers call it.
/// </summary>
public class CardInfoExPage : UIPageManager.UIPage
{
    /// <summary>
    /// The values also serve as indices: into the function button array {rightButton1,
    /// rightButton3}, into the names array in OnBtnClicked, and into subWidgets, clip sets and
    /// colliderCenterSizeList in SetupLeftWidget. Reiki must therefore stay 0 and BigPic 1. None
    /// means the type has not been read yet, and it doubles as MaxNum, the count of real types.
    /// </summary>
    public enum WidgetType{ Reiki = 0, BigPic, None, MaxNum = None }
    /// <summary>
    /// SetupAnimations registers clip 0 as 'enter' and clip 1 as 'leave' on the main widget.
    /// </summary>
    [SerializeField] private AnimationClip[] contentsAni;
    /// <summary>
    /// Registered on the BigPic left widget in array order, under the names 'enter' and 'leave'.
    /// </summary>
    [SerializeField] private AnimationClip[] bigPicAni;
    /// <summary>
    /// Registered on the Reiki left widget in array order, under the names 'enter' and 'leave'.
    /// </summary>
    [SerializeField] private AnimationClip[] cardReikiAni;
    /// <summary>
    /// Indexed by WidgetType in SetupScreenCollider. A type with no entry gets no screen collider.
    /// </summary>
    [SerializeField] private CenterSize[] colliderCenterSizeList;
    [System.Serializable] public class CenterSize
    {
        public Vector3 center;
        public Vector3 size;
    }

    /// <summary>
    /// Category passed with each button's course number to MainUIGeneral.AddCourseButton.
    /// </summary>
    private string catagory = "CardInfo";
    /// <summary>
    /// None means the type is not loaded yet. On first read, the pageType getter replaces it with
    /// Main.Instance.InfoPageType.
    /// </summary>
    private WidgetType page_type = WidgetType.None;
    #region public var
    private Game.Card page_card;
    /// <summary>
    /// Caches Main.Instance.InfoPageCard on first read. The page keeps this card even when
    /// Main.Instance.InfoPageCard changes later (the review button does this), until CleanUp sets
    /// it back to null.
    /// </summary>
    private Game.Card card
    {
        get
        {
            if (page_card == null)
                page_card = Main.Instance.InfoPageCard;
            return page_card;
        }
        set { page_card = value; }
    }
	
    /// <summary>
    /// Recomputed on every read. It builds a CalculateAttr for this one card, adds the skill level
    /// info of each non-null reiki with the AllPass condition, and returns the attribute set at
    /// index 0. The values therefore follow the card's current reikis.
    /// </summary>
    private CalculateAttr.Attr cardAttr
    {
        get
        {
            CalculateAttr en = CalculateAttr.Create(new Game.Card[] { card });
			for(int i=0;i<card.ReikiList.Length;i++)
			{
				if(card.ReikiList[i]!=null)
				{
            		en.AddSkill(card.ReikiList[i].m_skillLvInfo, card, 0, SkillLvInfo.CoditionType.AllPass);
				}
			}
            CalculateAttr.Attr attr = en.GetAttr(0);
			return attr;
        }
    }
	
    public ABAssetModel assetmodel;
	
    private WidgetType pageType
    {
        get
        {
            if (page_type == WidgetType.None)
                page_type = Main.Instance.InfoPageType;
            return page_type;
        }
        set { page_type = value; }
    }

    /// <summary>
    /// True when the card's ID is "-1". It reads the backing field, so the card property must have
    /// been read at least once before. SetupTopWidget does this before SetupUIWidgets tests the
    /// flag.
    /// </summary>
    private bool reviewState
    {
        get { return page_card.ID == "-1"; }
    }

    /// <summary>
    /// Proxy for a flag held by Main.Instance. OnLeaveComplete checks it together with reviewState
    /// and then clears it.
    /// </summary>
    private bool bottomHideState
    {
        get { return Main.Instance.bottomHideState; }
        set { Main.Instance.bottomHideState = value; }
    }

    /// <summary>
    /// OnLeaveComplete runs this just before the page is popped. Show replaces null with
    /// dummyAction so that call needs no null check, and CleanUp sets it back to null.
    /// </summary>
    private System.Action popAction = null;
    public System.Action PopAction
    {
        set { popAction = value; }
    }

    private System.Action dummyAction = delegate() { };
    #endregion
	
    public override string Name
    {
        get
        {
            return "CardInfoExPage";
        }
    }

    /// <summary>
    /// Stores the page below this one and builds the widgets under that page's panel.
    /// SetupUIWidgets returns early if contents already exist.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        topPage = p;
        if (popAction == null) popAction = dummyAction;
        SetupUIWidgets(p.PagePanel.gameObject);
    }
    /// <summary>
    /// Destroys the whole panel, then resets every cached reference, so the next Show reloads the
    /// card and page type from Main.Instance.
    /// </summary>
    public override void Hide()
    {
        Destroy(panel);
        CleanUp();
    }
    /// <summary>
    /// Valid only while panel exists, that is, between SetupUIWidgets and Hide.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
    public override void Initialize(UIPageManager manager) { this.manager = manager; }

	/// <summary>
	/// DateTime ticks are 100 ns, so 2,500,000 ticks is 0.25 s. This matches the 0.25 s delay that
	/// PlayAnimation uses for its callbacks.
	/// </summary>
	private long clickDisTime = 2500000;
    private long clickTime = 0;
    /// <summary>
    /// Clicks closer than clickDisTime to the last accepted click are dropped. An accepted click
    /// first advances the course step and flushes pending reiki upgrades, then routes. The back
    /// button or the screen leaves the page, a left widget button goes to DynamicButtonEvent, and a
    /// function button swaps the left widget.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (DateTime.Now.Ticks - clickTime < clickDisTime) return;
        // The time is stamped before routing, so a click that returns early later still starts a
        // new debounce window.
        clickTime = DateTime.Now.Ticks;
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // The array position is cast to WidgetType and used to index names, so the order of buts
        // and names must follow the enum.
        GameObject[] buts = { rightButton1, rightButton3 };
        string[] names = { "Reiki", "BigPic" };
        // Runs before the branch, so pressing any button other than the recorded upgrade button
        // sends the batched upgrade before that button acts. This includes the leave buttons.
        UpgradReikiProgress(src);
        if(src == leftButton || src == screen)
        {
            PlayAnimation("leave", "OnLeaveComplete");
        }
        else
        {
            ButtonData buttonData;
            // The left widget is asked first. Only when it does not own src are the function
            // buttons checked.
            if (leftWidget.TryGetButtonData(src, out buttonData))
            {
                DynamicButtonEvent(buttonData);
            }
            else if (Array.IndexOf(buts, src) >= 0)
            {
                pageType = (WidgetType)Array.IndexOf(buts, src);
				// pageType is already assigned here. A failed function check returns without
				// swapping the widget.
				if(!Main.Instance.CheckFunctionState(names[(int)pageType]))
				{
					return;
				}
                // The leave clip plays first. After 0.25 s, OnLeaveComplete_Function destroys the
                // left widget and rebuilds it for the new pageType.
                leftWidget.PlayAnimation("leave");
                Invoke("OnLeaveComplete_Function", 0.25f);
            }
        }
    }

    /// <summary>
    /// Invoked by name 0.25 s after the leave animation. The bottom buttons are shown again unless
    /// reviewState and bottomHideState are both true. The flag is then cleared, the caller's
    /// popAction runs, and only then is the page popped.
    /// </summary>
    public void OnLeaveComplete()
    {
        if(!reviewState || !bottomHideState) Main.Instance.HideBottomButtons(false);
        bottomHideState = false;
        popAction();
        manager.PopPage();
    }

    /// <summary>
    /// Pushes the review page, which reads the Main.Instance.InfoPageCard set in
    /// DynamicButtonEvent. Only contents is torn down, so SetupUIWidgets can rebuild this page on
    /// the same panel when it is shown again.
    /// </summary>
    public void OnLeaveComplete_Review()
    {
        manager.PushPage("CardInfoExReviewPage");
        FakeHiding();
    }

    /// <summary>
    /// Invoked by name after the left widget's leave clip. DestroyWidget also drops the widget's
    /// page reference, so the old widget object must not be used after this.
    /// </summary>
    public void OnLeaveComplete_Function()
    { 
        leftWidget.DestroyWidget();
        SetupLeftWidget(pageType);
        SetupFunctionBtn(pageType);
    }

    public void OnLeaveComplete_Sliver()
    {
        manager.PushPage("StoreMoneySelectPage");
        FakeHiding();
    }

    /// <summary>
    /// Handles a click that the left widget turned into a ButtonData. data holds a Card for Reivew,
    /// a ReikiRecord for the two reiki buttons, and nothing for Detial.
    /// </summary>
    private void DynamicButtonEvent(ButtonData buttonData)
    {
        if (buttonData.button == DynamicButton.Reivew)
        {
            Game.Card cardInfo = buttonData.data as Game.Card;
            // This page's cached card is unaffected, because the card property already holds its
            // own reference.
            Main.Instance.InfoPageCard = cardInfo;
            PlayAnimation("leave", "OnLeaveComplete_Review");
        }
        else if (buttonData.button == DynamicButton.ReikiUpgrade)
        {
            ReikiRecord reiki_rec = buttonData.data as ReikiRecord;
            Reiki reiki = reiki_rec.reiki;
            // This is the charge for one step up from the reiki's current level. For example, a
            // level 3 reiki pays the level 3 entry.
            ReikiCharge charge = CommonData.Instance.ReikiChargeTable.GetLvCharge(reiki.m_level);
            // Silver is checked before spirit. On either shortfall a message box is shown, and
            // nothing is deducted or recorded.
            if (GameApp.Instance.SelfData.SilverCoin < charge.m_Silver)
            {
                UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5001703), MainUIGeneral.FormatString(5000014), null);
                return;
            }
            else if (GameApp.Instance.SelfData.SpiritPower < charge.m_Spirit)
            {
                UIMessageBox.Show(PagePanel, 5001704, 5001705, 5000014, null);
                return;
            }
			GameObject reikiButton = reiki_rec.button;
            // Only the first press creates the record, so the record keeps the button and the
            // reiki object from that press. Later presses on the same button only raise times.
            if (upgrad_record == null) upgrad_record = new ReikiRecord(reikiButton, reiki);
            upgrad_record.times++;
            // The cost is deducted and the next-level reiki is created locally at once. The server
            // hears about it only later, through one UpgradeReiki call carrying times, sent from
            // UpgradReikiProgress.
            GameApp.Instance.SelfData.SilverCoin -= charge.m_Silver;
            GameApp.Instance.SelfData.SpiritPower -= charge.m_Spirit;
            Reiki newReiki = CommonData.Instance.SkillTable.CreateReiki(reiki.CardID, reiki.m_index, reiki.m_skill_id, reiki.m_level + 1);
            GameApp.Instance.SelfData.AddReikis(new List<Reiki>() { newReiki });
            // Passing a Reiki makes the reiki widget refresh its bar and play the level-up effect.
            // SetupCardAttr then redraws the stats for the new level.
            leftWidget.SetupResponse(newReiki);
            SetupCardAttr();
        }
        else if (buttonData.button == DynamicButton.ReikiLoot)
        {
            // For a free loot, the confirm box only runs LootReiki. Otherwise the box shows the
            // gold cost, and gold is checked inside the confirm callback when the player accepts.
            if (GameApp.Instance.SelfData.ReikiLootFree)
            {
                UIMessageBox.Show(
                    PagePanel, MainUIGeneral.FormatString(5001706), MainUIGeneral.FormatString(5001707), MainUIGeneral.FormatString(5000014),
                    delegate() { LootReiki((buttonData.data as ReikiRecord).reiki); }, 
                    MainUIGeneral.FormatString(5000023), null);
            }
            else
            {
                // Read once here and captured by the callback, so the amount checked is the amount
                // shown.
                int reikiCost = CommonData.Instance.GameSettings.GetReikiLootCost();
                ReikiRecord data = buttonData.data as ReikiRecord;
                UIMessageBox.Show(
                    PagePanel, 
                    MainUIGeneral.FormatString(5001706),
                    string.Format(MainUIGeneral.FormatString(5001708), reikiCost), 
                    MainUIGeneral.FormatString(5000014),
                    delegate() {
                        if (GameApp.Instance.SelfData.GoldCoin < reikiCost)
                        {
                            UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5001712), MainUIGeneral.FormatString(5000014), null);
                            return;
                        }
                        else LootReiki(data.reiki);
                    },
                    MainUIGeneral.FormatString(5000023), null);
            }

        }
        else if(buttonData.button == DynamicButton.Detial)
        {
            // Only BigPicWidget reacts to the "detail" string, by opening or closing its detail
            // list.
            leftWidget.SetupResponse("detail");
        }
    }

    /// <summary>
    /// Sends the loot request. The reply marks the bar with the loot effect, builds the rolled
    /// reiki at the old reiki's level, and lets the player pick between the old and new reiki in a
    /// ReikiChooseBox. The choice goes out in a second request, whose reply updates the bar and the
    /// stats.
    /// </summary>
    private void LootReiki(Reiki reiki)
    {
        GameApp.Instance.MsgHandler.LootReiki(reiki.CardID, reiki.m_index, delegate(WebMsg lootMsg)
            {
                LootReikiMsg loot = lootMsg as LootReikiMsg;
				leftWidget.SetupResponse(lootMsg);
                Reiki newReiki = CommonData.Instance.SkillTable.CreateReiki(loot.m_ReikiLoot.CardID, loot.m_ReikiLoot.m_index, loot.m_ReikiLoot.m_skill_id, reiki.m_level);
                // In the choice box, the current reiki is slot 0 and the rolled one is slot 1.
                Reiki[] reikis = { reiki, newReiki };
                ReikiChooseBox chooseBox = ReikiChooseBox.Show(PagePanel.gameObject, reikis, delegate(int index)
                    {
                        // index is the choice box's button: 0 is its OK button, which takes the
                        // rolled spirit (the message's chooseNew).
                        GameApp.Instance.MsgHandler.ReikiChoose(reiki.CardID, reiki.m_index, index == 0, delegate(WebMsg chooseMsg)
                            {
                                leftWidget.SetupResponse(chooseMsg);
                                SetupCardAttr();
                            });
                    });
                chooseBox.transform.localPosition = new Vector3(0, 0, -20);
                chooseBox.Bars[1].background.spriteName = "k02_p37";
            });
    }

    /// <summary>
    /// Pending batch of local upgrades for one reiki button. It is null when nothing is waiting to
    /// be sent.
    /// </summary>
    private ReikiRecord upgrad_record = null;
    /// <summary>
    /// Sends the pending upgrades when a click comes from any button other than the recorded one.
    /// The record is cleared right after the request is sent, so a new batch can start before the
    /// reply arrives.
    /// </summary>
    private void UpgradReikiProgress(GameObject src)
    {
        if(upgrad_record == null) return;
        if(!upgrad_record.CheckButton(src))
        {
            Reiki reiki = upgrad_record.reiki;
            int times = upgrad_record.times;
            GameApp.Instance.MsgHandler.UpgradeReiki(reiki.CardID, reiki.m_index, times, delegate(WebMsg result)
            {
                if(upgrad_record != null)
                {
                    int silver = 0, spirit = 0;
                    // Adds one charge per recorded upgrade, starting at the recorded reiki's
                    // level. For example, level 3 with times 2 adds the level 3 and level 4
                    // charges.
                    for(int i = 0; i < upgrad_record.times; i++)
                    {
                        ReikiCharge rCharge = CommonData.Instance.ReikiChargeTable.GetLvCharge(upgrad_record.reiki.m_level + i);
                        silver += rCharge.m_Silver;
                        spirit += rCharge.m_Spirit;
                    }
                    GameApp.Instance.SelfData.SilverCoin -= silver;
                    GameApp.Instance.SelfData.SpiritPower -= spirit;
                
                    Main.Instance.RefreshUserInfo();
                }
                // The reply can arrive after the widget was swapped or the page was hidden, so
                // each part is updated only if it still exists.
                if (leftWidget != null) 
                {
				    leftWidget.SetupResponse(result);
                }
                if(rightWidget != null) {
                    SetupCardAttr();
                }
            });
            upgrad_record = null;
        }
    }

    /// <summary>
    /// Result of LeftWidget.TryGetButtonData. It stays at None with no data when no button matched.
    /// </summary>
    private class ButtonData
    {
        public DynamicButton button;
        public object data;
        public ButtonData()
        {
            button = DynamicButton.None;
            data = null;
        }
    }

    private enum DynamicButton
    {
        Reivew = 0,
        ReikiLoot = 1,
        ReikiUpgrade = 2,
        Detial = 3,
        None = 4,
    }

    /// <summary>
    /// Pairs a clicked reiki button with the reiki shown on it. times counts upgrades made locally
    /// but not yet sent.
    /// </summary>
    private class ReikiRecord
    {
        public GameObject button;
        public Reiki reiki;
        public int times;
        public ReikiRecord(GameObject button, Reiki reiki)
        {
            this.button = button;
            this.reiki = reiki;
            times = 0;
        }
        /// <summary>
        /// Compares GameObject references to tell whether a click continues the current upgrade
        /// batch.
        /// </summary>
        public bool CheckButton(GameObject src) { return src == button; }
    }

#region normal
  #region widget
    /// <summary>
    /// panel lives for the whole page. contents is the child that SetupUIWidgets rebuilds and that
    /// FakeHiding destroys on its own.
    /// </summary>
    private GameObject panel, contents;
    private UIPageManager manager;
    private UIPageManager.UIPage topPage;
    private WidgetsCollector mainWidget, topWidget, rightWidget;
    private CardInfoExPage.LeftWidget leftWidget;
    #region Top widget
    private CardButton cardbutton;
    /// <summary>
    /// These accessors index WidgetsCollector.collects by position. They depend on the element
    /// order in the loaded prefabs and work only after the matching widget has been created.
    /// </summary>
    private GameObject topFrame { get { return mainWidget.collects[0] as GameObject; } }
    private UILabel title { get { return (topWidget.collects[0] as GameObject).GetComponent<UILabel>(); } }
    private GameObject rightButton1 { get { return topWidget.collects[1] as GameObject; } }
    private GameObject rightButton2 { get { return topWidget.collects[2] as GameObject; } }
    private GameObject rightButton3 { get { return topWidget.collects[3] as GameObject; } }
    private GameObject leftButton { get { return topWidget.collects[4] as GameObject; } }
    private RankBar rankBar { get { return (topWidget.collects[5] as GameObject).GetComponent<RankBar>(); } }
    #endregion

    #region Right widget
    private GameObject leftFrame { get { return mainWidget.collects[1] as GameObject; } }
    private GameObject rightFrame { get { return mainWidget.collects[2] as GameObject; } }
    private GameObject screen { get { return mainWidget.collects[3] as GameObject; } }

    private UILabel lv { get { return (rightWidget.collects[0] as GameObject).GetComponent<UILabel>(); } }
    private UISlider expBar { get { return (rightWidget.collects[1] as GameObject).GetComponent<UISlider>(); } }
    private UILabel difTitle { get { return (rightWidget.collects[2] as GameObject).GetComponent<UILabel>(); } }
    private UILabel dif { get { return (rightWidget.collects[3] as GameObject).GetComponent<UILabel>(); } }
    private UILabel hp { get { return (rightWidget.collects[4] as GameObject).GetComponent<UILabel>(); } }
    private UILabel str { get { return (rightWidget.collects[6] as GameObject).GetComponent<UILabel>(); } }
    private UILabel sp { get { return (rightWidget.collects[5] as GameObject).GetComponent<UILabel>(); } }
    private UILabel wis { get { return (rightWidget.collects[7] as GameObject).GetComponent<UILabel>(); } }
    private UILabel leading { get { return (rightWidget.collects[8] as GameObject).GetComponent<UILabel>(); } }
    private UILabel atkType { get { return (rightWidget.collects[9] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #endregion
  #region setup widgets
    /// <summary>
    /// Builds the page once per contents, reusing panel if it exists. It hides the bottom buttons,
    /// loads the main prefab, then fills the top, right and left parts in that order. The frame
    /// accessors need mainWidget, and reviewState needs the card that SetupTopWidget reads first.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if(contents != null) return;
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "CardInfoExPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "CardInfoExPageContents";
        Main.Instance.HideBottomButtons(true);
        mainWidget = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CardInfoPageEx") as GameObject).GetComponent<WidgetsCollector>();
        SetupBtn(screen, string.Empty, "Screen");
        SetupTopWidget(topFrame);
        SetupRightWidget(rightFrame);
        if(reviewState) SetupReivewWidget();
        else
        {
            SetupLeftWidget(pageType);
            SetupFunctionBtn(pageType);
        }
        SetupAnimations();
        // Stamping a future time blocks clicks for two windows. A click is accepted only once now
        // minus clickTime reaches clickDisTime, which is 0.5 s after setup.
        clickTime = DateTime.Now.Ticks + clickDisTime;
        PlayAnimation("enter", null);
    }

    /// <summary>
    /// Fills the title and rank bar from the card and wires the four top buttons. The back button
    /// uses the cancel sound and also gets an Escape key binding.
    /// </summary>
    private void SetupTopWidget(GameObject parent)
    {
        topWidget = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/InfoPageTop") as GameObject).GetComponent<WidgetsCollector>();
        topWidget.transform.localPosition = new Vector3(0, 0, -3);
        title.text = card.Info.Name;
        rankBar.Set(card.Info.Rank, card.Info.MaxRank, 5);
        SetupBtn(rightButton1, MainUIGeneral.FormatString(5001702), "pic");
        SetupBtn(rightButton2, MainUIGeneral.FormatString(5001701), "relation");
        SetupBtn(rightButton3, MainUIGeneral.FormatString(5001700), "reiki");
        SetupBtn(leftButton, MainUIGeneral.FormatString(5000011), "Back", false);
        KeyBindButton keyBtn = leftButton.AddComponent<KeyBindButton>();
        keyBtn.Initialize(gameObject, KeyCode.Escape);
    }

    /// <summary>
    /// Fills the right column from the card: level, experience bar, leading cost, experience still
    /// needed, stats, a disabled card button and two skill bars.
    /// </summary>
    private void SetupRightWidget(GameObject parent)
    {
        rightWidget = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardInfoData") as GameObject).GetComponent<WidgetsCollector>();
        lv.text = string.Format(MainUIGeneral.FormatString(5000216), card.Level, card.MaxLV);
        // For a surpassed card, the plain label is hidden and a multi-part label takes its place.
        // It adds "(base max+surpass level)", for example "(60+10)".
        if(card.SurpassTimes > 0)
        {
            lv.enabled = false;
            UIMultipleLabel mLabel = UIMultipleLabel.SetupMultiLabel(lv.transform.parent.gameObject, new Vector3(), lv.transform.localScale, true, 
                                string.Format(MainUIGeneral.FormatString(5000216), card.Level, card.MaxLV), string.Format("({0}+{1})", card.Info.MaxLevel, card.SurpassLevel));
            mLabel.transform.localPosition = lv.transform.localPosition;
        }
        // Shows the fraction of the current level already done. Exp 30 with 70 still needed gives
        // 30/100 = 0.3, and a max-level card shows a full bar.
        expBar.sliderValue = card.IsMaxLevel ? 1 : (card.Exp / (float)(card.Exp + card.ExpToNextLV));
        leading.text = string.Format(MainUIGeneral.FormatString(5000217), card.Info.Cost);
        difTitle.text = CommonData.Instance.TranslatedString(5000175);
        dif.text = card.IsMaxLevel ? "0" : card.ExpToNextLV.ToString();
        SetupCardAttr();
        cardbutton = NGUITools.AddChild(rightWidget.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        cardbutton.transform.localPosition = new Vector3(80, -72, -1f);
        cardbutton.ShowNonLabelButton(card, string.Empty, false);
        cardbutton.isEnabled = false;
        string[] skillBar = { "UILocal/Prefabs/SkillAcivityItem", "UILocal/Prefabs/SkillPassiveItem" };
        // Generals use the active skill prefab for skill 1, and other types use the passive one.
        // The second bar always shows skill 0 with the passive prefab.
        int skillType = card.Info.Type == Game.CardType.General ? 0 : 1;
        SkillInfoBar skBar1 = NGUITools.AddChild(parent, Resources.Load(skillBar[skillType]) as GameObject).GetComponent<SkillInfoBar>();
        skBar1.transform.localPosition = new Vector3(20, -222, 0);
        skBar1.ShowSkillInfomation(card, 1);
        SkillInfoBar skBar2 = NGUITools.AddChild(parent, Resources.Load(skillBar[1]) as GameObject).GetComponent<SkillInfoBar>();
        skBar2.transform.localPosition = new Vector3(15, -357, 0);
        skBar2.ShowSkillInfomation(card, 0);
        int[] weapIDs = { 5001718, 5001719, 5001720, 5001721, 5001722, 5001723 };
        string attForm = card.Info.m_AtkType == Game.CARD_ATK_TYPE.NOR ? MainUIGeneral.FormatString(5001716) : MainUIGeneral.FormatString(5001717);
        int typesPerLine = 3;
        // Weapon types are grouped three per text entry by rounding up. WeaponType 0 uses entry 0,
        // types 1 to 3 use entry 1, and 4 to 6 use entry 2. Only General cards show this text.
        int weapLine = Convert.ToInt32(Math.Ceiling(card.Info.WeaponType / (double)(typesPerLine)));
        atkType.text = card.Info.Type == Game.CardType.General ? string.Format(attForm, MainUIGeneral.FormatString(weapIDs[weapLine])) : string.Empty;
    }

    /// <summary>
    /// Reads cardAttr four times, and each read rebuilds the attributes, so all four labels reflect
    /// the card's current reikis.
    /// </summary>
    private void SetupCardAttr()
    {
        hp.text = string.Format(MainUIGeneral.FormatString(5000122), cardAttr.HealthPoint);
        str.text = string.Format(MainUIGeneral.FormatString(5000124), cardAttr.AttackValue);
        sp.text = string.Format(MainUIGeneral.FormatString(5000123), cardAttr.SKillPoint);
        wis.text = string.Format(MainUIGeneral.FormatString(5000125), cardAttr.IntPoint);
    }

    /// <summary>
    /// Review mode shows only the big picture. Both function buttons are disabled, so the left
    /// widget cannot be swapped.
    /// </summary>
    private void SetupReivewWidget()
    {
        SetupLeftWidget(WidgetType.BigPic);

        GameObject[] buts = { rightButton1, rightButton3 };
        for(int i=0; i<buts.Length; i++) DisabelFunctionButton(buts[i]);
    }

    /// <summary>
    /// Turns off scaling, sound and the click message, and greys the label. The button stays
    /// visible.
    /// </summary>
    private void DisabelFunctionButton(GameObject bun)
    {
        bun.GetComponent<UIButtonScale>().enabled = false;
        bun.GetComponent<UIButtonSoundPlayer>().enabled = false;
        bun.GetComponentInChildren<UILabel>().color = Color.gray;
        bun.GetComponent<UIButtonMessage>().enabled = false;
    }

    /// <summary>
    /// Creates both widget objects and keeps the one for type, pairing it with its clip set by the
    /// same index. The widget gets this page through Initialize before SetupWidget, because its
    /// accessors read the card through the page.
    /// </summary>
    private void SetupLeftWidget(WidgetType type)
    {
        LeftWidget[] subWidgets = new LeftWidget[]
        {
            new ReikiWidget(),
            new BigPicWidget()
        };
        AnimationClip[][] clips = new AnimationClip[][]
        {
            cardReikiAni, bigPicAni
        };
        string[] names = { "enter", "leave" };
        leftWidget = subWidgets[(int)type];
        leftWidget.Initialize(this);
        leftWidget.SetupWidget(leftFrame);
        leftWidget.SetupAnimation(clips[(int)type], names);
        leftWidget.PlayAnimation("enter");
        // The box size of the screen collider depends on the widget type and comes from
        // colliderCenterSizeList.
        SetupScreenCollider(type);
    }
    
    /// <summary>
    /// Marks the button for the current type as selected by disabling its input and tinting it
    /// green. Every other function button is re-enabled and drawn white. This runs again after each
    /// swap, so the highlight follows pageType.
    /// </summary>
    private void SetupFunctionBtn(WidgetType type)
    {
        GameObject[] buts = { rightButton1, rightButton3 };
        for (int i = 0; i < buts.Length; i++)
        {
            UIButtonScale uiScale = buts[i].GetComponent<UIButtonScale>();
            UILabel label = buts[i].GetComponentInChildren<UILabel>();
            UISprite pic = buts[i].GetComponentInChildren<UISprite>();
            UIButtonMessage uiBtnMsg = buts[i].GetComponentInChildren<UIButtonMessage>();
            UIButtonSoundPlayer uiSound = buts[i].GetComponent<UIButtonSoundPlayer>();
            if (i == (int)type)
            {
                uiScale.enabled = false;
                uiSound.enabled = false;
                uiBtnMsg.enabled = false;
                pic.color = new Color(32 / 255.0f, 255 / 255.0f, 135 / 255.0f);
                label.color = new Color(159 / 255.0f, 255 / 255.0f, 135 / 255.0f);
            }
            else
            {
                uiScale.enabled = true;
                uiSound.enabled = true;
                uiBtnMsg.enabled = true;
                pic.color = Color.white;
                label.color = Color.white;
            }
        }
    }
    
    /// <summary>
    /// Sets the label only if the button has one, registers the course step, routes OnClick to
    /// OnBtnClicked on this object, and picks the agree or cancel sound.
    /// </summary>
    private void SetupBtn(GameObject button, string text, string courseNumber, bool agreeSound = true)
    {
        if(button.GetComponentInChildren<UILabel>() != null)
            button.GetComponentInChildren<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, agreeSound ? MainUIGeneral.SoundAgree : MainUIGeneral.SoundCancel);
    }

    /// <summary>
    /// Adds an Animation component only when the main widget has none, so the clips are registered
    /// once per widget instance.
    /// </summary>
    private void SetupAnimations()
    {
        if (mainWidget.gameObject.animation == null)
        {
            mainWidget.gameObject.AddComponent<Animation>();
            mainWidget.gameObject.animation.AddClip(contentsAni[0], "enter");
            mainWidget.gameObject.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// The callback is the name of a method on this component. Invoke runs it 0.25 s later,
    /// whatever the clip's real length.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        mainWidget.gameObject.animation.Play(clipName);
        if(callback != null) Invoke(callback, 0.25f);
    }

    /// <summary>
    /// Adds a box collider sized for the widget type to the screen object. An index past the end of
    /// the list only logs the object name and adds no collider.
    /// </summary>
    private void SetupScreenCollider(WidgetType t)
    {
        int index = (int)t;
        if (index >= colliderCenterSizeList.Length)
        {
            Debug.Log(gameObject.name);
            return;
        }
        BoxCollider collider = NGUITools.AddWidgetCollider(screen);
        CenterSize data = colliderCenterSizeList[index];
        collider.center = data.center;
        collider.size = data.size;
    }
  #endregion
	
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Drops the references to the widgets below contents. The caller destroys the objects
    /// themselves.
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        mainWidget = null;
        topWidget = null;
        rightWidget = null;
        leftWidget = null;
        cardbutton = null;
    }

    /// <summary>
    /// Full reset after the panel is destroyed, including the card that Main.Instance offers.
    /// Neither this page nor the next Show then sees a stale card, page type or upgrade batch.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();
        panel = null;
        card = null;
        popAction = null;
        pageType = WidgetType.None;
        upgrad_record = null;
        Main.Instance.InfoPageCard = null;
    }

    /// <summary>
    /// Hides this page while another page is pushed, by destroying only contents. panel, card, page
    /// type and popAction are kept so the page can be rebuilt when shown again.
    /// </summary>
    private void FakeHiding()
    {
        Destroy(contents);
        CleanPart();
    }
#endregion normal end

    /// <summary>
    /// Contract for a swappable left panel, called as Initialize, then SetupWidget, SetupAnimation
    /// and PlayAnimation. TryGetButtonData maps a clicked object to a ButtonData. SetupResponse
    /// takes local results and server messages, and ignores data the widget does not handle.
    /// </summary>
    private interface LeftWidget
    {
        void Initialize(CardInfoExPage page);
    	void SetupWidget(GameObject parent);
    	void SetupAnimation(AnimationClip[] clips, string[] names);
    	void PlayAnimation(string clip);
    	void DestroyWidget();
    	bool TryGetButtonData(GameObject src, out ButtonData buttonData);
    	void SetupResponse(object data);
    }

    /// <summary>
    /// Left widget showing the card's full picture, a rank-up preview button, surpass points and a
    /// list of six detailed stats that can be opened and closed.
    /// </summary>
    private class BigPicWidget : LeftWidget
    {
    #region kernel
        private CardInfoExPage info_page;
        private ABAssetModel assetmodel;
        /// <summary>
        /// True while the detail list exists and is shown. SetupResponse toggles it.
        /// </summary>
        private bool detail_state;
        private WidgetsCollector widget, detailWidget;
        private CardButton cardbutton_review;

        private Game.Card card { get { return info_page.card; } }
        private bool reviewState { get { return info_page.reviewState; } }
        private CalculateAttr.Attr cardAttr { get { return info_page.cardAttr; } }
    #region widget
        private UITexture pic { get { return (widget.collects[0] as GameObject).GetComponent<UITexture>(); } }
        private UILabel rankUpTitle { get { return (widget.collects[1] as GameObject).GetComponent<UILabel>(); } }
        private UILabel usage { get { return (widget.collects[2] as GameObject).GetComponent<UILabel>(); } }
        private GameObject detial { get { return widget.collects[3] as GameObject; } }

        private UISprite background { get { return (detailWidget.collects[0] as GameObject).GetComponent<UISprite>(); } }
        private UILabel label { get { return (detailWidget.collects[1] as GameObject).GetComponent<UILabel>(); } }
    #endregion
        public void Initialize(CardInfoExPage page)
        {
            info_page = page;
        }
        /// <summary>
        /// Builds the view and opens the detail list at once, so detail_state ends up true. The
        /// picture texture loads asynchronously and stays hidden until it arrives.
        /// </summary>
        public void SetupWidget(GameObject parent)
        {
            widget = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardBigPicture") as GameObject)
                                                .GetComponent<WidgetsCollector>();
           
            detail_state = false;
            usage.text = string.Empty;
            if(card.Info.Usage != 0)
            {
                usage.text = CommonData.Instance.TranslatedString(card.Info.Usage);
            }
            rankUpTitle.GetComponent<UILabel>().text = MainUIGeneral.FormatString(5000226);
            RankupData rData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
            // No preview button is made in review mode or when the card has no rank-up data.
            // TryGetButtonData then never reports Reivew.
            if(rData == null || reviewState) rankUpTitle.text = string.Empty;
            else
            {
                // The preview card is a default card of the next rank, with skill 1 raised to its
                // maximum level.
                Game.Card _card = MainUIGeneral.GenerateDefaultCard(rData.m_NextRankInfoID, true);
                _card.SkillLevelList[1] = _card.GetMaxSkillLevel(1);
                cardbutton_review = NGUITools.AddChild(rankUpTitle.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                cardbutton_review.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                cardbutton_review.transform.localPosition = new Vector3(187, -155, -4);
                cardbutton_review.dontAddCardButtonEvent = true;
                cardbutton_review.ShowNonLabelButton(_card, rData.DisplayPic, false);
                BoxCollider cbCollider = cardbutton_review.GetComponent<BoxCollider>();
                cbCollider.size = new Vector3(200, 200, 0);
                cbCollider.center = new Vector3(0, 0, -4.5f);
                if(!string.IsNullOrEmpty(rData.DisplayPic)) cardbutton_review.isEnabled = false;
                info_page.SetupBtn(cardbutton_review.gameObject, string.Empty, "RankUpInfo");
            }
            info_page.SetupBtn(detial, MainUIGeneral.FormatString(5001715), "detial");
            
            SurpassData sData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
            int point = card.SurpassTimes;
            // Without surpass data the maximum is 0, so SetupSurpassPoint shows only the earned
            // points.
            int maxPoint = sData != null ? sData.MaxTimes : 0;
            SetupSurpassPoint(point, maxPoint);
            
            SetupDetailWidget(detial.transform.parent.gameObject);
            detail_state = true;
            string picpath = "Texture/Figure/" + card.Info.Appearance.BodyName;
            pic.enabled = false;
            assetmodel = new ABAssetModel();
            // The callback clears assetmodel when the asset arrives, and only then shows the
            // texture at pixel-perfect size.
            assetmodel.GetAsset(picpath, (UnityEngine.Object asset) =>
            {
                assetmodel = null;
                pic.enabled = true;
                pic.mainTexture = asset as Texture;
                pic.MakePixelPerfect();
            });
        }
        /// <summary>
        /// Draws a row of slots, as many as the larger of maxPoint and point. The first point slots
        /// are filled in the card's camp style and the rest are empty. Nothing is drawn when point
        /// is 0 or less. For example, point 2 with maxPoint 5 gives 2 filled and 3 empty slots.
        /// </summary>
        private void SetupSurpassPoint(int point, int maxPoint)
        {
            if(point <= 0) return;
            GameObject point_panel = NGUITools.AddChild(widget.gameObject);
            point_panel.name = "SurpassPanel";
            point_panel.transform.localPosition = new Vector3(-195, 202, -4);
            point_panel.AddComponent<UIPanel>();
            int max = maxPoint >= point ? maxPoint : point;
            GameObject src = Resources.Load("UILocal/Prefabs/SurpassPoint") as GameObject;
            for(int i = 0; i < max; i++)
            {
                Vector3 pos = new Vector3();
                // Each slot is placed at the current width of the points already in the panel, so
                // the slots line up left to right. The last slot is pulled 4 units left and
                // flagged as last.
                pos.x += NGUIMath.CalculateRelativeWidgetBounds(point_panel.transform).size.x;
                if(i == (max - 1)) pos.x -= 4;
                SurpassPoint pObject = NGUITools.AddChild(point_panel, src).GetComponent<SurpassPoint>();
                if(i < point)
                {
                    pObject.Setup(SurpassPoint.GetType(card.Info.Camp), i == (max - 1));
                }
                else pObject.Setup(SurpassPoint.Type.Empty, i == (max - 1));
                pObject.transform.localPosition = pos;
            }
        }

        public void SetupAnimation(AnimationClip[] clips, string[] names)
        {
            if(widget.gameObject.animation == null) widget.gameObject.AddComponent<Animation>();
            for(int i = 0; i < clips.Length; i++)
            {
                widget.gameObject.animation.AddClip(clips[i], names[i]);
            }
        }

        public void PlayAnimation(string clipName)
        {
            widget.gameObject.animation.Play(clipName);
        }

        /// <summary>
        /// Also drops info_page, so this widget's card and stat accessors can no longer be used
        /// afterwards.
        /// </summary>
        public void DestroyWidget()
        {
            UnityEngine.Object.Destroy(widget.gameObject);
            widget = null;
            cardbutton_review = null;
            info_page = null;
        }

        /// <summary>
        /// The rank-up button reports Reivew with its card. The detail button reports Detial with
        /// no data.
        /// </summary>
        public bool TryGetButtonData(GameObject src, out ButtonData buttonData)
        {
            bool get = false;
            buttonData = new ButtonData();
            if(cardbutton_review != null && src == cardbutton_review.gameObject)
            {
                buttonData.button = DynamicButton.Reivew;
                buttonData.data = cardbutton_review.ButtonCard;
                get = true;
            }
            else if(src == detial)
            {
                buttonData.button = DynamicButton.Detial;
                get = true;
            }
            return get;
        }

        /// <summary>
        /// Only the "detail" string is handled; other data becomes null in the string cast. Opening
        /// builds the list and grows it. Closing shrinks it and destroys it after 0.11 s, just past
        /// the 0.1 s tween.
        /// </summary>
        public void SetupResponse(object data)
        {
            if(data as string == "detail")
            {
                if(!detail_state)
                {
                    SetupDetailWidget(detial.transform.parent.gameObject);
                    PlayDetailAnimation(!detail_state);
                }
                else
                {
                    PlayDetailAnimation(!detail_state);
                    UnityEngine.Object.Destroy(detailWidget.gameObject, 0.11f);
                    detailWidget = null;
                }
                detail_state = !detail_state;
            }
        }

        /// <summary>
        /// Titles and values are paired by index. Each line is the title's format string filled
        /// with one stat and ended with a newline.
        /// </summary>
        private void SetupDetailWidget(GameObject parent)
        {
            detailWidget = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/InfoPopList") as GameObject).GetComponent<WidgetsCollector>();
            detailWidget.transform.localPosition = new Vector3(0, 9, -3);
            int[] titles = { 5001800, 5001801, 5001802, 5001803, 5001804, 5001805 };
            int[] contents = { cardAttr.HP, cardAttr.SP, cardAttr.Atk, cardAttr.MAtk, cardAttr.Def, cardAttr.MDef };
            string text = string.Empty;
            for(int i = 0; i < titles.Length; i++) text += string.Format(MainUIGeneral.FormatString(titles[i]) + "\n", contents[i]);
            label.text = text;
        }

        /// <summary>
        /// Any running TweenScale is removed and a new one is added, so a toggle during a tween
        /// restarts from a fixed scale. The y scale goes from 0 to 1 when opening and from 1 to 0
        /// when closing, over 0.1 s.
        /// </summary>
        private void PlayDetailAnimation(bool foward)
        {
            TweenScale ts = detailWidget.gameObject.GetComponent<TweenScale>();
            if(ts != null) UnityEngine.Object.Destroy(ts);
            ts = detailWidget.gameObject.AddComponent<TweenScale>();
            ts.duration = 0.1f;
            ts.method = UITweener.Method.Linear;
            ts.style = UITweener.Style.Once;
            if(foward)
            {
                ts.from = new Vector3(1, 0, 1);
                ts.to = new Vector3(1, 1, 1);
            }
            else
            {
                ts.from = new Vector3(1, 1, 1);
                ts.to = new Vector3(1, 0, 1);
            }
            ts.Reset();
            ts.Play(true);
        }
    #endregion
    }

    /// <summary>
    /// Left widget listing each reiki slot of the card with loot and upgrade buttons, plus the
    /// player's spirit power.
    /// </summary>
    private class ReikiWidget : LeftWidget
    {
    #region kernel
        private CardInfoExPage info_page;
        private WidgetsCollector widget;
        private List<ReikiInfoBar> reikiBars;
        /// <summary>
        /// Loot effect on the bar being looted. It is kept from the loot reply until the choose
        /// reply destroys it.
        /// </summary>
        private UnityEngine.GameObject lootSFX;

        private Game.Card card { get { return info_page.card; } }
        private bool reviewState { get { return info_page.reviewState; } }
    #region widget
        private UILabel spirit { get { return (widget.collects[0] as GameObject).GetComponent<UILabel>(); } }
    #endregion
        public void Initialize(CardInfoExPage page)
        {
            info_page = page;
        }
        /// <summary>
        /// Creates one bar per non-null reiki slot. Bars are stacked by the count created so far,
        /// not by slot index: the first at y 130, the second at -10, the third at -150. Course
        /// numbers still use the slot index i.
        /// </summary>
        public void SetupWidget(GameObject parent)
        {
            widget = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardReiki") as GameObject)
                                                .GetComponent<WidgetsCollector>();
            
            spirit.text = GameApp.Instance.SelfData.SpiritPower.ToString();
            reikiBars = new List<ReikiInfoBar>();
            float height = 140f;
            for(int i = 0; i < card.ReikiList.Length; i++)
            {
                if(card.ReikiList[i] != null)
                {
                    ReikiInfoBar bar = NGUITools.AddChild(widget.gameObject, Resources.Load("UILocal/Prefabs/ReikiInfoBar") as GameObject).GetComponent<ReikiInfoBar>();
                    bar.transform.localPosition = new Vector3(7, 130 - height*(reikiBars.Count), 0);
                    bar.gameObject.name = string.Format("reiki_{0}", reikiBars.Count+1);
                    bar.Initialize(card.ReikiList[i]);
                    info_page.SetupBtn(bar.buttons[0], string.Empty, string.Format("reiki_{0}_loot", i));
                    info_page.SetupBtn(bar.buttons[1], string.Empty, string.Format("reiki_{0}_upgrade", i));
                    // Disables upgrade on a bar that is already at the level limit.
                    UpdateReikiButton(bar);
                    reikiBars.Add(bar);
                }
            }
        }
        public void SetupAnimation(AnimationClip[] clips, string[] names)
        {
            if(widget.gameObject.animation == null) widget.gameObject.AddComponent<Animation>();
            for(int i = 0; i < clips.Length; i++)
            {
                widget.gameObject.animation.AddClip(clips[i], names[i]);
            }
        }
        public void PlayAnimation(string clipName)
        {
            widget.gameObject.animation.Play(clipName);
        }
        public void DestroyWidget()
        {
            UnityEngine.Object.Destroy(widget.gameObject);
            widget = null;
            reikiBars.Clear();
            reikiBars = null;
            info_page = null;
        }

        /// <summary>
        /// buttons[0] of a bar means loot, and any other index means upgrade. The record holds the
        /// clicked button and the bar's current reiki.
        /// </summary>
        public bool TryGetButtonData(GameObject src, out ButtonData buttonData)
        {
            bool get = false;
            buttonData = new ButtonData();
            foreach(ReikiInfoBar bar in reikiBars)
            {
                int num = Array.IndexOf(bar.buttons, src);
                if(num >= 0)
                {
                    buttonData.button = ((num == 0) ? DynamicButton.ReikiLoot : DynamicButton.ReikiUpgrade);
                    ReikiRecord rec = new ReikiRecord(src, bar.ReikiInfo);
                    buttonData.data = rec;
                    get = true;
                    break;
                }
            }
            return get;
        }
        /// <summary>
        /// Bars are matched by CardID and m_index. A Reiki comes from a local upgrade and plays the
        /// level-up effect. An UpgradeReikiMsg is the batched server reply. A LootReikiMsg adds the
        /// waiting effect. A ReikiChooseMsg applies the chosen reiki, removes that effect, and
        /// plays the change effect when the new reiki was kept.
        /// </summary>
        public void SetupResponse(object data)
        {
            if(data is Reiki) 
            {
                Main.Instance.RefreshUserInfo();
                spirit.text = GameApp.Instance.SelfData.SpiritPower.ToString();
                Reiki reiki_new = data as Reiki;
                ReikiInfoBar target = reikiBars.Find(reikibar => { return reikibar.ReikiInfo.CardID == reiki_new.CardID && reikibar.ReikiInfo.m_index == reiki_new.m_index; });
                target.Initialize(reiki_new);
                UpdateReikiButton(target);
                GameObject upgradeSfx = NGUITools.AddChild(target.gameObject, Resources.Load("UILocal/SFX/reiki_lvup") as GameObject);
                GameAudioManager.PlayMultiSound("Sound/UI/rekilvup");
                GameObject.Destroy(upgradeSfx, 2);
            }
            else if(data is UpgradeReikiMsg)
            {
                Main.Instance.RefreshUserInfo();
                // DestroyWidget clears info_page, so a reply that arrives after the widget was
                // replaced skips the bar update.
                if (info_page)
                {
                    UpgradeReikiMsg upgradeMsg = data as UpgradeReikiMsg;
                    Reiki reiki_new = upgradeMsg.m_Reiki;
                    ReikiInfoBar target = reikiBars.Find(reikibar => { return reikibar.ReikiInfo.CardID == reiki_new.CardID && reikibar.ReikiInfo.m_index == reiki_new.m_index; });
                    target.Initialize(reiki_new);
                    UpdateReikiButton(target);
                    spirit.text = GameApp.Instance.SelfData.SpiritPower.ToString();
                }
            }
            else if(data is LootReikiMsg)
            {
                Main.Instance.RefreshUserInfo();
                LootReikiMsg loot = data as LootReikiMsg;
                Reiki reiki = loot.m_ReikiLoot;
                ReikiInfoBar target = reikiBars.Find(reikibar => { return reikibar.ReikiInfo.CardID == reiki.CardID && reikibar.ReikiInfo.m_index == reiki.m_index; });
                lootSFX = NGUITools.AddChild(target.gameObject, Resources.Load("UILocal/SFX/reiki_changstay") as GameObject);
            }
            else if(data is ReikiChooseMsg)
            {
                ReikiChooseMsg chooseMsg = data as ReikiChooseMsg;
                Reiki reiki_new = chooseMsg.m_Reiki;
                ReikiInfoBar target = reikiBars.Find(reikibar => { return reikibar.ReikiInfo.CardID == reiki_new.CardID && reikibar.ReikiInfo.m_index == reiki_new.m_index; });
                target.Initialize(reiki_new);
                UpdateReikiButton(target);
                UnityEngine.Object.Destroy(lootSFX);
                lootSFX = null;
                if(chooseMsg.m_ChooseNew)
                {
                    GameObject changeSfx = NGUITools.AddChild(target.gameObject, Resources.Load("UILocal/SFX/reiki_changup") as GameObject);
                    GameAudioManager.PlaySound("Sound/UI/rekichange");
                    GameObject.Destroy(changeSfx, 2);
                }
            }
        }
        /// <summary>
        /// Disables the upgrade button when there is no charge for the current level, or when the
        /// level has reached the limit for the card's quality. It never re-enables the button.
        /// </summary>
        private void UpdateReikiButton(ReikiInfoBar bar)
        {
            ReikiCharge charge = CommonData.Instance.ReikiChargeTable.GetLvCharge(bar.ReikiInfo.m_level);
            // GetReikiLevels is indexed by the card's quality value.
            int maxLv = CommonData.Instance.GameSettings.GetReikiLevels()[card.Info.Quality];
            if(charge == null || bar.ReikiInfo.m_level >= maxLv)
            {
                bar.buttons[1].gameObject.GetComponent<UIButtonMessage>().enabled = false;
                bar.buttons[1].gameObject.GetComponent<UIButtonSoundPlayer>().enabled = false;
                bar.buttons[1].gameObject.GetComponent<UIButtonScale>().enabled = false;
                bar.buttonMarks[1].spriteName = "k02_p76";
            }
        }
        private void UpdateSpirit()
        {
            spirit.text = GameApp.Instance.SelfData.SpiritPower.ToString();
        }
    #endregion
    }
}
