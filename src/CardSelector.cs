/*
 * Shows the player's card album as a paged grid and lets a caller pick one card (single mode) or a
 * set of cards (multi mode), reporting each choice through the delegates in a Properties object.
 * Show instantiates the prefab and calls Initialize, which stores the properties and builds the
 * display list through GeneralInitialize. It then creates the title bar, the scroll panel, the
 * bottom bar (multi mode only) and the arrows, and plays the page-in animation. Card clicks arrive
 * from the TouchScrollPanel in OnTSPButtonClick, which updates _cardsOnSelect, asks
 * GetEnableListFN for a fresh enable map and schedules RefreashCardButtonsState to repaint every
 * created button. Sorting rebuilds the list and returns to page zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

public class CardSelector : UIPageControl
{
	#region define

	/// <summary>
	/// Settings shared by both modes. When cardListShow is set, it replaces the album-based list
	/// and the sort button is hidden. When cardsOnSelect is set, that list object itself becomes
	/// the live selection, so clicks and Reset change the caller's list.
	/// </summary>
	public class Properties
	{
		public Card skillCompareCard;
		public string titleStr;
		public List<Card> cardsOnSelect;
		public List<Card> cardsInUsing;
		public CardSelectorEvent OnBackFN;
		public CardEnableEvent GetEnableListFN;
        public List<Card> cardListShow;
    }

	public class SingleProperties : Properties
	{
		/// <summary>
		/// Single mode only: when true, a pseudo card carrying removeBtnID is placed at index 0,
		/// and clicking it calls OnCardRemove. This happens only when the list is built from the
		/// album.
		/// </summary>
		public bool hasRemove;
		public CardSelect OnCardSelect;
		public CardSelectorEvent OnCardRemove;
	}

	public class MultiProperties : Properties
	{
		public MultiCardSelect OnCardSelect;
		public CardSelectOK OnCardSelectOK;
	}

	/// <summary>
	/// In single mode the two label arguments are always passed as null, because that mode has no
	/// bottom bar.
	/// </summary>
	public delegate void CardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight);

	public delegate void MultiCardSelect(List<Card> cardOnSelect, UILabel bottomLeft, UILabel bottomRight);
	public delegate void CardSelectOK(List<Card> cardOnSelect, CardSelector cardSelector);
	public delegate void CardSelectorEvent(CardSelector cardSelector);

	/// <summary>
	/// Receives the current selection and the previous map, and returns a map from card ID to
	/// CardEnable. A null result is replaced with an empty dictionary.
	/// </summary>
	public delegate Dictionary<string, CardEnable> CardEnableEvent(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableList);

	#endregion

	#region fields
	// Flow control 
	private bool _isMultiSelect = false;
	/// <summary>
	/// Refers to the same object as singleProp or multiProp, whichever Initialize received. The
	/// other field stays null.
	/// </summary>
	private Properties currentProperties;
	private SingleProperties singleProp;
	private MultiProperties multiProp;
	/// <summary>
	/// Cards currently chosen. In multi mode each click on a card adds it or removes it again.
	/// </summary>
	private List<Card> _cardsOnSelect;
	/// <summary>
	/// Enable state keyed by card ID. IDs missing from the map are displayed as Normal.
	/// </summary>
	private Dictionary<string, CardEnable> _enableList;

	// Main data
	private string catagory = "CardSelector";
	private string cardBtnName = "cb";
    /// <summary>
    /// Fetched again from MainUIGeneral on every access.
    /// </summary>
    private List<Card> CardList
    {
        get { return MainUIGeneral.GetCardAlbumList(); }
    }
    /// <summary>
    /// Backing list for the scroll panel. It is padded with nulls up to PlayerBagSize so that empty
    /// bag slots still appear as buttons.
    /// </summary>
    private List<Card> CardListShow;
    private string removeBtnID = CardButton.removeCardID;
    private int CardCount
    {
        get { return GameApp.Instance.SelfData.CardAlbum.Values.Count; }
    }
    /// <summary>
    /// Stored on Main.Instance, so the chosen sort outlives this page.
    /// </summary>
    private SortType CurrentSort
    {
        get { return Main.Instance.CardSort; }
        set { Main.Instance.CardSort = value; }
    }
    private int PlayerBagSize
    {
        get { return GameApp.Instance.SelfData.CardCapacity; }
    }
    public Properties Prop
    {
        get { return currentProperties; }
    }
	// Initializing datas: Constant
	private Vector3 tspPos = new Vector3(0, -15, 0);
	/// <summary>
	/// Grid: the first cell is at (-340,123), each column adds 135 to x, each row adds -110 to y,
	/// six cells per row, and 18 per page (three rows).
	/// </summary>
	private Vector3 firstItemPos = new Vector3(-340, 123, 0);
	private float xShift = 135;
	private float yShift = -110;
	private int itemPreLine = 6;
	private int itemsPerPage = 18;
	private Vector3 sortBtnPagePos = new Vector3(0, 0, -2);
	private Vector3 ArrowBtnPos = new Vector3(0, -11, -1);
	private string defaultTitleStr = CommonData.Instance.TranslatedString(5000211);
	
	// Button string
    private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    private string resetBtnStr = CommonData.Instance.TranslatedString(5000013);
    private string selectOKBtnStr = CommonData.Instance.TranslatedString(5000014);
	/// <summary>
	/// Indexed by (int)SortType. RefreshTopAniInfo shows empty text for an index of 10 or more.
	/// </summary>
	private string[] SortListStr = new string[10]
	{
		CommonData.Instance.TranslatedString(5000041),
		CommonData.Instance.TranslatedString(5000042),
		CommonData.Instance.TranslatedString(5000043),
		CommonData.Instance.TranslatedString(5000044),
		CommonData.Instance.TranslatedString(5000045),
		CommonData.Instance.TranslatedString(5000046),
		CommonData.Instance.TranslatedString(5000047),
		CommonData.Instance.TranslatedString(5000048),
		CommonData.Instance.TranslatedString(5000049),
		CommonData.Instance.TranslatedString(5000050)
	};
    private string SortBtnStr { get { return CommonData.Instance.TranslatedString(5000012); } }
    private string SortTypeStr { get { return CommonData.Instance.TranslatedString(5000213); } }

	// Components
	public GameObject cardBtnPref;
	private List<CardButton> tspItems;
	
	private UIGeneralTopTitle topTitle;
	private UIGeneralTopTitle bottomBar;
	private TouchScrollPanel touchScrollPanel;
	private SortButtonPage sortBtnPage;
	private GameObject leftArrow;
	private GameObject rightArrow;
	private GameObject comfirmSFX;
	
	// Animation
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	private float animationDuration = 0.25f;
	#endregion

	#region Constructor
	/// <summary>
	/// The two overloads differ only in the properties type, and that type decides the mode.
	/// </summary>
	public static CardSelector Show(GameObject parent, Vector3 localPosition, SingleProperties properties)
	{
		CardSelector instance = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardSelector")as GameObject).GetComponent<CardSelector>();
		instance.transform.localPosition = localPosition;
		instance.Initialize(properties);
		return instance;
	}

	public static CardSelector Show(GameObject parent, Vector3 localPosition, MultiProperties properties)
	{
		CardSelector instance = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardSelector") as GameObject).GetComponent<CardSelector>();
		instance.transform.localPosition = localPosition;
		instance.Initialize(properties);
		return instance;
	}
	#endregion

	#region Unity Event
	private void Start()
	{
	}
	#endregion

	#region init UI Widgets
	public void Initialize(SingleProperties properties)
	{		
		singleProp = properties;
		currentProperties = singleProp;
		_isMultiSelect = false;
		GeneralInitialize();
		
		SetupUIWidgets();
	}
	public void Initialize(MultiProperties properties)
	{		
		multiProp = properties;
		currentProperties = multiProp;
		_isMultiSelect = true;
		GeneralInitialize();

		SetupUIWidgets();
	}

	/// <summary>
	/// Order matters: the selection is set first so the enable map can be computed from it.
	/// cardsInUsing gets a default before the list is built, because InsertUsingCardToFront
	/// iterates it and item creation calls Contains on it.
	/// </summary>
	void GeneralInitialize()
	{
		_cardsOnSelect = new List<Card>();
		if( currentProperties.cardsOnSelect != null ){
			_cardsOnSelect = currentProperties.cardsOnSelect;
		}
		
		if( currentProperties.GetEnableListFN != null ){
			// On the first call _enableList is still null, so the callback receives null as the
			// previous map.
			_enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
		}
		
		if( _enableList == null ){
			_enableList = new Dictionary<string, CardEnable>();
		}
		
		if( currentProperties.cardsInUsing == null ){
			currentProperties.cardsInUsing = new List<Card>();
		}
        
        if (currentProperties.cardListShow == null)
        {
            RefreashCardListShow(CurrentSort);
        }
        else
        {
            CardListShow = currentProperties.cardListShow;
            // The caller's list is padded in place. For example, 5 cards with a capacity of 20
            // gets 15 null entries appended.
            if (CardListShow.Count < PlayerBagSize)
            {
                for (int i = CardListShow.Count; i < PlayerBagSize; i++)
                {
                    CardListShow.Add(null);
                }
            }
        }
	}

	/// <summary>
	/// The bottom bar must exist before comfirmSFX is created and before OnCardSelect is called,
	/// since both use bottomBar.
	/// </summary>
	void SetupUIWidgets()
	{
		SetupAniTop();
		SetupItems();
		if( _isMultiSelect ) SetupAniBotton();
		SetupArrow();
		
		SetupPageAnimation();
		EnterPage(0);
		
		if( _isMultiSelect && comfirmSFX == null ){
			comfirmSFX = NGUITools.AddChild(bottomBar.rightButton.transform.parent.gameObject, Resources.Load("UILocal/SFX/ui_yes_sfx")as GameObject);
			comfirmSFX.transform.localPosition = bottomBar.rightButton.transform.localPosition;
		}
		
		// Lets the caller fill the bottom labels for any preselected cards before the user clicks
		// anything.
		if(_isMultiSelect && multiProp.OnCardSelect != null){
			UpdateBottomState();
			multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel, bottomBar.rightSmallLabel);
		}
		StartFunction(null, animationDuration);
	}

	private void SetupAniTop()
	{
		string title = string.Empty;
		if (_isMultiSelect)
		{
			title = multiProp.titleStr;
		}
		else
		{
			title = singleProp.titleStr;
		}
		// Only an empty string falls back to the default title. A null titleStr is passed through
		// as is.
		if (title == string.Empty)
		{
			title = defaultTitleStr;
		}
		topTitle = UIGeneralTopTitle.ShowCustomTopTitle(gameObject,
				"UILocal/Prefabs/Top_Ani_CardBag",
				title,
				backBtnStr,
				OnTopLeftBtnClick,
				SortBtnStr,
				OnTopRightBtnClick);
		
		topTitle.gameObject.name = "Ani_Top";
		topTitle.transform.localPosition = new Vector3(0, 1f, 0);
		topTitle.rightButton.gameObject.name = "Button_Sort";
		topTitle.leftButton.gameObject.name = "Button_Back";
		MainUIGeneral.AddUIButtonSoundPlayer(topTitle.leftButton.gameObject, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddUIButtonSoundPlayer(topTitle.rightButton.gameObject, MainUIGeneral.SoundAgree);
		// Sorting rebuilds the list from the album, so it is hidden whenever the caller supplied
		// its own list.
		if( currentProperties.cardListShow != null ){
			NGUITools.SetActive(topTitle.rightButton.gameObject, false);
			topTitle.rightSmallLabel.enabled = false;
		}
		
		RefreshTopAniInfo();
	}
	
	private void SetupItems()
	{		
		TouchScrollPanel.Properties props = new TouchScrollPanel.Properties();
		props.itemPrefab = cardBtnPref;
		// The panel gets an array snapshot, so UpdatePageState has to reassign Data after the list
		// changes.
		props.Data = CardListShow.ToArray();
		
		props.pageDistance = 1024f;
		props.itemsPerPage = itemsPerPage;
		props.layoutCallback = OnTSPLayoutPage;
		props.btnClickedCallback = OnTSPButtonClick;
		props.makeItemCallback = OnTSPMakeItems;
		props.scrollPageChanged = OnTSPPageChanged;

		// Optional _pageIdxLabel
		props.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		props.pageIdxPosition = new Vector3(0, -185, -1);
		
		touchScrollPanel = TouchScrollPanel.CreatePanel(gameObject,
				Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject,
				props);
		touchScrollPanel.transform.localPosition = tspPos;
	}
	
	private void SetupAniBotton()
	{
		bottomBar = UIGeneralTopTitle.ShowCustomTopTitle(gameObject, 
				"UILocal/Prefabs/Bottom_Ani", 
				string.Empty, 
				resetBtnStr, 
				OnBottomLeftBtnClick,
				selectOKBtnStr,
				OnBottomRightBtnClick);
		
		bottomBar.gameObject.name = "Ani_Bottom";
		bottomBar.transform.localPosition = new Vector3(0, 5f, 0);
		bottomBar.rightButton.gameObject.name = "Button_OK";
		bottomBar.leftButton.gameObject.name = "Button_Reset";
		MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.leftButton.gameObject, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.rightButton.gameObject, MainUIGeneral.SoundAgree);
		bottomBar.leftSmallLabel.text = string.Empty;
		bottomBar.rightSmallLabel.text = string.Empty;
	}
	
	private void SetupArrow()
	{
		// Arrow clicks reach EnterPreviousPage and EnterNextPage by method name through
		// UIButtonMessage, so renaming those methods breaks the buttons.
		GameObject arrowInstance = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		arrowInstance.name = "Ani_Arrow";
		
		leftArrow = arrowInstance.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "CardBagswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		
		rightArrow = arrowInstance.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "CardBagswitch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		
		arrowInstance.transform.localPosition = ArrowBtnPos;
	}
	#endregion

	#region animation
	private void SetupPageAnimation()
	{
		// The component is added only when none exists and both clips are assigned. Otherwise
		// StartFunction and LeaveFunction play nothing.
		if (gameObject.animation == null && pageIn != null && pageOut != null)
		{
			Animation anime = gameObject.AddComponent<Animation>();
			anime.AddClip(pageIn, pageInName);
			anime.AddClip(pageOut, pageOutName);
		}
	}
	#endregion
	#region Methods
	private void EnableStater(CardButton cb, bool enable)
	{
		cb.EnableStater(enable);
	}
	
	/// <summary>
	/// Repaints every button made so far. In multi mode it sets the selection highlight first. Then
	/// it sets the enable state from _enableList (Normal when the ID is absent or the slot is
	/// empty) and refreshes the lock icon. The click handlers call it by name through Invoke with a
	/// 0.1s delay.
	/// </summary>
	public void RefreashCardButtonsState()
	{
		foreach(CardButton cb in tspItems){
			if( _isMultiSelect ){
				cb.EnableStater(_cardsOnSelect.Contains(cb.ButtonCard));
			}
		
			if( cb.ButtonCard != null ){
				if( _enableList.ContainsKey(cb.ButtonCard.ID)){
					cb.ShowEnableCardState( _enableList[cb.ButtonCard.ID]);
				} else {
					cb.ShowEnableCardState(CardEnable.Normal);
				}
				cb.UpdateLockIcon(cb.ButtonCard);
			} else {
				cb.ShowEnableCardState(CardEnable.Normal);
			}
		}
	}

	/// <summary>
	/// Steps: clear the old list, take the album, sort it, pad with nulls, move in-use cards to the
	/// front, then prepend the remove card. Example: capacity 30 and 25 cards gives 5 nulls, and
	/// with hasRemove the list ends at 31 entries.
	/// </summary>
	private void RefreashCardListShow(SortType type)
	{
        if (CardListShow != null)
        {
            // Empties the previously referenced list object in place before the field is pointed
            // at the new one.
            CardListShow.Clear();
        }
		// Refrash the CardList and fill it with null card for not full card bag.
        CardListShow = CardList;
		CardListShow = CardSorting.SortCards(CardListShow, type);
		if( CardListShow.Count < PlayerBagSize ){
			for(int i= CardListShow.Count;i < PlayerBagSize;i++){
				CardListShow.Add(null);
			}
		}
		
		InsertUsingCardToFront();
		// Add the remove card.
		if( !_isMultiSelect && singleProp.hasRemove ){
			// The pseudo card copies the InfoID of whatever entry currently heads the list. Its ID
			// is then set to removeBtnID so that click handling and item creation recognize it.
			Card tmpCard = MainUIGeneral.GenerateDefaultCard(CardListShow[0].InfoID);
			tmpCard.ID = removeBtnID;
			
			CardListShow.Insert(0, tmpCard);
		}
	}
	#endregion

	#region Methods: UI modify
	private void UpdatePageState()
	{
		touchScrollPanel.Data = CardListShow.ToArray();
		EnterPage(0);
		RefreshTopAniInfo();
	}
	
	private void EnterPage(int index)
	{
		touchScrollPanel.Page = index;
	}

	private void RefreshTopAniInfo()
	{
		// Example: a sort index of 2 shows the third sort label.
		topTitle.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
		// Shows owned count over capacity, for example "25/30".
		topTitle.leftSmallLabel.text = CardCount.ToString() + "/" + PlayerBagSize.ToString();
	}

	private void UpdateArrows()
	{
		// pagesCount is the last zero-based page index, taken over the larger of card count and
		// capacity. 30 items gives 1 (12 left over), 36 gives 2-1=1, and 18 gives 0.
		int itemsCount = CardCount > PlayerBagSize ? CardCount : PlayerBagSize;
		int pagesCount = (itemsCount / itemsPerPage) + (itemsCount % itemsPerPage == 0 ? -1 : 0);
		if( touchScrollPanel.Page == 0 ){
			leftArrow.SetActive(false);
		} else {
			leftArrow.SetActive(true);
		}
		if( touchScrollPanel.Page >= pagesCount ){
			rightArrow.SetActive(false);
		} else	 {
			rightArrow.SetActive(true);
		}
	}
	
	private void InsertUsingCardToFront()
	{
		// Each in-use card found is moved to index 0 in turn, so the last one in cardsInUsing ends
		// up first.
		foreach(Card card in currentProperties.cardsInUsing){
			if( CardListShow.Contains(card) ){
				CardListShow.Remove(card);
				CardListShow.Insert(0, card);
			}
		}
	}
	
	private void SetBottomButtonState(bool enable)
	{
		// Greys the Reset label to 100/255 when nothing is selected. The button is enabled or
		// disabled only when no training course is active, so during training only the colour
		// changes.
		bottomBar.leftBtnLabel.color = enable?Color.white:new Color(100.0f/255.0f, 100.0f/255.0f, 100.0f/255.0f);
		if( 
				CourseManager.Instance == null ||
				CourseManager.Instance != null && !CourseManager.Instance.TrainingEnable
			){
			bottomBar.leftButton.isEnabled = enable;
		}
		
		// The OK effect shows only while the selection is non-empty. The OK button itself is not
		// disabled.
		NGUITools.SetActive(comfirmSFX, enable);
	}
	
	private void UpdateBottomState()
	{
		SetBottomButtonState(_cardsOnSelect.Count > 0?true:false);
	}
	
	#endregion

	#region Call back
	/// <summary>
	/// The selector does not close itself here; closing is left to OnBackFN.
	/// </summary>
	void OnTopLeftBtnClick(bool isLeft)
	{
		if(currentProperties.OnBackFN != null){
			currentProperties.OnBackFN(this);
		}
	}

	void OnTopRightBtnClick(bool isLeft)
	{
		// Opens the sort list with the current sort preselected, moves it to y=12, and lets Escape
		// close it.
		sortBtnPage = SortButtonPage.Show(gameObject, sortBtnPagePos, CommonData.Instance.TranslatedString(5000012), SortListStr.ToList(), (int)CurrentSort, OnSortBtnClick);
		Vector3 localP = sortBtnPage.transform.localPosition;
		localP.y = 12;
		sortBtnPage.transform.localPosition = localP;
		
		sortBtnPage.AddKeyBind(KeyCode.Escape);
	}

	/// <summary>
	/// Reset clears the selection list (possibly the caller's own list), recomputes the enable map,
	/// refreshes the bottom bar and schedules a repaint.
	/// </summary>
	void OnBottomLeftBtnClick(bool isLeft)
	{
		_cardsOnSelect.Clear();
		
		if( currentProperties.GetEnableListFN != null ){
			_enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
			if( _enableList == null ){
				_enableList = new Dictionary<string, CardEnable>();
			}
		}
		
		if(_isMultiSelect && multiProp.OnCardSelect != null){
			UpdateBottomState();
			multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel, bottomBar.rightSmallLabel);
		}
		
		Invoke("RefreashCardButtonsState", 0.1f);
	}

	/// <summary>
	/// Passes the live selection list rather than a copy.
	/// </summary>
	void OnBottomRightBtnClick(bool isLeft)
	{
		if(_isMultiSelect && multiProp.OnCardSelectOK != null){
			multiProp.OnCardSelectOK(_cardsOnSelect, this);
		}
	}
    
    public override void LeaveFunction(UIPageEventHandler fn)
	{
		LeaveFunction(fn, animationDuration);
	}
	
	/// <summary>
	/// Plays the page-in clip when an Animation component exists, then leaves the timing to the
	/// base class.
	/// </summary>
	public override void StartFunction(UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageInName);
		}
		base.StartFunction(fn, durationTime);
	}
	
	public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageOutName);
        }
		base.LeaveFunction(fn, durationTime);
	}

	// TouchScrollPanel CallBack
	void OnTSPLayoutPage(GameObject[] items)
	{
		for(int i = 0; i < items.Length; ++i){
			Vector3 showPos = firstItemPos;
			showPos.x += xShift * (i % itemPreLine);
			showPos.y += yShift * (i / itemPreLine);
			items[i].transform.localPosition = showPos;
		}
	}
	
	/// <summary>
	/// Ignores clicks on disabled buttons and empty slots, and also ignores cards that a fresh
	/// enable query now reports as Disable. A remove card calls OnCardRemove. Otherwise single mode
	/// calls OnCardSelect and multi mode toggles membership. Finally the enable map is stored again
	/// and a repaint is scheduled.
	/// </summary>
	void OnTSPButtonClick(GameObject src)
	{
		CardButton cb = src.GetComponent<CardButton>();
		if( cb.EnableState == CardEnable.Disable ){
			return;
		}
		if( cb.ButtonCard == null ){
			return;
		}
		
		Dictionary<string, CardEnable> enableList = new Dictionary<string, CardEnable>();
		if( currentProperties.GetEnableListFN != null ){
			// This result is only used for the check and is not kept. _enableList is replaced
			// after the selection changes.
			enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
			if( enableList != null && enableList.ContainsKey(cb.ButtonCard.ID)){
				if( enableList[cb.ButtonCard.ID] == CardEnable.Disable ){
					return;
				}
			} 
		}
		
		// When OnCardRemove is null, the remove card falls through to the normal select path as an
		// ordinary card.
		if( cb.ButtonCard.ID == removeBtnID && singleProp.OnCardRemove != null ){
			singleProp.OnCardRemove(this);
			return;
		}
		
		// Game user interactive control
		if ( !_isMultiSelect ){
			if ( singleProp.OnCardSelect != null ){
				singleProp.OnCardSelect(cb.ButtonCard, null, null);
			}
		} else {
			if( _cardsOnSelect.Contains(cb.ButtonCard) ){
				_cardsOnSelect.Remove(cb.ButtonCard);
				EnableStater(cb, false);
			} else {
				_cardsOnSelect.Add(cb.ButtonCard);
				EnableStater(cb, true);
			}
		
			if(multiProp.OnCardSelect != null){
				UpdateBottomState();
				multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel, bottomBar.rightSmallLabel);
			}
		}
		
		if( currentProperties.GetEnableListFN != null ){
			_enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
			if( _enableList == null ){
				_enableList = new Dictionary<string, CardEnable>();
			}
		}
		
		Invoke("RefreashCardButtonsState", 0.1f);
	}
	
	/// <summary>
	/// Builds one button as the panel creates it. The remove card uses the plain overload. Other
	/// cards get their enable state (Normal when null or unmapped), an in-use flag, the sort type
	/// and the selection highlight.
	/// </summary>
	void OnTSPMakeItems(GameObject item, object data, string callbackAdapter)
	{	
		CardButton cb = item.GetComponent<CardButton>();
		Card card = (Card)data;
		if( card != null && card.ID == removeBtnID ){
			cb.ShowCardButton(card);
		} else { 
			CardEnable enable;
			if( card == null ){
				enable = CardEnable.Normal;	
			} else if(!_enableList.TryGetValue(card.ID, out enable)){
				enable = CardEnable.Normal;
			}
            cb.ShowCardButton(card, enable, currentProperties.cardsInUsing.Contains(card), CurrentSort);
			EnableStater(cb, _cardsOnSelect.Contains(card));
			if(_isMultiSelect){
				cb.EnableStater(_cardsOnSelect.Contains(card));
			}
			
			// The skill-up icon appears when the compare card's first skill ID is nonzero and
			// equals this card's first upgrade skill ID. The compare card itself gets no
			// SetupSkillUpIcon call.
			if( Prop.skillCompareCard != null && card != null) {
				if( Prop.skillCompareCard.ID != card.ID ) {
					int skillID1 = Prop.skillCompareCard.Info.GetSkillID(1);
					int skillID2 = card.Info.GetUpgradeSkillID(1);
					cb.SetupSkillUpIcon (skillID1!=0 && skillID1==skillID2);
				}		
			} else {
				cb.SetupSkillUpIcon(false);
			}
		}
		// Clicks go to the scroll panel object under the callbackAdapter method name that the
		// panel supplies.
		MainUIGeneral.AddUIButtonMessage(item, touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(item);
		
		// Collects every button for RefreashCardButtonsState. The Contains check keeps a rebuilt
		// item from being listed twice.
		if( tspItems == null){
			tspItems = new List<CardButton>();
		}
		if( !tspItems.Contains(cb)){
			tspItems.Add(cb);
		}
	}
	
	void OnTSPPageChanged(TouchScrollPanel src)
	{
		UpdateArrows();
	}
	#endregion
	
	#region Sort Page Call Back
	/// <summary>
	/// Saves the sort globally, rebuilds the list, pushes it to the panel at page 0, then closes
	/// the sort page.
	/// </summary>
	void OnSortBtnClick(int index)
	{
		CurrentSort = (SortType)index;
		RefreashCardListShow(CurrentSort);
		
		UpdatePageState();
        if (sortBtnPage != null)
        {
            sortBtnPage.LeaveFunction(null);
        }
    }
	#endregion
    #region Arrow Button
    /// <summary>
    /// Advances the tutorial step through CourseManager.Instance before paging, then updates arrow
    /// visibility.
    /// </summary>
    void EnterPreviousPage(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		touchScrollPanel.PrevPage();
		UpdateArrows();
	}
	
	void EnterNextPage(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());	
		touchScrollPanel.NextPage();
		UpdateArrows();
	}
	#endregion
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
}
