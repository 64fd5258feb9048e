/*
 * Runs a card-feeding screen where the player picks one target card (the incress card) to gain
 * experience and up to a fixed number of feed cards to spend on it. Start builds the card buttons
 * from a prefab, fills and styles the labels, wires clicks to handler methods by name, creates
 * five FeedCardState objects and picks the first one from the stored cards. Button clicks are
 * passed to CurrentState; the state objects call back into the public Enable*, Update* and Show*
 * methods to change the UI, and outward actions reach the owner through the FeedPageDelegate
 * fields. Initialize and ShowFeedCardPage should run before Start, because Start reads the stored
 * cards and the fast-material handler uses the manager.
 */
using UnityEngine;
using System.Collections.Generic;

using Game;

public class FeedCardPage : UIPageControl
{
    /// <summary>
    /// Every handler gets the page itself, so a listener can read IncressCard, FeedCards,
    /// FeedCardIndex and IsGoldFeed from it.
    /// </summary>
    public delegate void FeedPageDelegate(FeedCardPage page);

    /// <summary>
    /// Card that receives the experience; null means no target has been chosen yet, and most update
    /// paths branch on that.
    /// </summary>
    private Card _incressCard;
    /// <summary>
    /// Feed slots in order; entries may be null, and null-checks throughout skip them when counting
    /// or pricing.
    /// </summary>
    private List<Card> _feedCards;
    /// <summary>
    /// Slot index of the last feed button clicked, found by IndexOf on feedCardBtns, so it is -1 if
    /// the clicked object is not in that list.
    /// </summary>
    private int _feedCardIndex;
    /// <summary>
    /// Decides which delegate FeedCardSelect raises: true raises OnFeedCardFN, false raises
    /// OnAddFeedCardFN.
    /// </summary>
    private bool _feedSelectType;
    /// <summary>
    /// Set by Initialize; OnFastMaterial uses it as the message-box parent and writes the chosen
    /// feed list into it.
    /// </summary>
    private FeedCardManager manager;

    //Store event handles;
    public FeedPageDelegate OnIncressCardFN;
    /// <summary>
    /// Each delegate is raised only when it is non-null, so an unassigned one makes its action do
    /// nothing.
    /// </summary>
    public FeedPageDelegate OnFeedCardFN;
    public FeedPageDelegate OnAddFeedCardFN;
    public FeedPageDelegate OnStartFeedFN;
    public FeedPageDelegate OnBackFN;
    public FeedPageDelegate OnEnterStoreFN;
    public FeedPageDelegate OnEnterGoldStoreFN;

    //Course Manager
    string catagory = "FeedCard";
    /// <summary>
    /// Course step names for the four fixed buttons, looked up by the index noted beside each entry
    /// in AddButtonMsgSender.
    /// </summary>
    string[] names = {
        "Back",             //0
        "AddFeed",          //1
        "StartFeed",        //2
        "FastMaterial"      //3
        };
    string incressBtnName = "Incress";
    /// <summary>
    /// Course step names for the feed slots, indexed by slot number, so at most six feed buttons
    /// can be wired without running past this array.
    /// </summary>
    string[] FeedBtnName = {
        "Feed_01",          //0
        "Feed_02",          //1
        "Feed_03",          //2
        "Feed_04",          //3
        "Feed_05",          //4
        "Feed_06"           //5
        };

    //FeedState
    FeedCardState currentState;
    /// <summary>
    /// Created together in StateInitialize, each holding a reference to this page; the public
    /// getters below let the states switch to one another through SetCurrentState.
    /// </summary>
    FeedCardState noIncressCard;
    FeedCardState hasIncressCard;
    FeedCardState hasFeedCard;
    FeedCardState notEnoughMoney;
    FeedCardState feedCard;

    public Card IncressCard
    {
        get { return _incressCard; }
        set { _incressCard = value; }
    }
    public List<Card> FeedCards
    {
        get { return _feedCards; }
        set { _feedCards = value; }
    }
    public int FeedCardIndex
    {
        get { return _feedCardIndex; }
        set { _feedCardIndex = value; }
    }
    /// <summary>
    /// Read from the global player data on every access, so it always reflects the current silver
    /// balance.
    /// </summary>
    public int PlayerMoney
    {
        get { return GameApp.Instance.SelfData.SilverCoin; }
    }
    public int MaxFeedCardCount
    {
        get { return Common.MaxFeedCardNum; }
    }

    /// <summary>
    /// Every assignment, even of the state that is already current, runs the new state's
    /// EnterStateWork, which is where a state sets up the page.
    /// </summary>
    public FeedCardState CurrentState
    {
        get { return currentState; }
        set 
        {
            currentState = value;
            currentState.EnterStateWork();
        }
    }
    public FeedCardState NoIncressCardState
    {
        get { return noIncressCard; }
    }
    public FeedCardState HasIncressCardState
    {
        get { return hasIncressCard; }
    }
    public FeedCardState HasFeedCardState
    {
        get { return hasFeedCard; }
    }
    public FeedCardState NotEnoughMoneyState
    {
        get { return notEnoughMoney; }
    }
    public FeedCardState FeedCardState
    {
        get { return feedCard; }
    }

    //card button
    public GameObject cardBtnPref;

    //object
    public GameObject titleLabel;
    public GameObject nameLabel;

    //object
    public GameObject cardBtnRemineLabel;
    public GameObject lvLabel;
    public GameObject lvValue;
    public GameObject expLabel;
    public GameObject expValue;
    public GameObject lvUpExpLabel;
    public GameObject lvUpExpValue;
    public GameObject expBar;
    public GameObject extraExpBar;
    public List<GameObject> propertyLabels;
    public List<GameObject> skillBars;

    //object
    public GameObject spendMoneyLabel;
    public GameObject spendMoneyValue;
    public GameObject rewardExpLabel;
    public GameObject backBtn;

    //object
    public GameObject incressCardBtnPos;
    public GameObject incressCardBtn;
    public GameObject feedCardGrid;
    public List<GameObject> feedCardBtns;
    public List<GameObject> feedEmptyPlus;
    public GameObject addFeedCardBtn;
    public GameObject startFeedBtn;

