/*
 * Lets the player view and edit the arena card group: a leader card, a row of equipment slots and
 * the summed attributes of the group. Edits are written straight into SelfData.AllCardGroupList at
 * ArenaGroupIdx, and that index is recorded in changeGroup. UpdateServer sends that group, and its
 * callbacks clear changeGroup, which is also what IsEnding checks. Picking a card plays a leave
 * animation, tears down only the contents and opens a CardSelector; closing the selector calls
 * Show(null) to rebuild the contents from PVPCardGroupData. Leaving by the back button and ending
 * the page first send unsent changes, and pausing or quitting while the page exists sends them
 * too.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using System;

public class ArenaGroupPage : UIPageManager.UIPage 
{
	#region Animations
	public AnimationClip[] animationClip;
	#endregion
	
	/// <summary>
	/// Index of the arena group inside AllCardGroupList, and the key sent to the server.
	/// </summary>
	private int ArenaGroupIdx = Common.ArenaGroupIndex;
    /// <summary>
    /// Equipment slot i sits at group index MaxGeneralCard + i.
    /// </summary>
    private int MaxGeneralCard = Common.MaxGeneralCardNum;
    private int MaxEquipmentCardNum = Common.MaxEquipmentCardNum;
	
	#region UI Pages
	private UIPageManager manager;
	List<Card> arenaGroup;
	/// <summary>
	/// Indices of groups edited locally but not yet sent; while it is non-empty, IsEnding is true.
	/// </summary>
	List<int> changeGroup;
	private GameObject panel;
	private GameObject contents; 
	private GameObject leaderBtn;  
	private GameObject[] EquipBtn;
	private UILabel[] value;
	private UILabel[] equipValue;
    private WidgetsCollector widgetsCollector;
	#endregion
	
	/// <summary>
	/// Every clickable button of the current contents, so EnableButton can toggle their colliders;
	/// the list is recreated on each full build in Show.
	/// </summary>
	List<GameObject> pageBtns;
	
	#region CardList
    private Card _cardSelectInList;	
    private CardSampleInfoPage cardSampleInfoPage;
    private List<Card> cardAlbum { get { return MainUIGeneral.GetCardAlbumList(); } }
	private CardSelector cardselector;
	/// <summary>
	/// Set by the leader or equipment button before the selector opens: whether the selector offers
	/// removal, which card type it lists, and which group slot a choice is written to.
	/// </summary>
	private bool hasRemove;
	private CardType cardType;
	int selectGroupIdx;
	#endregion
	
	/// <summary>
	/// Drops the references into the contents but keeps panel, so a later Show rebuilds only the
	/// contents.
	/// </summary>
	private void CleanPart()
	{
		contents = null;
		leaderBtn = null;
		EquipBtn = null;
		value = null;
		equipValue = null;
		
		widgetsCollector = null;
	}
	
	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}

	#region UIPage Overrides
	// from UIPage
	public override string Name 
	{
		get 
		{
			return "ArenaGroupPage";
		}
	}
	
	// from UIPage
	public override UIPanel PagePanel
	{
		get 
		{
			return panel.GetComponent<UIPanel>();
		}
	}
	
	// from UIPage
	public override void Show(UIPageManager.UIPage topPage) 
	{
		// create
		if (panel == null)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name = "ArenaGroupPage";
			panel.AddComponent<UIPanel>();
		}

        // Contents still exist, so only the attribute labels are refreshed.
        if (contents != null)
        {
            UpdateCardValue();
            return;
        }

        // A card selector is open on this panel, so nothing is built until it closes and calls
        // Show(null).
        if (cardselector != null)
            return;

		pageBtns = new List<GameObject>();

        // Taken afresh on each build: index 0 is the leader and MaxGeneralCard + i are the
        // equipment slots.
        arenaGroup = GameApp.Instance.SelfData.PVPCardGroupData;

		// add contents
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ArenaGroupPageContents") as GameObject);
        widgetsCollector = contents.GetComponent<WidgetsCollector>();
		SetupAniTop();
		SetupCardBtn();
		SetupCardValue();
		SetupBtn();
		SetupLable();
		
		SetupAnimations();
        GameObject skillBar = widgetsCollector.collects[3] as GameObject;
        // The skill bar shows the skills of the leader card, arenaGroup[0].
        skillBar.GetComponent<SkillInfoBar>().ShowSkillInfomation(arenaGroup[0], 0);

		// play animation
		PlayEnter();
	}
	
	/// <summary>
	/// Removes only the contents, with Destroy deferred to the end of the frame, and keeps panel,
	/// which the card selector is attached to.
	/// </summary>
	private void FakeHiding()
	{	
		Destroy(contents);
		CleanPart();
	}

	// from UIPage
	public override void Hide() 
	{
		GameObject.DestroyImmediate(panel);
		CleanUp();
	}

	// from UIPage
	public override void Initialize(UIPageManager manager) 
	{
		this.manager = manager;

		changeGroup = Main.Instance.GroupChangeIDs;
	}

	// from UIPage
	public override bool IsEnding 
	{
		get 
		{
			// Pending edits make the page report that it needs End, which sends them.
			return changeGroup.Count != 0;
		}
	}

	// from UIPage
	public override void End() 
	{
		// changeGroup is cleared only when the server reply reaches this callback.
		UpdateServer((msg)=>{changeGroup.Clear();});
	}
	#endregion
	
	UILabel VIT{get{return (widgetsCollector.collects[4] as GameObject).GetComponent<UILabel>();}}
	UILabel SPIR{get{return (widgetsCollector.collects[5] as GameObject).GetComponent<UILabel>();}}
	UILabel STR{get{return (widgetsCollector.collects[6] as GameObject).GetComponent<UILabel>();}}
	UILabel INT{get{return (widgetsCollector.collects[7] as GameObject).GetComponent<UILabel>();}}
	UILabel HP{get{return (widgetsCollector.collects[8] as GameObject).GetComponent<UILabel>();}}
	UILabel SP{get{return (widgetsCollector.collects[9] as GameObject).GetComponent<UILabel>();}}
	UILabel PATK{get{return (widgetsCollector.collects[10] as GameObject).GetComponent<UILabel>();}}
	UILabel MATK{get{return (widgetsCollector.collects[11] as GameObject).GetComponent<UILabel>();}}
	UILabel PDEF{get{return (widgetsCollector.collects[12] as GameObject).GetComponent<UILabel>();}}
	UILabel MDEF{get{return (widgetsCollector.collects[13] as GameObject).GetComponent<UILabel>();}}
	GameObject edit{get{return widgetsCollector.collects[14] as GameObject;}}
	GameObject reset{get{return widgetsCollector.collects[15] as GameObject;}}
	
	private void UpdateServer(MsgListener.Callback callback)
	{
		// With no changes nothing is sent, and the callback is not called.
		if (Main.Instance != null && changeGroup.Count != 0)
		{
			int currentGroupID = GameApp.Instance.SelfData.CurrentGroupID;
			Dictionary<int, List<string>> changedata = new Dictionary<int, List<string>>();
			List<List<string>> allcardgrouplist  = GameApp.Instance.SelfData.AllCardGroupList;
			
			// Only the arena group's slot list is sent, keyed by ArenaGroupIdx.
			changedata[ArenaGroupIdx] = allcardgrouplist[ArenaGroupIdx];
			
			// The listener is set before the request so the reply reaches this callback.
			GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = callback;
			GameApp.Instance.MsgHandler.FormCardGroup(currentGroupID, changedata);
		}
	}
	
	private void OnApplicationPause(bool pause)
	{
		// Pending edits are sent on pause only while the page exists.
		if(panel == null)
			return;
		UpdateServer((msg)=>{changeGroup.Clear();});
	}	
	
	private void OnApplicationQuit()
	{
		// Pending edits are sent on quit only while the page exists.
		if(panel == null)
			return;
		UpdateServer((msg)=>{changeGroup.Clear();});
	}

	#region Underlining Functions
    private void OnAniTopBtnClicked(bool left)
    {
        // Buttons stay disabled during the leave, so no second action can start during the
        // animation or the server wait.
        EnableButton(false);
        if(left)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            // With pending edits, the leave waits for the server reply; PopPage then runs 0.25
            // seconds after the leave animation starts.
            if (changeGroup.Count != 0)
				UpdateServer((msg)=>{changeGroup.Clear();
									 PlayLeave("PopPage");});
            else
            	PlayLeave("PopPage");

        }
    }

    /// <summary>
    /// Runs by name 0.25 seconds after the leave animation. The selector gets the group's non-null
    /// cards as in use, and its callbacks route back here for removal, selection and closing.
    /// </summary>
    private void _OnCardBtnClicked()
    {
		FakeHiding();
		List<Card> cardsInUsing = new List<Card>();
		for (int i=0; i < arenaGroup.Count; i++)
		{
			Card card = arenaGroup[i];
			if (card != null)
			{
				cardsInUsing.Add(card);
			}
		}
		CardSelector.SingleProperties Props = new CardSelector.SingleProperties();
		Props.titleStr = CommonData.Instance.TranslatedString(cardType == CardType.Equipment ? 5000154 : 5000151);
		Props.cardsInUsing = cardsInUsing;
		Props.OnBackFN = CloseCardSelector;
		Props.hasRemove = hasRemove;
		Props.OnCardRemove = RemoveGroupCard;
		Props.OnCardSelect = OnCardSelect;
		Props.GetEnableListFN = GetCardEnableList;
		cardselector = CardSelector.Show(panel, Vector3.zero, Props);
    }

    private void OnLeaderBtnClicked(GameObject src)
    {
        EnableButton(false);
        // The leader at slot 0 is chosen through the selector without a remove option.
        hasRemove = false;
        cardType = CardType.General;
        selectGroupIdx = 0;
        
		PlayLeave("_OnCardBtnClicked");
    }

    private void OnEquipBtnClicked(GameObject src)
    {
        EnableButton(false);
        hasRemove = true;
        cardType = CardType.Equipment;
        
        // Maps the clicked button to its group slot; for example, the third button (i = 2) writes
        // to slot MaxGeneralCard + 2.
        for (int i = 0; i < EquipBtn.Length; i++)
        {
            if(src == EquipBtn[i])
            {
                selectGroupIdx = MaxGeneralCard + i;
                break;
            }
            
        }
        
		PlayLeave("_OnCardBtnClicked");
    }
    
	/// <summary>
	/// Called by name after the leave animation; the contents are torn down before the edit page is
	/// pushed.
	/// </summary>
	private void _OnEditGroupBtnClicked()
	{
		FakeHiding();

		manager.PushPage("UIEditGroup");
	}
    
    private void OnEditGroupBtnClicked()
    {
		PlayLeave("_OnEditGroupBtnClicked");
    }
    
    private void OnResetBtnClicked()
    {
		// This local list of card IDs hides the arenaGroup field until this.arenaGroup is used
		// below.
		List<List<string>> allcardgrouplist  = GameApp.Instance.SelfData.AllCardGroupList;
		List<string> arenaGroup = allcardgrouplist[ArenaGroupIdx];
		// Starts at 1 so the leader at slot 0 is kept; every other slot becomes the empty string
		// that marks no card.
		for(int ci=1;ci<arenaGroup.Count;ci++)
		{
			arenaGroup[ci] = string.Empty;
		}
		CardButton cardBtn;
        CardButton.Property cardProp = new CardButton.Property();
        cardProp.card = null;
        cardProp.enableState = CardEnable.Normal;
        cardProp.isUsing = false;
        cardProp.sortType = SortType.Rank;
		cardProp.isLockShow = false;
		// Only the equipment buttons are redrawn empty; the leader button is left as it is.
		for (int i=0; i< EquipBtn.Length; i++)
		{
			cardBtn = EquipBtn[i].GetComponent<CardButton>();
			cardBtn.ShowCardButton(cardProp);
			cardBtn.DisplayEquiCard();
		}
		
		allcardgrouplist[ArenaGroupIdx] = arenaGroup;

		// Reloads the field from PVPCardGroupData before the attribute labels are recalculated.
		this.arenaGroup = GameApp.Instance.SelfData.PVPCardGroupData;
		UpdateCardValue();
        if (!changeGroup.Contains(ArenaGroupIdx))
				changeGroup.Add(ArenaGroupIdx);
    }
    #endregion
    #region UI
    private void SetupAniTop()
    {
		UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
			contents,
			CommonData.Instance.TranslatedString(5001506),
            CommonData.Instance.TranslatedString(5000011),
            OnAniTopBtnClicked
			);
		GameObject topObj = top.gameObject;
		
		topObj.name = "Ani_Top";
		Vector3 ttmp = top.title.transform.localPosition;
		ttmp.z = -5f;
		top.title.transform.localPosition = ttmp;
		ttmp = top.leftBtnLabel.transform.localPosition;
		ttmp.z = -5f;
		top.leftBtnLabel.transform.localPosition = ttmp;
		
        // The back button joins pageBtns so EnableButton covers it too.
        pageBtns.Add(top.leftButton.gameObject);
    }

    private void SetupCardBtn()
    {
        GameObject obj = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;

        #region leader Btn
		// WidgetsCollector order in the contents prefab: 0 is the leader parent, 1-2 static
		// labels, 3 the skill bar, 4-13 attribute labels, 14 edit and 15 reset.
		GameObject leaderParent = widgetsCollector.collects[0] as GameObject;
        leaderBtn = NGUITools.AddChild(leaderParent, obj);
        Vector3 pos = new Vector3(-315.5f,60.2f,-3f);
        leaderBtn.transform.localPosition = pos;
        
		CardButton cardBtn = leaderBtn.GetComponent<CardButton>();
        CardButton.Property cardProp = new CardButton.Property();
        cardProp.card = arenaGroup[0];
        cardProp.enableState = CardEnable.Normal;
        cardProp.isUsing = false;
        cardProp.sortType = SortType.Rank;
        cardProp.isLockShow = false;
        cardBtn.ShowCardButton(cardProp);
		cardBtn.DisplayEquiCard();
		
		_SetupBtn(leaderBtn, "OnLeaderBtnClicked", "LeaderBtn");
        #endregion

		GameObject equipParent = NGUITools.AddChild(contents);
		equipParent.name = "EquipBtns";
        #region Equip Btn
        EquipBtn = new GameObject[MaxEquipmentCardNum];
        // Equipment buttons form a row 125 units apart, starting at x = -352.5294: slot 0 at
        // -352.53, slot 1 at -227.53, slot 2 at -102.53. The shared cardProp changes only its card
        // per slot, and arenaGroup needs at least MaxGeneralCard + MaxEquipmentCardNum entries.
        pos = new Vector3(-352.5294f, -141.6265f, -3f);
        for (int i=0; i< EquipBtn.Length;i++)
        {
            EquipBtn[i] = NGUITools.AddChild(equipParent, obj);
            EquipBtn[i].transform.localPosition = pos;
            pos.x += 125.0f;
            cardBtn = EquipBtn[i].GetComponent<CardButton>();
			cardProp.card = arenaGroup[MaxGeneralCard + i];
			cardBtn.ShowCardButton(cardProp);
            cardBtn.DisplayEquiCard();
			_SetupBtn(EquipBtn[i], "OnEquipBtnClicked", "EquipBtn"+i);
        }
        #endregion
    }

	private void UpdateCardValue()
	{
        List<Card> arenaGroup = this.arenaGroup;
        // The per-card attributes are added into one total below.
        CalculateAttr.Attr[] cardAttr = MainUIGeneral.CalculateGroupsValueAttr(arenaGroup);
		
		CalculateAttr.Attr attr = new CalculateAttr.Attr();
	    for (int i=0; i<cardAttr.Length; ++i)
	    {
	        attr.Add(cardAttr[i]);
	    }
		
		int[] infomationLocalID = new int[]{	5000122, 5000123, 5000124, 5000125,
												5001806, 5001807, 5001808, 5001809,
												5001810, 5001811, 5001812, };
		
		int[] infomationValue = new int[]	{	attr.HealthPoint,
												attr.SKillPoint,
												attr.AttackValue,
												attr.IntPoint,
												attr.HP,
												attr.SP,
												attr.Atk,
												attr.MAtk,
												attr.Def,
												attr.MDef,};
		
		UILabel[] infomationLable = new UILabel[]	{	VIT, SPIR, STR, INT,
														HP, SP, 
														PATK, MATK, 
														PDEF, MDEF,};
		
		// Label idx is paired with text ID idx and value idx, and null labels are skipped.
		for (int idx=0; idx<infomationLable.Length; idx++)
		{
			if (infomationLable[idx] != null)
				infomationLable[idx].text = string.Format(MainUIGeneral.FormatString(infomationLocalID[idx]),infomationValue[idx]);
		}
	}

	private void SetupCardValue()
	{
		value = new UILabel[MaxEquipmentCardNum];
		equipValue = new UILabel[MaxEquipmentCardNum];
		UpdateCardValue();
	}
    
    private void SetupLable()
    {
        (widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000111);
        (widgetsCollector.collects[2] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000112);
    }

	private void _SetupBtn(GameObject btn, string callback, string number)
    {
        // A click sends the named message to this page's object, so callback must name a method of
        // this class.
        MainUIGeneral.AddUIButtonMessage(btn, gameObject, callback, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btn, "ArenaGroupPage", number);
        MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(btn);
        pageBtns.Add(btn);
    }

    private void SetupBtn()
    {
        GameObject[] btn = { edit, reset };
        string[] btnCallBacks = { "OnEditGroupBtnClicked", "OnResetBtnClicked" };
        string[] btnNumber = { "EditGroupBtn", "ResetBtn" };
        int[] localNumber = { 5000141, 5000013 };

        for (int i = 0; i < btn.Length; i++)
        {
			GameObject btnObject = btn[i];
            // Each button's own WidgetsCollector holds its caption label at index 0.
            btnObject.name = btnNumber[i];
			(btnObject.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>().text
				 = MainUIGeneral.FormatString(localNumber[i]);
            _SetupBtn(btnObject, btnCallBacks[i], btnNumber[i]);
        }
    }

    private void SetupAnimations()
	{
		contents.AddComponent<Animation>();
		contents.animation.AddClip(animationClip[0], "enter");
		contents.animation.AddClip(animationClip[1], "leave");
	}

	private void PopPage()
	{
		manager.PopPage();
	}

	private void InvokeCallback(string callback)
	{
		if (!string.IsNullOrEmpty(callback))
			this.Invoke(callback, 0.25f);
	}

	private void PlayEnter(string callback="")
	{
		contents.animation.Play("enter");
		InvokeCallback(callback);
	}

	private void PlayLeave(string callback="")
	{
		contents.animation.Play("leave");
		InvokeCallback(callback);
	}
	
	private void EnableButton(bool enable)
	{
		foreach (var l in pageBtns)
        {
            // Every registered button must carry a BoxCollider.
            BoxCollider boxC = l.GetComponent<BoxCollider>();
            boxC.enabled = enable;
        }
	}
	
	private void _CloseCardSelector(UIPageAnimation uiPageAnim)
	{
		// panel already exists here, so Show does not use the null topPage and, once cardselector
		// is null, rebuilds the contents removed by FakeHiding.
		Show(null);
	}

	private void CloseCardSelector(CardSelector selector = null)
	{
		// LeaveFunction is handed _CloseCardSelector, which brings this page's contents back.
		cardselector.LeaveFunction(this._CloseCardSelector);
		cardselector = null;
	}
	
	private void ChangeMemberProcess(string cardID)
	{
		List<List<string>> allcardgrouplist = GameApp.Instance.SelfData.AllCardGroupList;
		// Writes into the stored list at the slot chosen by the last leader or equipment click;
		// the empty string marks an empty slot.
		allcardgrouplist[ArenaGroupIdx][selectGroupIdx] = cardID;
		
		if (!changeGroup.Contains(ArenaGroupIdx))
			changeGroup.Add(ArenaGroupIdx);
	}
	
    private void RemoveGroupCard(CardSelector selector)
    {
		ChangeMemberProcess(string.Empty);
        CloseCardSelector(null);
    }

	private void OnCardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
	{
		// A selection only opens the sample info page; the group changes only when its OK is
		// pressed.
		if (cardBtnOnSelect == null)
			return;
		
		_cardSelectInList = cardBtnOnSelect;
		ShowCardSampleInfoPage(_cardSelectInList);
	}

	// Return card IDs which are disabled.
	private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		// Collects every album card already in the group, or of another type than the slot being
		// edited, and marks it Disable.
		List<Card> cards = cardAlbum.FindAll(
			delegate(Card card)
			{
				if(arenaGroup.Contains(card))
					return true;
				
				if (card.Info.Type != cardType)
					return true;

				return false;
			}
		);
		
		Dictionary<string, CardEnable> disableCardList = new Dictionary<string, CardEnable>();
		for (int i=0; i<cards.Count; i++)
		{
			disableCardList[cards[i].ID] = CardEnable.Disable;
		}
		
		return disableCardList;
	}
    #endregion
	
    #region Card sample page
    private void ShowCardSampleInfoPage(Card card)
    {
        GameObject obj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
        obj.transform.localPosition = new Vector3(0f, 0f, -3f);
        this.cardSampleInfoPage = obj.GetComponent<CardSampleInfoPage>();
        this.cardSampleInfoPage.OnOKFunction = this.OnOKFunction;
        this.cardSampleInfoPage.OnCancelFunction = this.OnCancelFunction;
        
        this.cardSampleInfoPage.ShowCardSamplePage(card, string.Empty);
    }
	
    private void OnOKFunction(UIPageAnimation uiPageAnim)
    {
		// Commits the chosen card to the selected slot, then closes the selector.
		ChangeMemberProcess(_cardSelectInList.ID);
        this.cardSampleInfoPage = null;
        _cardSelectInList = null;
		CloseCardSelector();
    }

    private void OnCancelFunction(UIPageAnimation uiPageAnim)
    {
        // Cancel leaves the selector open and the group unchanged.
        this.cardSampleInfoPage = null;
        _cardSelectInList = null;
    }
    #endregion
}
