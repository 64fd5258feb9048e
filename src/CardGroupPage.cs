/*
 * Displays and edits the player's current card group (team): member slots through a
 * BattleGroupSelector, equipment slots through TeamEquipment, summed attributes, the leader skill
 * and a cost-versus-leading title. Clicking a slot disables input, plays the "leave" clip, and
 * 0.25 s later destroys only the contents (the panel is kept) before opening a CardSelector. The
 * slot being edited is carried through those callbacks in _groupMemberIndex. Confirming a card in
 * the sample info page writes its ID into GroupIDList and marks the group in
 * Main.Instance.GroupChangeIDs. Closing the selector rebuilds the contents through SetupUIWidgets,
 * and marked groups are sent in one batch from End or on pause or quit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// The page keeps one panel for its whole Show-to-Hide life, while the contents object under it is
/// destroyed and rebuilt around each selector visit.
/// </summary>
public class CardGroupPage : UIPageManager.UIPage
{
	#region Variables

	/// <summary>
	/// Index 0 is registered as the "enter" clip and index 1 as "leave", so at least two clips must
	/// be assigned.
	/// </summary>
	public AnimationClip[] contentsAni;

	/// <summary>
	/// Created on the first SetupUIWidgets call and destroyed only by Hide; pause and quit handlers
	/// do nothing while it is missing.
	/// </summary>
	private GameObject panel;
	/// <summary>
	/// Non-null means the page UI is live, and SetupUIWidgets then only refreshes the group info
	/// instead of rebuilding.
	/// </summary>
	private GameObject contents;
	private WidgetsCollector widgets;
    private UIPageManager manager;
    /// <summary>
    /// Non-null while a selector is open; SetupUIWidgets returns early during that time.
    /// </summary>
    private CardSelector cardselector;    //备战者选择
    /// <summary>
    /// The page passed to Show; its panel is the parent used again when the contents are rebuilt
    /// after the selector closes.
    /// </summary>
    private UIPageManager.UIPage topPage; //最后打开的Page

    private CardSampleInfoPage cardSampleInfoPage;

	/// <summary>
	/// Every clickable object whose BoxCollider EnableButton toggles; recreated on each full
	/// rebuild.
	/// </summary>
	private List<GameObject> pageBtn;
	
	/// <summary>
	/// Slot of the current group being edited: indexes below MaxGeneralCard are general slots,
	/// MaxGeneralCard and above are equipment slots.
	/// </summary>
	private int _groupMemberIndex;
	
	private BattleGroupSelector battleGroupSelector;
	private UIMultipleLabel multiLabel;
	
	private GameObject basicUI;
	/// <summary>
	/// Filled in SetupBasicWidget; entry i is paired with number[i] and value[i] in
	/// ShowGroupDataValue.
	/// </summary>
	private List<UILabel> groupData;
	private List<UILabel> equiData;
	private List<GameObject> EquiBtns;
	private UILabel equiTitle;
	private UIImageButton editGroupBtn;
	private UIImageButton resetBtn;
	private GameObject groupTitle;
	private GameObject mainSkill;
	
	/// <summary>
	/// The card picked in the selector, held until the info page's OK or Cancel.
	/// </summary>
	private Card _cardSelectInList;

	private string catagory = "CardGroup";
	
	private string[] names = { "Reset",
							   "Next",
							   "Prev",
							   "Switch", };
	
	private string[] menuNames = { "TeamChange",
								   "LevelUp",
								   "RankUp",
								   "Bag",
								   "Sell", };

	private string[] groupNames = { "Group1",
									"Group2",
									"Group3", };
	
	private string[] equiNames = { "Equipment1",
								   "Equipment2",
								   "Equipment3",
								   "Equipment4", };
	
	private string listBtnName = "ImageButton_0";

	#endregion

	#region UIPage methods

	public override string Name { get { return "CardGroupPage"; } }

	/// <summary>
	/// Records the caller so OnSelectCardPageBack can rebuild under the same panel.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
        topPage = p;
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	/// <summary>
	/// Destroys the panel with the contents inside it and drops both references, so the next Show
	/// builds from scratch.
	/// </summary>
	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
	}

	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	#endregion
	
	#region Messges

	/// <summary>
	/// Tutorial progress is advanced before any branch runs. Any source other than the edit and
	/// reset buttons is treated as an equipment button.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		if (src == editGroupBtn.gameObject)
		{
			// Colliders are switched off so nothing else can be clicked during the 0.25 s before
			// the leave callback.
			EnableButton(false);
			PlayAnimation("leave", "OnLeaveCompleted");
		}
		else if (src == resetBtn.gameObject)
		{
			ResetGroup(CurrentGroup);
		}
		else
		{
			EnableButton(false);
			// The equipment button's list position is offset past the general slots; if
			// MaxGeneralCard were 3, the second button (index 1) would edit slot 4.
			GroupMemberIndex = EquiBtns.IndexOf(src) + MaxGeneralCard;
			PlayAnimation("leave", "OnLeaveCompleted2");
		}
	}

	/// <summary>
	/// Reached by name through Invoke after the leave clip; the contents go but the panel stays for
	/// the pushed edit page.
	/// </summary>
	public void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PushPage("UIEditGroup");
	}
	
	public void OnLeaveCompleted2()
	{
		FakeHiding();
		
		// The leader slot (0) is offered no remove option, so it cannot be emptied from here.
		bool needRemove = !(_groupMemberIndex == 0);
		
		// Gathers every non-null card from all groups, not only the current one, for the
		// selector's in-use marking.
		List<Card> cardsInUsing = new List<Card>();
		for (int i = 0; i < MaxGroupCount; i++)
		{
			for (int j = 0; j < CardGroups[i].Count; j++)
			{
				if (CardGroups[i][j] != null)
				{
					cardsInUsing.Add(CardGroups[i][j]);
				}
			}
		}
		
		string title = CommonData.Instance.TranslatedString(5000151);
        string title4 = CommonData.Instance.TranslatedString(5000154);
		CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
		// General slots and equipment slots get different translated titles.
		properties.titleStr = _groupMemberIndex < MaxGeneralCard ? title : title4;
		properties.cardsInUsing = cardsInUsing;
		properties.OnBackFN = new CardSelector.CardSelectorEvent(LeaveSSCardPage);
		properties.hasRemove = needRemove;
		properties.OnCardRemove = new CardSelector.CardSelectorEvent(OnRemoveGroupCard);
		properties.OnCardSelect = new CardSelector.CardSelect(OnCardSelect);
		properties.GetEnableListFN = new CardSelector.CardEnableEvent(GetCardEnableList);
		// Storing the selector makes SetupUIWidgets return early until a back, remove or confirm
		// callback clears it.
		cardselector = CardSelector.Show(panel, Vector3.zero, properties);
	}
	
    private void ShowCardSampleInfoPage(Card card)
    {
        // The info page is a child of the panel at z -3, in front of the selector. OK leads to
        // OnChangeGroupCardConfirm and Cancel to OnCardSelectCancel.
        GameObject infoPageObj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
        infoPageObj.transform.localPosition = new Vector3(0f, 0f, -3f);
        cardSampleInfoPage = infoPageObj.GetComponent<CardSampleInfoPage>();
        cardSampleInfoPage.OnOKFunction = new UIPageEventHandler(this.OnChangeGroupCardConfirm);
        cardSampleInfoPage.OnCancelFunction = new UIPageEventHandler(this.OnCardSelectCancel);
        cardSampleInfoPage.ShowCardSamplePage(card, string.Empty);
    }

	#endregion

	#region private methods
	
	/// <summary>
	/// Clears only the reference; destroying the object is left to FakeHiding or to Hide destroying
	/// the panel.
	/// </summary>
	private void CleanPart()
	{
		contents = null;
	}
	
	private void CleanUp()
	{
		CleanPart();
		panel = null;
        
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, but the reference is cleared now, so the next
	/// SetupUIWidgets performs a full rebuild.
	/// </summary>
	private void FakeHiding()
	{
		Destroy(contents);
		CleanPart();
	}
	
	/// <summary>
	/// Full build order: panel (once), contents, prefab, labels, equipment screen, group selector,
	/// button wiring, then the enter clip.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if (contents != null)
		{
			UpdateTeamGroupInfo(CurrentGroup);
			return;
		}

        //引导强制卡牌选择界开时 直接return（防止弹框居下一层）
        if (cardselector != null)
        {
            return;
        }
        
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "CardGroupPagePanel";
            panel.AddComponent<UIPanel>();
        }
		
		// The day-pass page is pushed on top of this one, except during training.
		if(DayPassPage.DayPast && !CourseManager.IsTraining){
			manager.PushPage("DayPassPage");
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "CardGroupPageContents";
		contents.transform.localPosition = new Vector3();
		
		// Must exist before SetupBattleGroupSelector and SetupBtn, because both append to it.
		pageBtn = new List<GameObject>();
		
		SetupBasicUI(contents);

		SetupBasicWidget();
		
		// The prefab must contain Content/LeftWindows; the equipment screen and group selector are
		// both placed under it.
		GameObject parentLeft = basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
		
		// Runs before SetupBtnWidget, which reads EquiBtns.
		SetupEquiScreen(parentLeft);

        SetupBattleGroupSelector(parentLeft);

        SetupBtnWidget();
		
		SetupAnimations();
		
		PlayAnimation("enter", null);
	}

	/// <summary>
	/// Each rebuild creates new contents, so the Animation component and both clips are added again
	/// every time.
	/// </summary>
	private void SetupAnimations()
	{
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();

			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	/// <summary>
	/// The callback is invoked by method name after a fixed 0.25 s, regardless of clip length, so
	/// it must name a method on this component.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		contents.animation.Play(clipName);
		if (callback != null) Invoke(callback, 0.25f);
	}
	
	#region Propertys
	
	// 队长位置
	private int MainMemberIndex	{
		get {
			return 0;
		}
	}
	
	private int MaxGroupCount {
		get{
			return Common.MaxCardGroupNum;
		}
	}
	
	private int MaxGeneralCard {
		get{
			return Common.MaxGeneralCardNum;
		}
	}
	
	private int MaxCardGroupMemberNum
	{
		get
		{
			return Common.MaxCardGroupMemberNum;
		}
	}
	
	private float GroupTweenDuration
	{
		get
		{
			return 0.25f;
		}
	}
	
	private int MaxLeadingValue
	{
		get
		{
			return GameApp.Instance.SelfData.MaxLeadingValue;
		}
	}
	
	/// <summary>
	/// Live lists from SelfData, indexed by group and then by slot; null entries mean empty slots.
	/// </summary>
	public List<List<Card>> CardGroups
	{
		get
		{
			return GameApp.Instance.SelfData.AllCardGroupDataList;
		}
	}
	
	private List<Card> CardList
	{
		get
		{
			return MainUIGeneral.GetCardAlbumList();
		}
	}
	
	/// <summary>
	/// ID lists parallel to CardGroups; string.Empty marks an empty slot, as written by ResetGroup
	/// and OnRemoveGroupCard.
	/// </summary>
	private List<List<string>> GroupIDList
	{
		get
		{
			return GameApp.Instance.SelfData.AllCardGroupList;
		}
	}
	
	/// <summary>
	/// Kept in SelfData, so the selected group survives page rebuilds.
	/// </summary>
	public int CurrentGroup
	{
		get
		{
			return GameApp.Instance.SelfData.CurrentGroupID;
		}
		set
		{
			GameApp.Instance.SelfData.CurrentGroupID = value;
		}
	}
	
	public int GroupMemberIndex
	{
		get
		{
			return _groupMemberIndex;
		}
		set
		{
			_groupMemberIndex = value;
		}
	}
	
	#endregion

	#region 界面UI创建
	
	private void SetupBasicUI(GameObject parent)
	{
		GameObject ui = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardGroup") as GameObject);
		// The collects array is indexed positionally in SetupBasicWidget, so the prefab's
		// collector order must match those indexes.
		widgets = ui.GetComponent<WidgetsCollector>();
		basicUI = ui;
	}
	
	private void SetupBattleGroupSelector(GameObject parent)
	{
		battleGroupSelector = BattleGroupSelector.Show(parent, new Vector3(-164f, 100f, 0f), 1);
		// When Show returns null, no handlers are wired and no member buttons join pageBtn.
		if (battleGroupSelector != null)
		{
			battleGroupSelector.OnGroupChanged = new BattleGroupSelector.GroupChanged(this.UpdateTeamGroupInfo);
			battleGroupSelector.OnIconClicked[0] = new BattleGroupSelector.IconClicked(this.OnMainGroupMemberSelect);
			battleGroupSelector.OnIconClicked[1] = new BattleGroupSelector.IconClicked(this.OnSecoundGroupMemberSelect);
			battleGroupSelector.OnIconClicked[2] = new BattleGroupSelector.IconClicked(this.OnThirdGroupMemberSelect);
			battleGroupSelector.CurrentGroup = GameApp.Instance.SelfData.CurrentGroupID;
			battleGroupSelector.IsDisplayEquiCard = true;
			
			// Member card buttons are added to pageBtn so EnableButton also blocks them.
			foreach (UITeamGroup var in battleGroupSelector.TeamGroups)
			{
				for (int i = 0; i < var.CardButtons.Length; i++)
				{
					pageBtn.Add(var.CardButtons[i].gameObject);
				}
			}
		}
	}
	
	private void SetupEquiScreen(GameObject parent)
	{
		TeamEquipment obj = TeamEquipment.Show(parent, new Vector3(-163f, -130f, 0f));
		EquiBtns = new List<GameObject>();
		// The order of CardBtns defines the slot offset used in OnBtnClicked and
		// UpdateGroupEquipment.
		for (int i = 0; i < obj.CardBtns.Count; i++)
		{
			EquiBtns.Add(obj.CardBtns[i].gameObject);
		}
		equiTitle = obj.titleLabel;
	}
	
	private void SetupBasicWidget()
	{
		groupData = new List<UILabel>();
		equiData = new List<UILabel>();
		
		// Collector entries 4 to 7 are the buttons, title and skill bar fetched below, so the
		// label indexes skip them.
		int[] groupDataNumber = {0, 1, 2, 3, 8, 9, 10, 11, 12, 13};
		for (int i = 0; i < groupDataNumber.Length; i++)
		{
			GameObject obj = widgets.collects[groupDataNumber[i]] as GameObject;
			groupData.Add(obj.GetComponent<UILabel>());
		}
		
		editGroupBtn = (widgets.collects[4] as GameObject).GetComponent<UIImageButton>();
		resetBtn = (widgets.collects[5] as GameObject).GetComponent<UIImageButton>();	
		groupTitle = widgets.collects[6] as GameObject;
		mainSkill = widgets.collects[7] as GameObject;
	}

	private void SetupBtnWidget()
	{
		SetupBtn(editGroupBtn.gameObject, MainUIGeneral.FormatString(5000141), "editGroup");
		SetupBtn(resetBtn.gameObject, MainUIGeneral.FormatString(5000013), "resetGroup");
		// One course name per equipment button, so EquiBtns must hold at most four entries.
		string[] equiNames ={ "Equipment1",
								 "Equipment2",
								 "Equipment3",
								 "Equipment4", };
		for (int i = 0; i < EquiBtns.Count; i++)
		{
			SetupBtn(EquiBtns[i], string.Empty, equiNames[i]);
		}
	}

	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		// Only buttons with a UIImageButton get label text; equipment buttons pass an empty string
		// anyway.
		if (button.GetComponent<UIImageButton>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		
		MainUIGeneral.AddCourseButton(button, catagory,courseNumber);
		// Every wired button sends OnBtnClicked to this page's GameObject, which dispatches on the
		// sender.
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
		pageBtn.Add(button);
	}
	
	#endregion
	
	#region Group info display
	
	/// <summary>
	/// Called by the group selector when the group changes and by SetupUIWidgets on refresh.
	/// CurrentGroup is stored last, after every display update.
	/// </summary>
	public void UpdateTeamGroupInfo(int index)
	{
		//更新队伍成员
		battleGroupSelector.UpdateGroupMember();
		//更新队伍属性值
		UpdateGroupDataInfo(index);
		//更新队伍装备
		UpdateGroupEquipment(index);
		//更新主角技
		UpdateMainGeneralSkillInfo(index);
		//更新队伍站位index
		UpdateGroupScreenTitle(index);
		
		CurrentGroup = index;
	}

	private void UpdateGroupDataInfo(int index)
	{
		ShowGroupDataValue(CardGroups[index]);
	}
	
	private void UpdateGroupEquipment(int index)
	{
		equiTitle.text = MainUIGeneral.FormatString(5000127) + (index + 1).ToString();
		CardButton obj = null;
		// Equipment occupies CardGroups[index] from MaxGeneralCard onward, and slot i maps to
		// button i - MaxGeneralCard. Slots without a button are skipped.
		for (int i = MaxGeneralCard; i < CardGroups[index].Count; i++)
		{
			if(i - MaxGeneralCard < EquiBtns.Count)
			{
				if(EquiBtns[i - MaxGeneralCard] != null)
				{
					obj = EquiBtns[i - MaxGeneralCard].GetComponent<CardButton>();
					
					if(obj != null)
					{
						CardButton.Property cardButtonProperty = new CardButton.Property();
						
						cardButtonProperty.card         = CardGroups[index][i];
						cardButtonProperty.enableState  = CardEnable.Normal;
						cardButtonProperty.isUsing      = false;
						cardButtonProperty.sortType     = SortType.Rank;
						cardButtonProperty.isLockShow   = false;
						
						obj.ShowCardButton(cardButtonProperty);
						
						obj.DisplayEquiCard();
					}
				}
			}
		}
	}

	/// <summary>
	/// The leader skill is read from selectGroup[0], so the group must have at least one entry.
	/// </summary>
	private void UpdateMainGeneralSkillInfo(int groupIndex)
	{
		List<Card> selectGroup = CardGroups[groupIndex];
		
		if(mainSkill != null && mainSkill.GetComponent<SkillInfoBar>() != null)
		{
			//取队长
			mainSkill.GetComponent<SkillInfoBar>().ShowSkillInfomation(selectGroup[0], MainMemberIndex);
		}
	}

	/// <summary>
	/// Sums the cost of the non-null members and compares it with MaxLeadingValue. For example,
	/// costs 10, 12 and an empty slot against a maximum of 20 give 22, which selects the over-limit
	/// text and makes label 2 pulse.
	/// </summary>
	private void UpdateGroupScreenTitle(int groupIndex)
	{
		List<Card> group = CardGroups[groupIndex];
		int leftLeading = MaxLeadingValue;
		int costLeading = 0;
	
		for (int i = 0; i < group.Count; i++)
		{
			if(group[i] != null)
			{
				costLeading += group[i].Info.Cost;
			}
		}
		
		int title = (costLeading > leftLeading) ? 5000118 : 5000117;
		
		// The multi-label is created once, beside groupTitle and at its position; later calls only
		// replace its Contents.
		if (multiLabel == null)
		{
			GameObject prefab = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
			multiLabel = NGUITools.AddChild(groupTitle.transform.parent.gameObject, prefab).GetComponent<UIMultipleLabel>();
			multiLabel.transform.localPosition = groupTitle.transform.localPosition;
			multiLabel.Show(new Vector3(0f, 0f, -1f), groupTitle.transform.localScale, true,
			                new string[] { MainUIGeneral.FormatString(5000113) + (groupIndex + 1).ToString(),
			                MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
			                string.Format(MainUIGeneral.FormatString(title), costLeading),
			                string.Format(MainUIGeneral.FormatString(5000119), leftLeading),
			                MainUIGeneral.FormatString(5000116) });
		}
		else
		{
			multiLabel.Contents = new string[] { MainUIGeneral.FormatString(5000113) + (groupIndex + 1).ToString(),
				MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
				string.Format(MainUIGeneral.FormatString(title), costLeading, leftLeading),
				string.Format(MainUIGeneral.FormatString(5000119), leftLeading),
				MainUIGeneral.FormatString(5000116) };
		}
		
		// Any earlier pulse is removed and alpha is restored to 1 first, so the label does not
		// stay faded once the group is back within the limit.
		TweenAlpha tweenAlpha = multiLabel.Labels[2].gameObject.GetComponent<TweenAlpha>();
		
		if(tweenAlpha != null)
		{
			Destroy(tweenAlpha);
			Color color = multiLabel.Labels[2].color;
			color.a = 1f;
			multiLabel.Labels[2].color = color;
		}
		
		if(costLeading > leftLeading)
		{
			// Ping-pongs the label's alpha toward 0.2 with a 0.5 s duration while the group is
			// over the limit.
			tweenAlpha = multiLabel.Labels[2].gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.duration = 0.5f;
			tweenAlpha.to = 0.2f;
			tweenAlpha.style = UITweener.Style.PingPong;
			tweenAlpha.Reset();
			tweenAlpha.Play(true);
		}
		
		// The enabled check makes this run once: the prefab's static title is hidden and its color
		// is copied to every multi-label line.
		if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null && groupTitle.GetComponent<UILabel>().enabled == true)
		{

			groupTitle.GetComponent<UILabel>().enabled = false;
			
			UILabel titleLabel = groupTitle.GetComponent<UILabel>();
			
			for (int i = 0; i < multiLabel.Labels.Count; i++)
			{
				multiLabel.Labels[i].color = titleLabel.color;
			}
		}
	}
	
	private void ShowGroupDataValue(List<Card> groupCards)
	{
		// Per-card attributes are added into one total, and label i shows format number[i] filled
		// with value[i].
		CalculateAttr.Attr[] cardAttr = MainUIGeneral.CalculateGroupsValueAttr(groupCards);
		CalculateAttr.Attr groupAttr = new CalculateAttr.Attr();
		
		for(int i = 0; i < cardAttr.Length; i++)
		{
			groupAttr.Add(cardAttr[i]);
		}

        int[] number = { 5000122,       //体
                         5000123,       //人气
                         5000124,       //攻
                         5000125,       //智
                         5001806,       //HP
                         5001807,       //SP
                         5001808,       //攻击力
                         5001809,       //智力
                         5001810,       //命中
                         5001811,       //魔防                                          
                         5001812,    };  //回避
       
        int[] value = { groupAttr.HealthPoint, 
                        groupAttr.SKillPoint, 
                        groupAttr.AttackValue,	
                        groupAttr.IntPoint,
                        groupAttr.HP,
                        groupAttr.SP,
                        groupAttr.Atk,
                        groupAttr.MAtk,
                        groupAttr.Def,
                        groupAttr.MDef};
		
        for (int i = 0; i < groupData.Count; i++)
        {
            if (groupData[i] != null)
            {
                groupData[i].text = string.Format(MainUIGeneral.FormatString(number[i]), value[i]);
            }
        }
	}
	
	#region Roll Buttons
	
	/// <summary>
	/// The three member handlers differ only in the slot index 0, 1 or 2 they store before leaving.
	/// </summary>
	private void OnMainGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
		EnableButton(false);
		GroupMemberIndex = 0;
		PlayAnimation("leave", "OnLeaveCompleted2");
	}
	
	private void OnSecoundGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
		EnableButton(false);
		GroupMemberIndex = 1;
		PlayAnimation("leave", "OnLeaveCompleted2");
	}
	
	private void OnThirdGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
		EnableButton(false);
		GroupMemberIndex = 2;
		PlayAnimation("leave", "OnLeaveCompleted2");
	}
	
	#endregion
	
	/// <summary>
	/// Edits the stored ID list in place, blanking every slot from index 1 up, and sends it to the
	/// server immediately. Member edits are instead batched through GroupChangeIDs.
	/// </summary>
	private void ResetGroup(int groupIndex)
	{
		List<string> temp = GroupIDList[groupIndex];
		//保留好友位
		for (int j = 1; j < temp.Count; j++)
		{
			temp[j] = string.Empty;
		}
		GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, temp);
		GroupIDList[groupIndex] = temp;
		//更新显示
		battleGroupSelector.CurrentGroup = CurrentGroup;
	}
	
	#endregion
	
	#region Card selector

	/// <summary>
	/// Returns only Disable entries keyed by card ID. Cards already in this group, cards of the
	/// wrong type, and cards costing more than the remaining leading are disabled.
	/// </summary>
	private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		// General slots accept only general cards; equipment slots only equipment cards.
		CardType type = (_groupMemberIndex < MaxGeneralCard) ? CardType.General : CardType.Equipment;
		
		Dictionary<string, CardEnable> cardEnableList = new Dictionary<string, CardEnable>();
		//剩余备战人数
		int maxLeading = MaxLeadingValue;
		int costLeading = 0;
		//整理剩余备战的人数
		List<Card> group = CardGroups[CurrentGroup];
		// The edited slot's own cost is left out, so replacing a card frees its cost. With a
		// maximum of 30 and other members costing 12 and 10, leftLeading is 8: a cost-9 card is
		// disabled and a cost-8 card is allowed.
		for (int i = 0; i < group.Count; i++)
		{
			if(group[i] != null && i != _groupMemberIndex)
			{
				costLeading += group[i].Info.Cost;
			}
		}
		
		int leftLeading = maxLeading - costLeading;
		
		List<Card> result = CardList.FindAll(delegate(Card card)
                                        {
                                            if (group.Contains(card))                   
                                                return true;
                                            if (card.Info.Type != type)
                                                return true;
                                            //过滤超过备战者压制的卡牌
                                            if (card.Info.Cost > leftLeading)
                                                return true;
                                        
                                            return false;
                                        }
                                        );
		foreach (Card var in result)
		{
			cardEnableList[var.ID] = CardEnable.Disable;
		}
		
		return cardEnableList;
	}
	
	/// <summary>
	/// Back button: the selector's leave function ends in OnSelectCardPageBack; with no selector,
	/// the rebuild happens directly.
	/// </summary>
	private void LeaveSSCardPage(CardSelector selector)
	{
		 if(selector != null)
            selector.LeaveFunction(new UIPageEventHandler(this.OnSelectCardPageBack));
		else
            OnSelectCardPageBack(null);
        
        cardselector = null;
	}
	
    /// <summary>
    /// Contents are null after FakeHiding, so this performs a full rebuild under the caller's
    /// panel.
    /// </summary>
    private void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        SetupUIWidgets(topPage.PagePanel.gameObject);
    }

	/// <summary>
	/// Writes an empty ID into the edited slot, then closes the selector the same way as Back.
	/// </summary>
	private void OnRemoveGroupCard(CardSelector selector)
	{
		ChangeMemberProcess(string.Empty);
		
		if(selector!=null)
			selector.LeaveFunction(new UIPageEventHandler(this.OnSelectCardPageBack));
		else
			OnSelectCardPageBack(null);
		
		cardselector = null;
	}
	
	private void OnCardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
	{
		// A null selection is ignored, and no info page opens.
		if(cardBtnOnSelect == null)
		{
			return;
		}		
		else
		{
			_cardSelectInList = cardBtnOnSelect;
			ShowCardSampleInfoPage(_cardSelectInList);
		}		
	}
	
	/// <summary>
	/// Only updates the local ID list and marks the group once; nothing is sent until
	/// FormCardGroupToServer.
	/// </summary>
	private void ChangeMemberProcess(string cardID)
	{
		ChangeGroupMember(CurrentGroup, _groupMemberIndex, cardID);
		if (!Main.Instance.GroupChangeIDs.Contains(CurrentGroup))
		{
			Main.Instance.GroupChangeIDs.Add(CurrentGroup);
		}
	}
	
	/// <summary>
	/// Commits the held card into the edited slot, then closes the selector, whose leave function
	/// triggers the rebuild.
	/// </summary>
	private void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
	{
		ChangeMemberProcess(_cardSelectInList.ID);
		if (cardselector != null)
		{
			cardselector.LeaveFunction(new UIPageEventHandler(this.OnSelectCardPageBack));
		}
		cardselector = null;
        cardSampleInfoPage = null;
	}
	
	/// <summary>
	/// The selector stays open; only the info page reference and the pending card are dropped.
	/// </summary>
	private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
	{
        cardSampleInfoPage = null;
		_cardSelectInList = null;
	}	
	
	#endregion
	
	#region Group edit

	private void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
	{
		GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
	}
	
	private List<string> ChangeGroupMember(int groupIndex, int switchIndex, string cardID)
	{
		List<string> group = new List<string>();
		// Copies the first MaxCardGroupMemberNum IDs into a new list, which replaces the stored
		// one. An index of -1 leaves the stored list untouched.
		group.AddRange(GroupIDList[groupIndex].GetRange(0, Common.MaxCardGroupMemberNum));
		int index = switchIndex;
		if (index != -1)
		{
			group[index] = cardID;
			GroupIDList[groupIndex] = group;
		}
		return GroupIDList[groupIndex];
	}

	private void FormCardGroupToServer()
	{
		// Does nothing when no group is marked. Otherwise each marked group's list from
		// SelfData.CardGroupList goes into a single message, along with CurrentGroup.
		if (Main.Instance != null && Main.Instance.GroupChangeIDs.Count != 0)
		{
			Dictionary<int, List<string>> groupDict = new Dictionary<int, List<string>>();
			foreach (int var in Main.Instance.GroupChangeIDs)
			{
				groupDict[var] = GameApp.Instance.SelfData.CardGroupList[var];
			}
			
			// The reply handler is registered before sending, so _FormCardGroup receives the
			// response.
			GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = new MsgListener.Callback(_FormCardGroup);
			GameApp.Instance.MsgHandler.FormCardGroup(CurrentGroup, groupDict);
		}
	}
	
	private void _FormCardGroup(WebMsg msg)
	{
		FormCardGroupMsg icgMsg = msg as FormCardGroupMsg;
		
		// The marked set is cleared whatever the error code; the tutorial advances only on success
		// during training.
		if (icgMsg.ErrorCode == 0 && CourseManager.IsTraining)
		{
			CourseManager.Instance.NextStepForSendMessage();
		}
		
		Main.Instance.GroupChangeIDs.Clear();
	}
	#endregion
	
	private void OnDestroy()
	{
		battleGroupSelector = null;
		if (groupData != null) groupData.Clear();
		groupData = null;
		if (EquiBtns != null) EquiBtns.Clear();
		EquiBtns = null;
		editGroupBtn = null;
		resetBtn = null;
		groupTitle = null;
		mainSkill = null;
        _cardSelectInList = null;
        MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Pending group changes are sent when the app pauses, but only while this page's panel exists
	/// and outside training.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
        if (!panel)
        {
            return;
        }
        
        if (!CourseManager.IsTraining)
		{
			FormCardGroupToServer();
		}
	}
	
	/// <summary>
	/// Quitting sends pending changes under the same panel and training conditions as pausing.
	/// </summary>
	private void OnApplicationQuit()
	{
        if (!panel)
        {
            return;
        }
        
        if (!CourseManager.IsTraining)
		{
			FormCardGroupToServer();
		}
	}

	#endregion
	#region Course exit
	
	/// <summary>
	/// Every object in pageBtn must carry a BoxCollider.
	/// </summary>
	private void EnableButton(bool enable)
	{
		foreach (GameObject item in pageBtn)
		{
			BoxCollider collider = item.GetComponent<BoxCollider>();
			collider.enabled = enable;
		}
	}
	
	/// <summary>
	/// True while some group changes are still unsent; End sends them.
	/// </summary>
	public override bool IsEnding
	{
		get {
			return !(Main.Instance.GroupChangeIDs.Count == 0);
		}
	}
	
	public override void End()
	{
		FormCardGroupToServer();
	}
	
	#endregion
}
