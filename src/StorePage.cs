/*
 * Builds and runs a paged store menu: Show rebuilds the item list, then creates the panel,
 * contents, top title, scrolling item grid, arrows and enter animation; Hide destroys the panel.
 * Item data flows from SetItemData into a TouchScrollPanel, whose MakeItem callback hands each
 * ItemData to a StorePageItem, and clicks come back through OnBtnClicked. A page-name click plays
 * the leave clip and, 0.25 s later, destroys only the contents and pushes the named page, so a
 * later Show rebuilds contents inside the same panel. While contents exist, Update polls the store
 * event every 30 unscaled seconds and rebuilds the items if it changed.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Linq;

public class StorePage : UIPageManager.UIPage
{
	/// <summary>
	/// Serialized pair from which Awake builds the clip dictionary; a repeated name makes
	/// ToDictionary throw.
	/// </summary>
	[System.Serializable]
	public class NameToAnimationClip
	{
		public AnimationClip clip;
		public string		name = string.Empty;
	}

	[SerializeField]
	List<NameToAnimationClip> nameToAniClipList = new List<NameToAnimationClip>();
	/// <summary>
	/// SetupAnimations adds every entry to the contents' Animation, so PlayAnimation can play
	/// "enter" and "leave" by name.
	/// </summary>
	Dictionary<string, AnimationClip> storePageContentsAni;

	/// <summary>
	/// clickHandler holds either a page name (string) or an Action, and OnBtnClicked tells them
	/// apart by type. displayIndex is the sort key, labelID is a translated string ID, and
	/// StorePageItem reads userData to show event dates when it is a StoreEvent.
	/// </summary>
	public class ItemData
	{
		public int		labelID;
		public object	userData;
		public int		displayIndex;
		public object	clickHandler;

		public ItemData(int di, int id, string page, object ud)
		{
			displayIndex	= di;
			labelID			= id;
			clickHandler	= (object)page;
			userData		= ud;
		}

		public ItemData(int di, int id, Action fn, object ud)
		{
			displayIndex	= di;
			labelID			= id;
			clickHandler	= (object)fn;
			userData		= ud;
		}
	}
	List<ItemData>		itemData;

	bool				show			= false;
	string				pageToShow		= string.Empty;
	/// <summary>
	/// Countdown in unscaled seconds to the next store event poll in Update; it is reset to 30
	/// after each poll.
	/// </summary>
	float				checkStoreEventTime	= 30.0f;
	/// <summary>
	/// Event the current items were built with; Update compares it with a fresh one to decide on a
	/// rebuild.
	/// </summary>
	StoreEvent			storeEvent;

	UIPageManager		manager;
	GameObject			panel			= null;
	GameObject			contents		= null;
	GameObject			leftArrow		= null;
	GameObject			rightArrow		= null;
	TouchScrollPanel	itemPanel		= null;

	/// <summary>
	/// Cell spacing for LayoutItems: x places the two columns at plus and minus x, and y is the row
	/// height.
	/// </summary>
	[SerializeField]
	Vector2				itemUnit		= Vector2.zero;
	[SerializeField]
	float				itemYShift		= 0.0f;
	/// <summary>
	/// Index of the scroll page last reported. It is kept across Hide, so Show reopens on it, and
	/// UpdateArrows reads it.
	/// </summary>
	int					page			= 0;

	GameObject			aniTop			= null;

	/// <summary>
	/// Turns the list into a dictionary once and drops the list. It also takes the first store
	/// event, so the first poll has something to compare against.
	/// </summary>
	void Awake()
	{
		storePageContentsAni = 
			nameToAniClipList.ToDictionary(x => x.name, x => x.clip);
		nameToAniClipList = null;

		storeEvent	= Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
		checkStoreEventTime = 30.0f;
	}

	void Update()
	{
		// Polling only runs between SetupUIWidgets and FakeHiding or Hide.
		if( contents == null )	return;

		checkStoreEventTime -= Time.unscaledDeltaTime;
		if( 0.0f >= checkStoreEventTime )
		{
			StoreEvent	ev	= Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent();
			bool		reloadDisplayItem = false;
			// A rebuild is needed when both events exist but NotEqual reports a difference, or
			// when exactly one of them is null. Two nulls leave the items as they are.
			if( storeEvent != null && ev != null )
				reloadDisplayItem = storeEvent.NotEqual( ev );
			else if( (storeEvent != null && ev == null) || (storeEvent == null && ev != null) )
				reloadDisplayItem = true;

			if( reloadDisplayItem )
			{
				storeEvent = ev;
				StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);
				SetItemData();
				// The panel holds the array it was given at setup, so an array from the rebuilt
				// list is assigned before the current page is entered again.
				itemPanel.Data = itemData.ToArray();
				EnterPage(page);
			}
			checkStoreEventTime = 30.0f;
		}
	}

	void SetItemData()
	{
		// Starts at -1 so the pre-increment gives the first item index 0. The entries get indices
		// from 0 in the order listed, which is the order the sort function keeps.
		int		displayIndex	= -1;

		ItemData[]	items = new ItemData[]
		{
			new ItemData(++displayIndex, 5000602, "StoreCoinSelectPage",		storeEvent),
			new ItemData(++displayIndex, 5024007, "ActivityPurchasePage",		null),
			new ItemData(++displayIndex, 5000608, "StoreMoneySelectPage",		null),
			new ItemData(++displayIndex, 5000603, "StoreStaminaRecoverPage",	null),
			new ItemData(++displayIndex, 5000609, "StoreVitalityRecoverPage",	null),
			new ItemData(++displayIndex, 5000604, "StoreBoxExtendPage",			null),
			new ItemData(++displayIndex, 5000605, "StoreFriendExtendPage",		null),
			new ItemData(++displayIndex, 5001252, "StoreGiftPage",				null),
		};

		itemData = new List<ItemData>(items);
		// This entry and the coffee's have an Action handler, so clicking one calls it instead of
		// pushing a page.
		itemData.Add( new ItemData(++displayIndex, 5000606, ShowOfferWall_Tapjoy, null) );
		// The coffee event that DayPassPage found open is taken here.
		if( Game.GameApp.Instance.Event_ACupOfCoffee )
			itemData.Add( new ItemData(++displayIndex, 5000607, Event_ACupOfCoffee, null) );
	}

	public override string	Name	{	get	{ return "StorePage"; }	}

	public override void	Initialize(UIPageManager manager)
	{
		this.manager	= manager;
	}

	public override void	Show(UIPageManager.UIPage p)
	{
		// Built on each show: the coffee that DayPassPage found open since the page was made is listed.
		SetItemData();
		// SetupUIWidgets returns early while contents still exist, so a repeated Show without a
		// leave keeps the old widgets.
		SetupUIWidgets(p.PagePanel.gameObject);
		EnterPage(page);
	}

	public override void	Hide()
	{
		// Destroying the panel also removes the contents under it. CleanUp then nulls the
		// references, so the next Show builds a new panel.
		GameObject.DestroyImmediate(panel);
		CleanUp();
	}

	public override UIPanel PagePanel	{	get	{ return panel.GetComponent<UIPanel>(); }	}

	/// <summary>
	/// The StorePageItem sits on the clicked button's parent. A page-name handler starts the leave
	/// animation, and OnLeaveCompleted pushes the page; an Action handler runs at once with no
	/// animation.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
		StorePage.ItemData pageData = src.transform.parent.GetComponent<StorePageItem>().Data;
		if( pageData == null )	return;

		if( pageData.clickHandler != null )
		{
			if( pageData.clickHandler is string )
			{
				pageToShow = pageData.clickHandler as string;
				// The activity page opens only when Main allows the "Activity" function; otherwise
				// the click is dropped.
				if( pageToShow == "ActivityPurchasePage" && !Main.Instance.CheckFunctionState("Activity", true) )
					return;

				PlayAnimation("leave", "OnLeaveCompleted");
			}
			else
			{
				Action fn = pageData.clickHandler as Action;
				if( fn != null )	fn();
			}
		}
	}

	/// <summary>
	/// Invoked by name 0.25 s after the leave clip starts. Only contents are destroyed, so the
	/// panel and page index stay for the return to this page.
	/// </summary>
	public void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PushPage(pageToShow);
	}

	void SetupUIWidgets(GameObject parent)
	{
		// The stater value is set on every call, even when the widgets already exist.
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);

		if( contents != null )	return;

		if( panel == null )
		{
			panel	= NGUITools.AddChild(parent);
			panel.name = "StorePagePanel";
			panel.AddComponent<UIPanel>();
		}

		// A passed day first pushes DayPassPage on top, unless a training course is running; the
		// store is still built beneath it.
		if( DayPassPage.DayPast && !CourseManager.IsTraining )
			manager.PushPage("DayPassPage");

		contents		= NGUITools.AddChild(panel);
		contents.name	= "StorePagePanelContents";
		contents.transform.localPosition = Vector3.zero;

		// Order matters: SetupAniTop creates aniTop, which SetupTopLeftUI uses as the parent of
		// its button, and SetupAnimations must run before the enter clip plays.
		SetupAniTop();
		SetupItems();
		SetupArrow();
		SetupAnimations();
		SetupTopLeftUI();

		aniTop = null;

		// begin main process
		PlayAnimation("enter", null);
	}

	/// <summary>
	/// An online event takes the top-left slot. The prepaid gift button appears only when there is
	/// no online event and a prepaid event is available.
	/// </summary>
	void SetupTopLeftUI()
	{
		OnlineEvent ev = Game.GameApp.Instance.ActivityData.OnlineEvent;
		if( ev != null )
		{
			OnlineEventUI.Show( aniTop, new Vector3(-440.0f, 210.0f, 0.0f) );
			return;
		}

		PrepaidEvent prepaidEvent = Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
		if( prepaidEvent != null )
		{
			SetupPrepaidGiftButton(aniTop);
		}
	}

	/// <summary>
	/// Without an Animation component no clip plays, but the callback still fires after 0.25 s.
	/// Navigation therefore waits a fixed time, not the clip length.
	/// </summary>
	void PlayAnimation(string clipName, string callback)
	{
		if( contents.animation != null )	contents.animation.Play(clipName);
		if( !string.IsNullOrEmpty(callback) )	Invoke(callback, 0.25f);
	}

	void SetupAniTop()
	{
		UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(
		                        	contents,
		                        	CommonData.Instance.TranslatedString(5000601),
		                        	null, null, null, null);
		top.gameObject.name = "Ani_Top";
		aniTop = top.gameObject;
	}

	/// <summary>
	/// Eight items per page, with pages 1024 units apart. The sort compares displayIndex, so
	/// whenever the panel sorts, items follow the order SetItemData gave them.
	/// </summary>
	void SetupItems()
	{
		TouchScrollPanel.Properties		prop = new TouchScrollPanel.Properties();

		prop.itemPrefab				= Resources.Load("UILocal/Prefabs/StorePageItem")       as GameObject;
		prop.pageDistance			= 1024.0f;
		prop.Data					= itemData.ToArray();
		prop.layoutCallback			= LayoutItems;
		prop.makeItemCallback		= MakeItem;
		prop.itemsPerPage			= 8;
		prop.btnClickedCallback		= OnBtnClicked;
		prop.scrollPageChanged		= OnPageChanged;
		prop.pageIdxLabelPrefab		= Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		prop.pageIdxPosition		= new Vector3(0, -196, -1);

		itemPanel = TouchScrollPanel.CreatePanel(
			contents,
			Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject,
			prop);
		Func<object, int> selector = (object d)=> { 
			return ((ItemData)d).displayIndex; 
		};

		itemPanel.SortFunction = (object x, object y) =>
		{
			return Comparer<int>.Default.Compare(selector(x), selector(y));
		};
	}

	/// <summary>
	/// Runs once for each item view. The button message is added only once, so a reused view keeps
	/// its first wiring and only its Data changes; clicks go to the item panel under the adapter
	/// name it supplied.
	/// </summary>
	void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		StorePageItem	pageItem	= aniItem.GetComponent<StorePageItem>();
		pageItem.Data	= data as ItemData;

		if( pageItem.Button.GetComponent<UIButtonMessage>() == null )
		{
			MainUIGeneral.AddUIButtonMessage(
				pageItem.Button.gameObject, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(pageItem.Button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(pageItem.Button.gameObject);
		}
	}

	void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton prepaidButton = PrepaidGiftButton.Show(parent, new Vector3(-431.0f, 205.0f, 0.0f), string.Empty);
		// attach event
		MainUIGeneral.AddUIButtonMessage(
			prepaidButton.gameObject,
			base.gameObject,
			"OnPrepaidGiftClick",
			UIButtonMessage.Trigger.OnClick);
		
		MainUIGeneral.AddCourseButton(prepaidButton.gameObject, "storePage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(prepaidButton.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(prepaidButton.gameObject);
	}
	
	/// <summary>
	/// Advances the course step tied to this button, then leaves toward StoreGiftPage.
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
	/// Places eight views in two columns of four: indices 0 to 3 at -itemUnit.x and 4 to 7 at
	/// +itemUnit.x. Within a column, i%4 values of 0, 1, 2, 3 give y of 1.5, 0.5, -0.5 and -1.5
	/// times itemUnit.y, plus itemYShift. For example, with itemUnit.y 100 and no shift, item 5
	/// sits at (itemUnit.x, 50).
	/// </summary>
	void LayoutItems(GameObject[] aniItems)
	{
		for( int i=0; i<8; ++i )	// must use same value as itemsPerPage
		{
			Vector3		pos			= new Vector3();
			pos.x		= i/4 == 0 ? -itemUnit.x : itemUnit.x;
			float h		= i%4 <  2 ? itemUnit.y : -itemUnit.y;
			if( i%4 < 2 )
			{
				if( i%2 == 0 )	pos.y = h/2.0f + h + itemYShift;
				else			pos.y = h/2.0f + itemYShift;
			}
			else
			{
				if( i%2 == 0 )	pos.y = h/2.0f + itemYShift;
				else			pos.y = h/2.0f + h + itemYShift;
			}
			aniItems[i].transform.localPosition = pos;
		}
	}

	/// <summary>
	/// The component is added once and filled with every named clip. With no clips the contents get
	/// none, and PlayAnimation plays nothing.
	/// </summary>
	void SetupAnimations()
	{
		if( storePageContentsAni != null && storePageContentsAni.Count > 0 && contents.animation == null )
		{
			contents.AddComponent<Animation>();
			foreach( KeyValuePair<string, AnimationClip> pair in storePageContentsAni )
				contents.animation.AddClip(pair.Value, pair.Key);
		}
	}

	/// <summary>
	/// The arrows send EnterPreviousPage and EnterNextPage to this object, and course buttons tag
	/// them for course steps.
	/// </summary>
	void SetupArrow()
	{
		GameObject	aniArrow = NGUITools.AddChild( contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject );
		aniArrow.name = "Ani_Arrow";

		leftArrow = aniArrow.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");

		MainUIGeneral.AddUIButtonMessage(
			leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftArrow);

		rightArrow = aniArrow.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(
			rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightArrow);

		aniArrow.transform.localPosition = new Vector3(0, itemYShift, -1.0f);
	}

	/// <summary>
	/// Removes only the contents, leaving the panel and the page index, so a later Show rebuilds
	/// contents inside the same panel.
	/// </summary>
	void FakeHiding()
	{
		GameObject.DestroyImmediate(contents);
		CleanPart();
	}

	void CleanPart()
	{
		contents		= null;
	}

	void CleanUp()
	{
		CleanPart();
		panel			= null;
		pageToShow		= null;
		leftArrow		= null;
		rightArrow		= null;
		itemPanel		= null;
	}

	void OnDestroy()
	{
		storePageContentsAni = null;
		pageToShow	= null;
		manager		= null;
		panel		= null;
		contents	= null;
		leftArrow	= null;
		rightArrow	= null;
		itemPanel	= null;
		itemData	= null;
	}

	/// <summary>
	/// pagesMinusOne is the last page index, ceil(count/perPage) - 1. With 10 items at 8 per page
	/// it is 10/8 = 1, plus 0 because 10%8 is 2, so pages 0 and 1 exist; with 8 items it is 8/8 - 1
	/// = 0.
	/// </summary>
	void UpdateArrows()
	{
		int pagesMinusOne = itemPanel.Data.Length/itemPanel.ItemsPerPage+(itemPanel.Data.Length%itemPanel.ItemsPerPage == 0?-1:0);
		if( page == 0 )
			leftArrow.SetActive(false);
		else
			leftArrow.SetActive(true);
		if( page >= pagesMinusOne)
			rightArrow.SetActive(false);
		else
			rightArrow.SetActive(true);
	}

	/// <summary>
	/// The arrows read page, which OnPageChanged sets from the panel.
	/// </summary>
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

	/// <summary>
	/// Always moves the panel to the given page. The stored page is replaced only when it is lower
	/// than the panel's current page; otherwise OnPageChanged sets it.
	/// </summary>
	void EnterPage(int to)
	{
		if( page < itemPanel.Page )	page = to;
		itemPanel.Page = to;
	}

	void OnPageChanged(TouchScrollPanel src)
	{
		page = itemPanel.Page;
		UpdateArrows();
	}
	
	void ShowOfferWall_Tapjoy()
	{
		ITapjoyAD.ShowOffers();
	}

	void ShowOfferWall_Igaw()
	{
		Igaworks.setEventListener( () => {
			Debug.Log("Igaworks offer wall be closed.");
		} );
		Igaworks.openOfferWall();
	}

	/// <summary>
	/// Registers the reply handler before sending the request, so the reply's URL is opened with
	/// Application.OpenURL; a reply of another type is ignored.
	/// </summary>
	void Event_ACupOfCoffee()
	{
		Game.GameApp.Instance.MsgHandler.Listener.OnReceive_ACupOfCoffee = (msg)=> {
			Game.Receive_ACupOfCoffee	recv = msg as Game.Receive_ACupOfCoffee;
			if( recv != null )
			{
				Application.OpenURL(recv.ResultURl);
			}
		};
		Game.GameApp.Instance.MsgHandler.Receive_ACupOfCoffee();
	}
}