    //ProperySreen_Widgets
    public GameObject propertyScreen;
    public GameObject skillExpObj;
    public UILabel skillExpLabel;
    public UISlider skillExpBar;
    public UISlider skillExtraExpBar;
    public UILabel skillupExpLabel;
    public UILabel skillupExpValue;

    //FastMaterial
    public GameObject fastMaterialBtn;

    //Page Animation Define
    public AnimationClip pageIn;
    public AnimationClip pageOut;
    string pageInName = "PageIn";
    string pageOutName = "PageOut";
    /// <summary>
    /// Passed to the base page as the duration of both page-in and page-out.
    /// </summary>
    float animationDuration = 0.25f;

    //define string
    string titleStr = CommonData.Instance.TranslatedString(5000171);
    string remindStr = CommonData.Instance.TranslatedString(5000172);
    /// <summary>
    /// Entry 0 labels the level, 1 the experience and 2 the experience needed for the next level;
    /// ShowStringContent also reuses 1 and 2 for the skill bar.
    /// </summary>
    string[] InfoBarStr = new string[]{
                                       CommonData.Instance.TranslatedString(5000173),
                                       CommonData.Instance.TranslatedString(5000174),
                                       CommonData.Instance.TranslatedString(5000175),
                                       };
    /// <summary>
    /// Format-string IDs for the property labels, paired by position with the values health,
    /// attack, skill point and int point in UpdateIncressCardData, so propertyLabels must not have
    /// more than four entries.
    /// </summary>
    int[] propertyStrIDs = new int[]{
                                      5000122,
                                      5000124,
                                      5000123,
                                      5000125,
                                      };
    string spendMoneyStr = CommonData.Instance.TranslatedString(5000176);
    string rewardExpStr = CommonData.Instance.TranslatedString(5000177);
    string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    string addFeedBtnStr = CommonData.Instance.TranslatedString(5001081);
    string startFeedBtnStr = CommonData.Instance.TranslatedString(5000182);
    /// <summary>
    /// True only between a confirmed gold feed and the next normal start-feed click; listeners read
    /// it through IsGoldFeed.
    /// </summary>
    bool isGoldFeed = false;

    public bool IsGoldFeed { get { return isGoldFeed; } }

    public void Initialize(FeedCardManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Order matters: AddCardButtons must create the card buttons before AddCardButtonMsgSender
    /// wires them, and AddPageAnimation must add the clips before StartFunction plays the page-in
    /// clip.
    /// </summary>
    void Start()
    {
		AddCardButtons();
        ShowStringContent();
        AddButtonMsgSender();
        AddCardButtonMsgSender();
        InitializeLabelColor();
        AddLabelEffect();
        ShowExpBarDefaultValue();
        AddButtonSoundPlayer();
        AddPageAnimation();
        // The states must exist before UpdateStateFirst, because assigning CurrentState calls
        // EnterStateWork on the assigned object.
        StateInitialize();
        UpdateStateFirst();
        StartFunction(null, animationDuration);
        // Runs last so that a message box about a fully levelled card appears over a page that is
        // already set up.
        CheckIncressCardState();
    }

    void StateInitialize()
    {
        noIncressCard = new NoIncressCard(this);
        hasIncressCard = new HasIncressCard(this);
        hasFeedCard = new HasFeedCard(this);
        notEnoughMoney = new NotEnoughMoney(this);
        feedCard = new FeedCard(this);
    }

    /// <summary>
    /// Picks the starting state from the stored cards: no target gives noIncressCard; a target with
    /// at least one non-null feed card gives hasFeedCard; otherwise hasIncressCard. For example, a
    /// target with feeds [null, card] ends in hasFeedCard, and a target with [null, null] or an
    /// empty list ends in hasIncressCard. When a target is set, _feedCards must be non-null.
    /// OnFastMaterial runs this again after replacing the feed list.
    /// </summary>
    void UpdateStateFirst()
    {
        if (_incressCard == null)
        {
            CurrentState = noIncressCard;
        }
        else
        {
            FeedCardState nextState = hasIncressCard;
            for (int i = 0; i < _feedCards.Count; ++i)
            {
                if (_feedCards[i] != null)
                {
                    nextState = hasFeedCard;
                    break;
                }
            }
            CurrentState = nextState;
        }
    }

    /// <summary>
    /// When the target card is at maximum level and skills 0 and 1 are also at maximum, feeding can
    /// add nothing, so a box is shown whose only action raises OnBackFN to leave the page.
    /// </summary>
    void CheckIncressCardState()
    {
        if (IncressCard == null)
            return;

        if (IncressCard.IsMaxLevel && IncressCard.IsSkillMaxLevel(0) && IncressCard.IsSkillMaxLevel(1))
        {
            UIMessageBox.Show(new UIMessageBoxInfo()
            {
                title = MainUIGeneral.FormatString(5000142),
                infomation = MainUIGeneral.FormatString(5001401),
                okString = MainUIGeneral.FormatString(5000014)
            }, this.gameObject,
            new System.Action[]
            {
                delegate()
                {
                    if (OnBackFN != null)
                        OnBackFN(this);
                }
            });
        }
    }

	/// <summary>
	/// Writes the static translated text; the value labels are cleared here and filled later by
	/// UpdateIncressCardData.
	/// </summary>
	void ShowStringContent()
	{
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
            titleLabel.GetComponent<UILabel>().text = titleStr;

        if (cardBtnRemineLabel != null && cardBtnRemineLabel.GetComponent<UILabel>() != null)
            cardBtnRemineLabel.GetComponent<UILabel>().text = remindStr;

        if (lvLabel != null && lvLabel.GetComponent<UILabel>() != null)
            lvLabel.GetComponent<UILabel>().text = InfoBarStr[0];

        if (expLabel != null && expLabel.GetComponent<UILabel>() != null)
            expLabel.GetComponent<UILabel>().text = InfoBarStr[1];

        if (lvUpExpLabel != null && lvUpExpLabel.GetComponent<UILabel>() != null)
            lvUpExpLabel.GetComponent<UILabel>().text = InfoBarStr[2];

        if (lvValue != null && lvValue.GetComponent<UILabel>() != null)
            lvValue.GetComponent<UILabel>().text = string.Empty;

        if (expValue != null && expValue.GetComponent<UILabel>() != null)
            expValue.GetComponent<UILabel>().text = string.Empty;

        if (lvUpExpValue != null && lvUpExpValue.GetComponent<UILabel>() != null)
            lvUpExpValue.GetComponent<UILabel>().text = string.Empty;

        if (skillExpLabel != null)
            skillExpLabel.text = InfoBarStr[1];

        if (skillupExpLabel != null)
            skillupExpLabel.text = InfoBarStr[2];

        if (spendMoneyLabel != null && spendMoneyLabel.GetComponent<UILabel>() != null)
            spendMoneyLabel.GetComponent<UILabel>().text = spendMoneyStr;

        if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
            backBtn.GetComponentInChildren<UILabel>().text = backBtnStr;

        if (addFeedCardBtn != null && addFeedCardBtn.GetComponentInChildren<UILabel>() != null)
            addFeedCardBtn.GetComponentInChildren<UILabel>().text = addFeedBtnStr;

        if (startFeedBtn != null && startFeedBtn.GetComponentInChildren<UILabel>() != null)
            startFeedBtn.GetComponentInChildren<UILabel>().text = startFeedBtnStr;

        if (fastMaterialBtn != null && fastMaterialBtn.GetComponentInChildren<UILabel>() != null)
            fastMaterialBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5003014);
	}

	/// <summary>
	/// Clicks reach this page as named messages, so the strings "OnBackClick",
	/// "OnAddFeedCardBtnClick", "OnStartFeedBtnClick" and "OnFastMaterial" must match the handler
	/// method names below. Apart from the back button, each button is wired only if it has a child
	/// UILabel.
	/// </summary>
	void AddButtonMsgSender()
	{
		if (backBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(backBtn, this.gameObject, "OnBackClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(backBtn, catagory, names[0]);
            MainUIGeneral.AddDoubleClickPreventer(backBtn);
            // The back button also reacts to the Escape key.
            KeyBindButton keyBind = backBtn.AddComponent<KeyBindButton>();
            keyBind.Initialize(this.gameObject, KeyCode.Escape);
		}
		if (addFeedCardBtn != null && addFeedCardBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddUIButtonMessage(addFeedCardBtn, this.gameObject, "OnAddFeedCardBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(addFeedCardBtn, catagory, names[1]);
            MainUIGeneral.AddDoubleClickPreventer(addFeedCardBtn);
		}
		if (startFeedBtn != null && startFeedBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddUIButtonMessage(startFeedBtn, this.gameObject, "OnStartFeedBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(startFeedBtn, catagory, names[2]);
            MainUIGeneral.AddDoubleClickPreventer(startFeedBtn);
		}
        if (fastMaterialBtn != null && fastMaterialBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddUIButtonMessage(fastMaterialBtn, this.gameObject, "OnFastMaterial", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(fastMaterialBtn, catagory, names[3]);
            MainUIGeneral.AddDoubleClickPreventer(fastMaterialBtn);
        }
    }

    /// <summary>
    /// Needs the buttons that AddCardButtons creates. All feed slots send the same message; the
    /// handler tells slots apart by the clicked object.
    /// </summary>
    void AddCardButtonMsgSender()
    {
        if (incressCardBtn != null && incressCardBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddUIButtonMessage(incressCardBtn, this.gameObject, "OnIncresscardBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(incressCardBtn, catagory, incressBtnName);
            MainUIGeneral.AddDoubleClickPreventer(incressCardBtn);
        }

        for (int i = 0; i < feedCardBtns.Count; ++i)
        {
            if (feedCardBtns[i] != null && feedCardBtns[i].GetComponentInChildren<UILabel>() != null)
            {
                MainUIGeneral.AddUIButtonMessage(feedCardBtns[i], this.gameObject, "OnFeedCardBtnClick", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(feedCardBtns[i], catagory, FeedBtnName[i]);
                MainUIGeneral.AddDoubleClickPreventer(feedCardBtns[i]);
            }
        }
    }

    void AddButtonSoundPlayer()
    {
        if (backBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(backBtn, MainUIGeneral.SoundCancel);
        }

        if (addFeedCardBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(addFeedCardBtn, MainUIGeneral.SoundAgree);
        }

        if (startFeedBtn != null && startFeedBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(startFeedBtn, MainUIGeneral.SoundAgree);
        }
    }

	/// <summary>
	/// Sets the fixed text colours; the spend value colour set here is the normal colour that
	/// EnableWarningMoneyColor(false) also restores.
	/// </summary>
	void InitializeLabelColor()
	{
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
            titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;

        if (cardBtnRemineLabel != null && cardBtnRemineLabel.GetComponent<UILabel>() != null)
            cardBtnRemineLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;

        if (lvLabel != null && lvLabel.GetComponent<UILabel>() != null)
            lvLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        if (expLabel != null && expLabel.GetComponent<UILabel>() != null)
            expLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        if (lvUpExpLabel != null && lvUpExpLabel.GetComponent<UILabel>() != null)
            lvUpExpLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        if (lvValue != null && lvValue.GetComponent<UILabel>() != null)
            lvValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        if (expValue != null && expValue.GetComponent<UILabel>() != null)
            expValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        if (lvUpExpValue != null && lvUpExpValue.GetComponent<UILabel>() != null)
            lvUpExpValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;

        // Assumes every skillBars entry is assigned, since GetComponent is called on it without a
        // null check.
        for (int i = 0; i < skillBars.Count; ++i)
        {
            SkillInfoBar skillbar = skillBars[i].GetComponent<SkillInfoBar>();
            if (skillbar != null)
            {
                if (skillbar.skillName != null && skillbar.skillName.GetComponent<UILabel>() != null)
                    skillbar.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;

                if (skillbar.skillLV != null && skillbar.skillLV.GetComponent<UILabel>() != null)
                    skillbar.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
            }
        }

        for (int i = 0; i < propertyLabels.Count; ++i)
        {
            if (propertyLabels[i] != null && propertyLabels[i].GetComponent<UILabel>() != null)
                propertyLabels[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (spendMoneyLabel != null && spendMoneyLabel.GetComponent<UILabel>() != null)
            spendMoneyLabel.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;

        if (spendMoneyValue != null && spendMoneyValue.GetComponent<UILabel>() != null)
            spendMoneyValue.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;

        if (rewardExpLabel != null && rewardExpLabel.GetComponent<UILabel>() != null)
            rewardExpLabel.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;

        if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
            backBtn.GetComponentInChildren<UILabel>().color = Color.white;

        if (addFeedCardBtn != null && addFeedCardBtn.GetComponentInChildren<UILabel>() != null)
            addFeedCardBtn.GetComponentInChildren<UILabel>().color = new Color(0xFF / 255.0f, 0xF8 / 255.0f, 0x00 / 255.0f);

        if (startFeedBtn != null && startFeedBtn.GetComponentInChildren<UILabel>() != null)
            startFeedBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;       
    }

    void AddLabelEffect()
    {
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(titleLabel);

        if (cardBtnRemineLabel != null && cardBtnRemineLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddCardBtnContentOutline(cardBtnRemineLabel);

        if (lvLabel != null && lvLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(lvLabel);

        if (expLabel != null && expLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(expLabel);

        if (lvUpExpLabel != null && lvUpExpLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(lvUpExpLabel);

        if (lvValue != null && lvValue.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(lvValue);

        if (expValue != null && expValue.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(expValue);

        if (lvUpExpValue != null && lvUpExpValue.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(lvUpExpValue);

        for (int i = 0; i < skillBars.Count; ++i)
        {
            SkillInfoBar skillbar = skillBars[i].GetComponent<SkillInfoBar>();
            if (skillbar != null)
            {
                if (skillbar.skillName != null && skillbar.skillName.GetComponent<UILabel>() != null)
                    MainUIGeneral.AddNomalContentOutline(skillbar.skillName);

                if (skillbar.skillLV != null && skillbar.skillLV.GetComponent<UILabel>() != null)
                    MainUIGeneral.AddNomalContentOutline(skillbar.skillLV);
            }
        }

        for (int i = 0; i < propertyLabels.Count; ++i)
        {
            if (propertyLabels[i] != null && propertyLabels[i].GetComponent<UILabel>() != null)
                MainUIGeneral.AddNomalContentOutline(propertyLabels[i]);
        }

        if (spendMoneyLabel != null && spendMoneyLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(spendMoneyLabel);

        if (spendMoneyValue != null && spendMoneyValue.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(spendMoneyValue);

        if (rewardExpLabel != null && rewardExpLabel.GetComponent<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(rewardExpLabel);

        if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(backBtn.GetComponentInChildren<UILabel>().gameObject);

        if (addFeedCardBtn != null && addFeedCardBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(addFeedCardBtn.GetComponentInChildren<UILabel>().gameObject);

        if (startFeedBtn != null && startFeedBtn.GetComponentInChildren<UILabel>() != null)
            MainUIGeneral.AddNomalContentOutline(startFeedBtn.GetComponentInChildren<UILabel>().gameObject);
    }

    /// <summary>
    /// Starts both experience bars empty and hides the two extra bars, which only the SetupExtra*
    /// methods show again.
    /// </summary>
    void ShowExpBarDefaultValue()
    {
        if (expBar != null && expBar.GetComponent<UISlider>() != null)
            expBar.GetComponent<UISlider>().sliderValue = 0.0f;

        if (skillExpBar != null)
            skillExpBar.sliderValue = 0.0f;

        NGUITools.SetActive(extraExpBar, false);

        if (skillExtraExpBar != null)
            NGUITools.SetActive(skillExtraExpBar.gameObject, false);
    }

    /// <summary>
    /// The Animation component is added only when none exists and both clips are assigned; without
    /// one, StartFunction and LeaveFunction play no clip.
    /// </summary>
    void AddPageAnimation()
    {
        if (this.gameObject.animation == null && pageIn != null && pageOut != null)
        {
            Animation animation = this.gameObject.AddComponent<Animation>();
            animation.AddClip(pageIn, pageInName);
            animation.AddClip(pageOut, pageOutName);
        }
    }

	/// <summary>
	/// Places the target button beside incressCardBtnPos under the same parent and at the same
	/// local position, then makes MaxFeedCardCount feed buttons in the grid, named FeedCardBtn0,
	/// FeedCardBtn1 and so on. The new list replaces any feedCardBtns set in the inspector. When
	/// cardBtnPref is null nothing is created and the inspector lists stay in place.
	/// </summary>
	void AddCardButtons()
	{
        if (cardBtnPref != null)
        {
            incressCardBtn = NGUITools.AddChild(incressCardBtnPos.transform.parent.gameObject, cardBtnPref);
            incressCardBtn.transform.localPosition = incressCardBtnPos.transform.localPosition;

            feedCardBtns = new List<GameObject>();
            for (int i = 0; i < MaxFeedCardCount; ++i)
            {
                feedCardBtns.Add(NGUITools.AddChild(feedCardGrid, cardBtnPref));
                feedCardBtns[i].name = "FeedCardBtn" + i;
            }

            // Makes the grid lay out the buttons it has just gained.
            if (feedCardGrid != null && feedCardGrid.GetComponent<UIGridEx>() != null)
                feedCardGrid.GetComponent<UIGridEx>().repositionNow = true;
        }
	}

    /// <summary>
    /// Only stores the references, with no UI refresh. The list object is the caller's, so later
    /// changes on either side are seen by both.
    /// </summary>
    public void ShowFeedCardPage(Card incresscard, List<Card> feedcards)
    {
        _incressCard = incresscard;
        _feedCards = feedcards;
    }

    /// <summary>
    /// Raises one of two delegates, chosen by _feedSelectType.
    /// </summary>
    public void FeedCardSelect()
    {
        if (_feedSelectType)
        {
            if (OnFeedCardFN != null)
                OnFeedCardFN(this);
        }
        else
        {
            if (OnAddFeedCardFN != null)
                OnAddFeedCardFN(this);
        }
    }

    public void IncressCardSelect()
    {
        if (OnIncressCardFN != null)
            OnIncressCardFN(this);
    }

    public void StartFeed()
    {
        if (OnStartFeedFN != null)
            OnStartFeedFN(this);
    }

    public void EnableIncressCardBtn(bool enable)
    {
        if (incressCardBtn != null && incressCardBtn.GetComponent<CardButton>() != null)
            incressCardBtn.GetComponent<CardButton>().isEnabled = enable;
    }
    /// <summary>
    /// Toggles the empty-slot plus sprite together with each slot button, so feedEmptyPlus needs at
    /// least as many entries as feedCardBtns.
    /// </summary>
    public void EnableFeedCardBtns(bool enable)
    {
        for (int i = 0; i < feedCardBtns.Count; ++i)
        {
            if (feedCardBtns[i] != null && feedCardBtns[i].GetComponent<CardButton>() != null)
                feedCardBtns[i].GetComponent<CardButton>().isEnabled = enable;

            if (feedEmptyPlus[i] != null && feedEmptyPlus[i].GetComponent<UISprite>() != null)
                feedEmptyPlus[i].GetComponent<UISprite>().enabled = enable;
        }
    }
    public void EnableAddFeedCardBtns(bool enable)
    {
        if (addFeedCardBtn != null && addFeedCardBtn.GetComponent<UIImageButton>() != null)
            addFeedCardBtn.GetComponent<UIImageButton>().isEnabled = enable;
    }
    public void EnableStartFeedBtns(bool enable)
    {
        if (startFeedBtn != null && startFeedBtn.GetComponent<UIImageButton>() != null)
            startFeedBtn.GetComponent<UIImageButton>().isEnabled = enable;
    }

    public void SetCurrentState(FeedCardState state)
    {
        CurrentState = state;
    }

    public void EnableIncressCardProperty(bool enable)
    {
        if (propertyScreen != null)
            NGUITools.SetActive(propertyScreen, enable);
    }

    public void EnabelSelectRemaineLabel(bool enable)
    {
        if (cardBtnRemineLabel != null)
            NGUITools.SetActive(cardBtnRemineLabel, enable);
    }

    /// <summary>
    /// Fills the target button, the info bar, the properties and the skill bar from card, or clears
    /// them all when card is null.
    /// </summary>
    public void UpdateIncressCardData(Card card)
    {
        //Card Btn
        if (incressCardBtn != null && incressCardBtn.GetComponent<CardButton>() != null)
        {
            incressCardBtn.GetComponent<CardButton>().ShowNonLabelButton(card, string.Empty, false);
        }

        //InfoBar
        if (card != null)
        {
            if (nameLabel != null && nameLabel.GetComponent<UILabel>() != null)
                nameLabel.GetComponent<UILabel>().text = card.Info.Name;

            if (lvValue != null && lvValue.GetComponent<UILabel>() != null)
                lvValue.GetComponent<UILabel>().text = card.Level.ToString();

            if (expValue != null && expValue.GetComponent<UILabel>() != null)
            {
                // At maximum level the experience value shows RequiredExp for the level below the
                // current one instead of the card's own Exp.
                if (!card.IsMaxLevel)
                    expValue.GetComponent<UILabel>().text = card.Exp.ToString();
                else
                    expValue.GetComponent<UILabel>().text = CommonData.Instance.CardLevelTable.RequiredExp(card.Level - 1, card.Info.m_ExpType).ToString();
            }

            if (lvUpExpValue != null && lvUpExpValue.GetComponent<UILabel>() != null)
                lvUpExpValue.GetComponent<UILabel>().text = card.IsMaxLevel ? "0" : card.ExpToNextLV.ToString();

            // Progress is Exp divided by RequiredExp, for example 30 / 120 = 0.25. It is computed
            // before the maximum-level check but used only below maximum; at maximum the bar is
            // set to full.
            float expGrant = (float)card.Exp / (float)card.RequiredExp;
            if (expBar != null && expBar.GetComponent<UISlider>() != null)
            {
                if (!card.IsMaxLevel)
                    expBar.GetComponent<UISlider>().sliderValue = expGrant;
                else
                    expBar.GetComponent<UISlider>().sliderValue = 1.0f;
            }

            //propertyBar
			int[] Value = new int[]{card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint };
            // Each label formats its own translated string with the matching entry of Value.
            for (int i = 0; i < propertyLabels.Count; ++i)
            {
                if (propertyLabels[i] != null && propertyLabels[i].GetComponent<UILabel>() != null)
                    propertyLabels[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), Value[i]);
            }

            //SkillBar
            if (skillExpBar != null && skillExpBar.gameObject != null)
                NGUITools.SetActive(skillExpObj, false);
            // Bar i shows skill index 1 - i. It is hidden when i is 1 or the card is equipment, so
            // with two bars bar 0 shows skill 1 and bar 1 is hidden.
            for (int i = 0; i < skillBars.Count; ++i)
            {
                if (card.Info.Type != Game.CardType.Equipment && (1 - i) != 0)
                {
                    if (skillBars[i] != null && skillBars[i].GetComponent<SkillInfoBar>() != null)
                        skillBars[i].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, (1 - i));

                    // At maximum skill level, or when the required exp is 0, the bar is set full
                    // so no division by zero happens. Otherwise it is exp over required, for
                    // example 40 / 160 = 0.25.
                    bool isSkillMax = (card.GetSkillLevel(1 - i) == card.GetMaxSkillLevel(1 - i));
                    float skillExpGrant = (!isSkillMax && card.GetSkillRequiredExp(1 - i) != 0) ?
                        ((float)card.GetSkillExp(1 - i) / (float)card.GetSkillRequiredExp(1 - i)) :
                        1.0f;
                    // The shared skill experience widgets, hidden just above, are shown again and
                    // take the values of the last bar that is displayed.
                    if (skillExpBar != null && skillExpBar.gameObject != null)
                    {
	                    NGUITools.SetActive(skillExpObj, true);
	                    skillExpBar.sliderValue = skillExpGrant;
	                    if (skillupExpValue != null)
	                        skillupExpValue.text = !isSkillMax ? card.GetSkillExpToNextLV(1 - i).ToString() : "0";
					}
                }
                else
                {
                    NGUITools.SetActive(skillBars[i], false);
                }
            }
        }
        else
        {
            //InfoBar
            if (nameLabel != null && nameLabel.GetComponent<UILabel>() != null)
                nameLabel.GetComponent<UILabel>().text = string.Empty;
            if (lvValue != null && lvValue.GetComponent<UILabel>() != null)
                lvValue.GetComponent<UILabel>().text = string.Empty;
            if (expValue != null && expValue.GetComponent<UILabel>() != null)
                expValue.GetComponent<UILabel>().text = string.Empty;
            if (lvUpExpValue != null && lvUpExpValue.GetComponent<UILabel>() != null)
                lvUpExpValue.GetComponent<UILabel>().text = string.Empty;
            if (expBar != null && expBar.GetComponent<UISlider>() != null)
                expBar.GetComponent<UISlider>().sliderValue = 0.0f;

            // With no card, each property label keeps its translated format but gets an empty
            // value.
            for (int i = 0; i < propertyLabels.Count; ++i)
            {
                if (propertyLabels[i] != null && propertyLabels[i].GetComponent<UILabel>() != null)
                    propertyLabels[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), string.Empty);
            }

            for (int i = 0; i < skillBars.Count; ++i)
            {
                if (skillBars[i] != null && skillBars[i].GetComponent<SkillInfoBar>() != null)
                    skillBars[i].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, (1 - i));
            }

        }
    }

    /// <summary>
    /// Refreshes the feed slot buttons and the fee and reward labels for the given cards.
    /// </summary>
    public void UpdateFeedCardsDate(Card increaseCard, List<Card> feedCards)
    {
        //UpdateFeedCards
        for (int i = 0; i < feedCardBtns.Count; ++i)
        {
            if (feedCardBtns[i] != null && feedCardBtns[i].GetComponent<CardButton>() != null)
            {
                // Slots covered by the list show that entry, which may be null; slots past the end
                // of the list return to the empty card-button look.
                if (i < feedCards.Count)
                    feedCardBtns[i].GetComponent<CardButton>().ShowNonLabelButton(feedCards[i], string.Empty, false);
                else
                    feedCardBtns[i].GetComponent<CardButton>().ShowCardButton();

                feedCardBtns[i].GetComponent<CardButton>().DisplayEquiCard();
            }
        }
        // Only non-null cards are passed to the fee and experience calculations, so empty slots
        // cost nothing.
        List<Card> NotNullFeedCard = new List<Card>();
        for (int i = 0; i < feedCards.Count; ++i)
        {
            if (feedCards[i] != null)
            {
                NotNullFeedCard.Add(feedCards[i]);
                // The plus sprite is disabled for every slot that falls within the list; slots
                // past the end of the list are left unchanged. feedEmptyPlus needs at least
                // feedCards.Count entries.
                if (feedEmptyPlus[i] != null && feedEmptyPlus[i].GetComponent<UISprite>() != null)
                    feedEmptyPlus[i].GetComponent<UISprite>().enabled = false;
            }
            else
            {
                if (feedEmptyPlus[i] != null && feedEmptyPlus[i].GetComponent<UISprite>() != null)
                    feedEmptyPlus[i].GetComponent<UISprite>().enabled = false;
            }
        }

        //UpdateFee
        int spendMoneyValueInt = increaseCard != null ? Card.CalculateFeedFee(increaseCard, NotNullFeedCard) : 0;
        spendMoneyValueInt = System.Convert.ToInt32(spendMoneyValueInt * GameApp.Instance.ActivityData.FeedFeeBonus);

        int rewardExpValueInt = increaseCard != null ? Card.CalculateFeedExp(increaseCard, NotNullFeedCard) : 0;
        // The reward experience is scaled and rounded the same way, using the card-experience
        // bonus.
        rewardExpValueInt = System.Convert.ToInt32(rewardExpValueInt * GameApp.Instance.ActivityData.CardExpBonus);

        if (spendMoneyLabel != null && spendMoneyLabel.GetComponent<UILabel>() != null)
            spendMoneyLabel.GetComponent<UILabel>().text = spendMoneyStr;

        if (spendMoneyValue != null && spendMoneyValue.GetComponent<UILabel>() != null)
            spendMoneyValue.GetComponent<UILabel>().text = spendMoneyValueInt.ToString();

        if (rewardExpLabel != null && rewardExpLabel.GetComponent<UILabel>() != null)
            rewardExpLabel.GetComponent<UILabel>().text = rewardExpStr + rewardExpValueInt;
    }

    /// <summary>
    /// Switches the fee value between the warning colour and its normal colour.
    /// </summary>
    public void EnableWarningMoneyColor(bool enable)
    {
        if (enable)
        {
            if (spendMoneyValue != null && spendMoneyValue.GetComponent<UILabel>() != null)
                spendMoneyValue.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
        }
        else
        {
            if (spendMoneyValue != null && spendMoneyValue.GetComponent<UILabel>() != null)
                spendMoneyValue.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
        }
    }

    /// <summary>
    /// Repeats the fee formula of UpdateFeedCardsDate with the stored cards, so the check compares
    /// against the number shown. Equality passes: 800 silver against an 800 fee returns true.
    /// FeedCards must be non-null.
    /// </summary>
    public bool IsPlayerMoneyEnough()
    {
        List<Card> NotNullFeedCard = new List<Card>();
        for (int i = 0; i < FeedCards.Count; ++i)
        {
            if (FeedCards[i] != null)
                NotNullFeedCard.Add(FeedCards[i]);
        }
        int spendMoneyValueInt = IncressCard != null ? Card.CalculateFeedFee(IncressCard, NotNullFeedCard) : 0;
        spendMoneyValueInt = System.Convert.ToInt32(spendMoneyValueInt * GameApp.Instance.ActivityData.FeedFeeBonus);

        return PlayerMoney >= spendMoneyValueInt;
    }

    /// <summary>
    /// The action array has no handler at its first position and EnterBuyMoneyPage at its second,
    /// so only that button leads to the store.
    /// </summary>
    public void ShowMoneyNotEnoughMsgBox()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000179);
        info.infomation = CommonData.Instance.TranslatedString(5000180);
        info.okString = CommonData.Instance.TranslatedString(5000014);
        info.cancelBtnstring = CommonData.Instance.TranslatedString(5000608);
        UIMessageBox.Show(info, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                          new System.Action[]{ null, this.EnterBuyMoneyPage });

        // The add and start buttons are re-enabled as soon as the box is shown, without waiting
        // for the player to answer.
        EnableAddFeedCardBtns(true);
        EnableStartFeedBtns(true);
    }

    /// <summary>
    /// The only action, NoFeedCardBack, turns the add and start buttons back on after the box is
    /// closed.
    /// </summary>
    public void ShowNoFeedCardsBox()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000197);
        info.infomation = CommonData.Instance.TranslatedString(5000198);
        info.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox.Show(info, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                          new System.Action[] { this.NoFeedCardBack});
    }

    /// <summary>
    /// Shows how far the target's experience would reach after feeding: (Exp + scaled gain) /
    /// RequiredExp, for example (30 + 60) / 120 = 0.75. The main bar's thumb is hidden while this
    /// bar shows. IncressCard, extraExpBar and expBar must all be set. Unlike the fee path, the
    /// whole FeedCards list, nulls included, is passed to the calculation.
    /// </summary>
    public void SetupExtraExpBarValue()
    {
        int deltaExp = Card.CalculateFeedExp(IncressCard,FeedCards);
        deltaExp = System.Convert.ToInt32(deltaExp * GameApp.Instance.ActivityData.CardExpBonus);
        int expValue = IncressCard.Exp + deltaExp;
        float extraBarExpGrant = (float)expValue / (float)IncressCard.RequiredExp;
        NGUITools.SetActive(extraExpBar, true);
        extraExpBar.GetComponent<UISlider>().sliderValue = extraBarExpGrant;
        NGUITools.SetActive(expBar.GetComponent<UISlider>().thumb.gameObject, false);
    }

    /// <summary>
    /// Only skill index 1 is projected. The extra bar is shown only when the scaled gain is
    /// positive and the skill is below its maximum level; otherwise the bar is left as it was. A
    /// required exp of 0 shows a full bar.
    /// </summary>
    public void SetupExtraSkillExpBarValue()
    {
        int deltaExp = 0;
        int skillIndex = 1;
        deltaExp += Card.CalculateFeedSkExp(IncressCard,FeedCards)[skillIndex];
        deltaExp = System.Convert.ToInt32(deltaExp * GameApp.Instance.ActivityData.SkillupBonus);
    
        if (deltaExp > 0 && IncressCard.GetSkillLevel(skillIndex) < IncressCard.GetMaxSkillLevel(skillIndex))
        {
            int skillExpValue = IncressCard.GetSkillExp(skillIndex) + deltaExp;
            float skillExtraBarExpGrant = (IncressCard.GetSkillRequiredExp(skillIndex) != 0) ?
				(float)skillExpValue / (float)IncressCard.GetSkillRequiredExp(skillIndex) :
				1.0f;
            NGUITools.SetActive(skillExtraExpBar.gameObject, true);
            skillExtraExpBar.sliderValue = skillExtraBarExpGrant;
            NGUITools.SetActive(skillExpBar.thumb.gameObject, false);
        }
    }

    /// <summary>
    /// The only action of the no-feed-cards box.
    /// </summary>
    void NoFeedCardBack()
    {
        EnableAddFeedCardBtns(true);
        EnableStartFeedBtns(true);
    }

    /// <summary>
    /// Plays the page-in clip, when there is an Animation component, alongside the base page's own
    /// start handling.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (this.gameObject.animation != null)
        {
            this.gameObject.animation.Play(pageInName);
        }

        base.StartFunction(fn, durationTime);
    }

    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (this.gameObject.animation != null)
        {
            this.gameObject.animation.Play(pageOutName);
        }
        base.LeaveFunction(fn, durationTime);
    }

    /// <summary>
    /// This overload without a duration uses the page's own animationDuration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn)
    {
        LeaveFunction(fn, animationDuration);
    }

    /// <summary>
    /// The course step advances first; the current state then decides what choosing a target means
    /// in that state.
    /// </summary>
    void OnIncresscardBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        CurrentState.AddIncressCard();
    }
    /// <summary>
    /// The add and start buttons are disabled so they cannot be pressed while a slot is being
    /// filled. The clicked slot is recorded before the state acts, so a listener can read
    /// FeedCardIndex.
    /// </summary>
    void OnFeedCardBtnClick(GameObject go)
    {
        EnableAddFeedCardBtns(false);
        EnableStartFeedBtns(false);

        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        FeedCardIndex = feedCardBtns.IndexOf(go);
        _feedSelectType = false;

        CurrentState.AddFeedCard();
    }
    /// <summary>
    /// In hasIncressCard, where a target is set but no feed cards are, the button starts feeding
    /// through the state. In any other state it asks for confirmation of a gold feed at the
    /// player's current gold cost, and only that branch advances the course step.
    /// </summary>
    void OnAddFeedCardBtnClick(GameObject go)
    {
        if (CurrentState == hasIncressCard)
            CurrentState.StartFeedCard();
        else
        {
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                      MainUIGeneral.FormatString(5001081),
                      string.Format(MainUIGeneral.FormatString(5001082), GameApp.Instance.SelfData.GetGoldFeedCardCost()),
                      MainUIGeneral.FormatString(5000014),
                      this.OnGoldFeedActive,
                      MainUIGeneral.FormatString(5000023));
        }
    }
    /// <summary>
    /// Called on confirmation. Not enough gold leads to a box whose extra button opens the gold
    /// store. Enough gold disables the buttons and sets isGoldFeed before the state starts feeding,
    /// so listeners see the gold flag.
    /// </summary>
    void OnGoldFeedActive()
    {
        if (GameApp.Instance.SelfData.GoldCoin < GameApp.Instance.SelfData.GetGoldFeedCardCost())
        {
            UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                    MainUIGeneral.FormatString(5001081),
                    MainUIGeneral.FormatString(5001086),
                    MainUIGeneral.FormatString(5000014),
                    null,
                    MainUIGeneral.FormatString(5006007),
                    this.EnterBuyGoldPage);
        }
        else
        {
            EnableAddFeedCardBtns(false);
            EnableStartFeedBtns(false);
            isGoldFeed = true;
            CurrentState.StartFeedCard();
        }
    }

    void OnStartFeedBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        // The gold flag is cleared so that a normal start after an earlier gold feed is not taken
        // as another gold feed.
        isGoldFeed = false;
        CurrentState.StartFeedCard();
    }

    /// <summary>
    /// The buttons are disabled before the page is left so that no further feed can start during
    /// the exit.
    /// </summary>
    void OnBackClick(GameObject go)
    {
        EnableAddFeedCardBtns(false);
        EnableStartFeedBtns(false);

        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        if (OnBackFN != null)
            OnBackFN(this);
    }

    /// <summary>
    /// Fills the feed slots automatically with the cheapest material cards that take the target to
    /// at most its maximum level. It does nothing without a target and needs Initialize to have set
    /// manager.
    /// </summary>
    void OnFastMaterial(GameObject go)
    {
        if (IncressCard == null)
            return;
        List<Card> cardAlbumList = MainUIGeneral.GetCardAlbumList();
        List<List<string>> cardGroupList = GameApp.Instance.SelfData.AllCardGroupList;
        // Candidates exclude cards that are in any card group and cards marked Valuable; each
        // target type accepts only cards with one specific Usage value.
        List<Card> fastMaterialCards = cardAlbumList.FindAll(delegate(Card card)
        {
            if (GameApp.Instance.SelfData.CheckIDInCardGroup(card.ID))
                return false;
            if (card.Valuable)
                return false;
            if (IncressCard.Info.Type == Game.CardType.General && card.Info.Usage == 900001)
                return true;
            if (IncressCard.Info.Type == Game.CardType.Equipment &&
                card.Info.Usage == 900002)
                return true;

            return false;
        });
        if (fastMaterialCards.Count <= 0)
        {
            // The message picks its text by the numeric value of the target's card type, so only
            // type values 0 and 1 fall inside this two-entry array.
            int[] unUsableMsgStringIndexs = { 5003016, 5003017 };
            UIMessageBox.Show(manager.gameObject.GetComponent<UIPanel>(),
                string.Empty,
                string.Format(MainUIGeneral.FormatString(5003015), MainUIGeneral.FormatString(unUsableMsgStringIndexs[((int)IncressCard.Info.Type)])),
                MainUIGeneral.FormatString(5000014));
            return;
        }

        // Sorts in ascending order of the experience the card gives when fed to this target type,
        // so the lowest-value materials come first.
        fastMaterialCards.Sort(delegate(Card card1, Card card2)
        {
            if (IncressCard.Info.Type == Game.CardType.General)
            {
                if (card1.Info.m_FedGeneralExp == card2.Info.m_FedGeneralExp)
                    return 0;
                return card1.Info.m_FedGeneralExp > card2.Info.m_FedGeneralExp ? 1 : -1;
            }
            else
            {
                if (card1.Info.m_FedEquipmentExp == card2.Info.m_FedEquipmentExp)
                    return 0;
                return card1.Info.m_FedEquipmentExp > card2.Info.m_FedEquipmentExp ? 1 : -1;
            }
        });

        // At most six candidates are taken; this limit does not depend on MaxFeedCardCount.
        int feedCardCountMaximum = System.Convert.ToInt32(System.Math.Min(6, fastMaterialCards.Count));
        FeedCards = fastMaterialCards.GetRange(0, feedCardCountMaximum);

        // A copy of the target is fed one card at a time, stopping once the copy reaches maximum
        // level, and cutIndex ends as the last card fed. For example, if the copy reaches maximum
        // after the third of five cards, the loop breaks at i = 3 and three cards are kept. A
        // target already at maximum leaves cutIndex at -1 and an empty list.
        Card testCard = new Card();
        IncressCard.CopyTo(ref testCard);
        int cutIndex = -1;
        for (int i = 0; i < FeedCards.Count; i++)
        {
            if(testCard.IsMaxLevel)
            {
                break;
            }
            int deltaExp = Card.CalculateFeedExp(testCard, new List<Card>() { FeedCards[i] });
            testCard.IncreaseExp(deltaExp);
            cutIndex = i;
        }
        FeedCards = FeedCards.GetRange(0, cutIndex + 1);

        // The trimmed list replaces the whole previous feed selection, both here and in the
        // manager.
        manager.FeedCard = FeedCards;

        if (manager.FeedCard.Count > 0)
        {
            UpdateFeedCardsDate(IncressCard, FeedCards);
            // With feed cards present, the slots and fee are refreshed and the state is chosen
            // again, which sets it to hasFeedCard.
            UpdateStateFirst();
        }
        else
            UIMessageBox.Show(manager.gameObject.GetComponent<UIPanel>(),
                string.Empty,
                MainUIGeneral.FormatString(5003018),
                MainUIGeneral.FormatString(5000014));
    }

    void EnterBuyMoneyPage()
    {
        if (OnEnterStoreFN != null)
            OnEnterStoreFN(this);
    }

    void EnterBuyGoldPage()
    {
        if (OnEnterGoldStoreFN != null)
            OnEnterGoldStoreFN(this);
    }

    /// <summary>
    /// Passes this page to MRelease.ClearAllObjectPoint when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
