/*
 * Builds and runs a paged level-selection screen: a grid of six level-group items per scroll page,
 * page arrows, a top title, and either difficulty and camp toggles (BattlePage type) or a store
 * button and event widgets (ActivityPage type). Show creates a lasting panel and a rebuildable
 * contents child, and SetupUIWidgets fills contents in a fixed order because later steps use
 * objects made by earlier ones. Item data always comes from the attached UIDataProvider keyed by
 * Mode and m_iCamp, so each change of difficulty, camp or purchase reloads it and returns to page
 * 0. Leaving plays the leave clip and waits 0.25 seconds, then FakeHiding drops contents, saves
 * page, mode index and camp under keys prefixed by Name, and the next page is pushed.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class BattlePage : UIPageManager.UIPage
{
	/// <summary>
	/// Chosen in the inspector through pageType: BattlePage shows the difficulty and camp title,
	/// ActivityPage shows the store button, the activity refresh and the event widgets.
	/// </summary>
	private enum Type
	{
		BattlePage,
		ActivityPage
	}

	public AnimationClip[] battlePageContentsAni;

	public int[] battleMode;

	/// <summary>
	/// Text IDs indexed by Mode (the battleMode value, not modeIndex), so every battleMode entry
	/// must be 0 or 1.
	/// </summary>
	private int[] difficultyTextID = new int[2] { 5000302, 5000303 };

	/// <summary>
	/// Grid spacing: columns sit at x = ±210 and rows at y = 105, 0 and −105, before itemYShift is
	/// added.
	/// </summary>
	private Vector2 itemUnit = new Vector2(210f, 105f);

	public int titleStringID;

	public string itemPrefab;

	public string nextPage;

	public string pageName;

	/// <summary>
	/// Vertical offset added to every grid slot and to the arrow group, so the two stay aligned.
	/// </summary>
	private float itemYShift = -15f;

	[SerializeField]
	private Type pageType;

	private int m_iCamp;

	private GameObject panel;

	private GameObject contents;

	private UIPageManager manager;

	/// <summary>
	/// Holds the page passed to Show until the activity-event callback uses it as the parent, then
	/// cleared.
	/// </summary>
	private UIPageManager.UIPage tmp;

	private PacketFullDialog dialog;

	private GameObject leftArrow;

	private GameObject rightArrow;

	private GameObject storeBtn;

	/// <summary>
	/// Index into battleMode; restored by LoadPrefs and reset to 0 by CleanUp after it is saved.
	/// </summary>
	private int modeIndex;

	private TouchScrollPanel battleItemPanel;

	private OnlineEventUI onineEventUI;

	private GameObject aniTop;

	/// <summary>
	/// Current scroll page, persisted under Name + "_page" and range-checked by EnterPage before
	/// use.
	/// </summary>
	private int page;

	private PlayerData playerData
	{
		get
		{
			return GameApp.Instance.SelfData;
		}
	}

	private LevelGroup levelGroupSelected
	{
		get
		{
			return Main.Instance.CurrentLevelGroup;
		}
		set
		{
			Main.Instance.CurrentLevelGroup = value;
		}
	}

	private int Mode
	{
		get
		{
			return battleMode[modeIndex];
		}
	}

	public LevelGroup LevelGroupSelected
	{
		get
		{
			return levelGroupSelected;
		}
	}

	public override string Name
	{
		get
		{
			return pageName;
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
		// Contents already built, or the full-pack dialog is up: building again would duplicate
		// the widgets.
		if (contents != null || dialog != null)
		{
			return;
		}
		// The panel survives FakeHiding, so prefs load only when it is first created; camp starts
		// at 0 here and the non-activity path then overwrites it with the saved value.
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "BattlePagePanel";
			panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			panel.AddComponent<UIPanel>();
			LoadPrefs();
			m_iCamp = 0;
		}
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
		}
		// Expired activity data must be fetched again before the items can be built, so building
		// waits for the callback and reaches the parent through tmp.
		if (pageType == Type.ActivityPage && GameApp.Instance.ActivityData.Expired)
		{
			tmp = p;
			GameApp.Instance.MsgHandler.GetActivityEvents(delegate
			{
				SetupUIWidgets(tmp.PagePanel.gameObject);
				EnterPage(page);
				// Card album over capacity: the new contents are torn down again and the full-pack
				// dialog takes their place.
				if (GameApp.Instance.SelfData.CardAlbum.Count > GameApp.Instance.SelfData.CardCapacity)
				{
					FakeHiding();
					dialog = PacketFullDialog.Show(this.PagePanel.gameObject, manager);
				}
				tmp = null;
			});
		}
		else
		{
			m_iCamp = UserSaves.GetInt(Name + "_Camp", 0);
			SetupUIWidgets(p.PagePanel.gameObject);
			EnterPage(page);
			if (GameApp.Instance.SelfData.CardAlbum.Count > GameApp.Instance.SelfData.CardCapacity)
			{
				FakeHiding();
				dialog = PacketFullDialog.Show(this.PagePanel.gameObject, manager);
			}
		}
		manager.PushPage("SystemNotifyPage");
	}

	public override void Hide()
	{
		UnityEngine.Object.DestroyImmediate(panel);
		CleanUp();
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public void OnBtnClicked(GameObject src)
	{
		if (src == storeBtn)
		{
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			PlayAnimation("leave");
			Invoke("OnLeaveCompleted2", 0.25f);
			return;
		}
		// Item buttons are children of the BattlePageItem, so the data is read from the clicked
		// object's parent.
		BattlePageItem.Data itemData = src.transform.parent.GetComponent<BattlePageItem>().ItemData;
		if (itemData.type == BattlePageItem.ItemType.Normal)
		{
			levelGroupSelected = itemData.levelGroup;
			// Activity items of Normal type mark the battle as a purchased one for the next page.
			Main.Instance.isPurchase = itemData.activity != null;
			PlayAnimation("leave");
			Invoke("OnLeaveCompleted", 0.25f);
			return;
		}
		// Any other item type is bought; the checks run in order (already open, limit reached, too
		// little silver coin), each showing a message and stopping.
		ActivityPurchase activityPurchase = GameApp.Instance.ActivityData.GetActivityPurchase(itemData.activity.Info.m_ID);
		int price = itemData.activity.Info.m_Parameters[2];
		int purchaseLimit = itemData.activity.Info.m_Parameters[1];
		bool alreadyOpen = activityPurchase != null && activityPurchase.IsOpen;
		// A purchaseLimit of 0 means no limit; with a limit of 3, a count of 3 blocks the
		// purchase.
		bool limitReached = activityPurchase != null && purchaseLimit != 0 && activityPurchase.GetCount(itemData.activity.IsCycleDay) >= purchaseLimit;
		if (alreadyOpen)
		{
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024024), MainUIGeneral.FormatString(5000014));
			return;
		}
		if (limitReached)
		{
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024025), MainUIGeneral.FormatString(5000014));
			return;
		}
		if (GameApp.Instance.SelfData.SilverCoin < price)
		{
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024026), MainUIGeneral.FormatString(5000014));
			return;
		}
		// The purchase is sent only when the dialog is confirmed; on reply, user info and item
		// data are reloaded and the view goes back to page 0.
		PurchaseActivityInfo.Show(this.PagePanel.gameObject, new Vector3(0f, 0f, -40f), itemData.activity, itemData.levelGroup, delegate(bool result)
		{
			if (result)
			{
				GameApp.Instance.MsgHandler.PurchaseActivity(itemData.activity.Info.m_ID, delegate
				{
					Main.Instance.RefreshUserInfo();
					battleItemPanel.Data = GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
					EnterPage(0);
				});
			}
		});
	}

	public void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PushPage(nextPage);
	}

	public void OnLeaveCompleted2()
	{
		FakeHiding();
		manager.PushPage("ActivityPurchasePage");
	}

	public void OnDifficultyChanged(GameObject go)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		// Cycles through battleMode, e.g. with two entries modeIndex runs 0 → 1 → 0.
		modeIndex++;
		if (modeIndex >= battleMode.Length)
		{
			modeIndex = 0;
		}
		UIBattlePageTitle component = aniTop.GetComponent<UIBattlePageTitle>();
		if (component != null)
		{
			string label = string.Format("{0} - {1}", CommonData.Instance.TranslatedString(titleStringID), CommonData.Instance.TranslatedString(difficultyTextID[Mode]));
			component.SetTitle(label);
		}
		battleItemPanel.Data = GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
		UpdateArrows();
		EnterPage(0);
	}

	private void SetupUIWidgets(GameObject parent)
	{
		if (!(contents != null))
		{
			if (panel == null)
			{
				panel = NGUITools.AddChild(parent);
				panel.name = "BattlePagePanel";
				panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				panel.AddComponent<UIPanel>();
				LoadPrefs();
			}
			contents = NGUITools.AddChild(panel);
			contents.name = "BattlePagePanelContents";
			contents.transform.localPosition = Vector3.zero;
			// Order matters: SetupTopLeftUI parents its widgets to aniTop, and PlayAnimation needs
			// the scroll panel and the clips that SetupAnimations registers.
			SetupAniTop();
			SetupItems();
			SetupArrow();
			SetupAnimations();
			SetupTopLeftUI();
			PlayAnimation("enter");
		}
	}

	private void SetupTopLeftUI()
	{
		if (pageType == Type.ActivityPage)
		{
			OnlineEvent onlineEvent = GameApp.Instance.ActivityData.OnlineEvent;
			if (onlineEvent != null)
			{
				onineEventUI = OnlineEventUI.Show(aniTop, new Vector3(-440f, 210f, 0f));
			}
			else if (GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
			{
				SetupPrepaidGiftButton(aniTop);
			}
		}
	}

	private void PlayAnimation(string clipName)
	{
		battleItemPanel.ExtractItems();
		contents.animation.Play(clipName);
	}

	private void SetupAniTop()
	{
		UIGeneralTopTitle topTitle = null;
		if (pageType == Type.BattlePage)
		{
			string label = string.Format("{0} - {1}", CommonData.Instance.TranslatedString(titleStringID), CommonData.Instance.TranslatedString(difficultyTextID[Mode]));
			UIBattlePageTitle uIBattlePageTitle = UIBattlePageTitle.ShowTitle(contents, "UILocal/Prefabs/BattlePageTop", label, OnDifficultyChanged, OnCampChanged);
			uIBattlePageTitle.gameObject.name = "Ani_Top";
			BattlePageDataProvider component = GetComponent<BattlePageDataProvider>();
			// Only the checkbox whose controller camp matches m_iCamp is checked; boxes without a
			// controller keep their state.
			foreach (UICheckbox camp in uIBattlePageTitle.camps)
			{
				CampCheckBoxController component2 = camp.GetComponent<CampCheckBoxController>();
				if ((bool)component2)
				{
					camp.isChecked = component2.Camp == m_iCamp;
				}
			}
			aniTop = uIBattlePageTitle.gameObject;
		}
		else
		{
			topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(titleStringID));
			topTitle.gameObject.name = "Ani_Top";
			aniTop = topTitle.gameObject;
			// The store button sends OnBtnClicked to this page, which tells it apart from item
			// buttons by comparing against storeBtn.
			storeBtn = NGUITools.AddChild(topTitle.gameObject, UnityEngine.Resources.Load("UILocal/Prefabs/SimpleButton") as GameObject);
			storeBtn.transform.localPosition = new Vector3(387f, 191f, 0f);
			storeBtn.GetComponentInChildren<UISprite>().transform.localScale = new Vector3(194f, 45f, 0f);
			storeBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5024007);
			MainUIGeneral.AddUIButtonMessage(storeBtn, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(storeBtn, "battlepage", "purchase");
			MainUIGeneral.AddUIButtonSoundPlayer(storeBtn, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(storeBtn);
		}
	}

	private void SetupItems()
	{
		TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
		properties.itemPrefab = UnityEngine.Resources.Load(itemPrefab) as GameObject;
		properties.pageDistance = 1024f;
		properties.Data = GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
		properties.layoutCallback = LayoutItems;
		properties.makeItemCallback = MakeItem;
		// Six per page matches the six slots LayoutItems fills and the divisor used by EnterPage
		// and UpdateArrows.
		properties.itemsPerPage = 6;
		properties.btnClickedCallback = OnBtnClicked;
		properties.scrollPageChanged = OnPageChanged;
		properties.pageIdxLabelPrefab = UnityEngine.Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		properties.pageIdxPosition = new Vector3(0f, -196f, -1f);
		battleItemPanel = TouchScrollPanel.CreatePanel(contents, UnityEngine.Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);
	}

	private void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton prepaidGiftButton = PrepaidGiftButton.Show(parent, new Vector3(-431f, 205f, 0f), string.Empty);
		MainUIGeneral.AddUIButtonMessage(prepaidGiftButton.gameObject, base.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(prepaidGiftButton.gameObject, "battlepage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(prepaidGiftButton.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(prepaidGiftButton.gameObject);
	}

	private void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		PlayAnimation("leave");
		Invoke("OnLeaveCompleted_PrepaidGift", 0.25f);
	}

	public void OnLeaveCompleted_PrepaidGift()
	{
		FakeHiding();
		manager.PushPage("StoreGiftPage");
	}

	private void LayoutItems(GameObject[] aniItems)
	{
		// Slots 0–2 form the left column and 3–5 the right; i % 3 picks top, middle or bottom, and
		// the middle y stays 0. E.g. slot 0 lands at (−210, 90) and slot 4 at (210, −15).
		for (int i = 0; i < 6; i++)
		{
			Vector3 localPosition = default(Vector3);
			if (i / 3 == 0)
			{
				localPosition.x = (0f - itemUnit.x) * 1f;
			}
			else
			{
				localPosition.x = itemUnit.x * 1f;
			}
			if (i % 3 == 0)
			{
				localPosition.y = 1f * itemUnit.y;
			}
			else if (i % 3 == 2)
			{
				localPosition.y = (0f - itemUnit.y) * 1f;
			}
			localPosition.y += itemYShift;
			aniItems[i].transform.localPosition = localPosition;
		}
	}

	private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		BattlePageItem component = aniItem.GetComponent<BattlePageItem>();
		component.ItemData = (data as BattlePageItem.Data);
		// An existing UIButtonMessage marks a button already wired, so running MakeItem again on
		// the same object adds no second set of handlers; clicks go to the scroll panel under the
		// callbackAdapter method name.
		if (component.button.GetComponent<UIButtonMessage>() == null)
		{
			MainUIGeneral.AddUIButtonMessage(component.button.gameObject, battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(component.button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(component.button.gameObject);
		}
	}

	private void SetupArrow()
	{
		GameObject gameObject = NGUITools.AddChild(contents, UnityEngine.Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		gameObject.name = "Ani_Arrow";
		leftArrow = gameObject.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "battlepageswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftArrow);
		rightArrow = gameObject.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "battlepageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightArrow);
		// Shifted by itemYShift so the arrows line up with the item grid.
		gameObject.transform.localPosition = new Vector3(0f, itemYShift, -1f);
	}

	private void SetupAnimations()
	{
		// Clips are registered once; battlePageContentsAni needs at least two entries, enter first
		// and leave second.
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(battlePageContentsAni[0], "enter");
			contents.animation.AddClip(battlePageContentsAni[1], "leave");
		}
	}

	public void EnterPreviousPage()
	{
		battleItemPanel.PrevPage();
		UpdateArrows();
	}

	public void EnterNextPage()
	{
		battleItemPanel.NextPage();
		UpdateArrows();
	}

	private void EnterPage(int to)
	{
		// A target before the first page or past the last page (six items per page) is reset to 0.
		int count = GetComponent<UIDataProvider>().getData(Mode, m_iCamp).Length;
		// The last index is count / 6, minus one when count divides evenly: 12 items give 1, 13
		// give 2; with no items it is −1 and every target becomes 0.
		if (to < 0 || to > count / 6 + ((count % 6 == 0) ? (-1) : 0))
		{
			to = 0;
		}
		page = to;
		battleItemPanel.Page = to;
	}

	private void OnPageChanged(TouchScrollPanel src)
	{
		// Keeps page in step with swipes on the panel, so the arrows and saved prefs follow it.
		page = battleItemPanel.Page;
		UpdateArrows();
	}

	private void UpdateArrows()
	{
		List<BattlePageItem.Data> list = new List<BattlePageItem.Data>();
		object[] data = GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
		foreach (object obj in data)
		{
			list.Add((BattlePageItem.Data)obj);
		}
		// Same last-page formula as EnterPage; with no data it is −1, so the right arrow is
		// hidden.
		int lastPage = list.Count / 6 + ((list.Count % 6 == 0) ? (-1) : 0);
		if (page == 0)
		{
			leftArrow.SetActive(false);
		}
		else
		{
			leftArrow.SetActive(true);
		}
		if (page >= lastPage)
		{
			rightArrow.SetActive(false);
		}
		else
		{
			rightArrow.SetActive(true);
		}
	}

	private void FakeHiding()
	{
		// Only contents is removed; the panel stays, so the next Show rebuilds inside it and skips
		// LoadPrefs.
		UnityEngine.Object.DestroyImmediate(contents);
		CleanPart();
		SavePrefs();
	}

	private void CleanPart()
	{
		contents = null;
		leftArrow = null;
		rightArrow = null;
		battleItemPanel = null;
		aniTop = null;
		storeBtn = null;
	}

	private void CleanUp()
	{
		// Saves before resetting, so the stored page and mode survive while the fields return to
		// 0.
		SavePrefs();
		CleanPart();
		panel = null;
		modeIndex = 0;
		page = 0;
	}

	private void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}

	private void SavePrefs()
	{
		// Keys are prefixed with Name, so pages configured with different pageName values keep
		// separate prefs.
		UserSaves.SetInt(Name + "_page", page);
		UserSaves.SetInt(Name + "_modeIndex", modeIndex);
		UserSaves.SetInt(Name + "_Camp", m_iCamp);
	}

	private void LoadPrefs()
	{
		// Camp is not read here; the non-activity path of Show loads it.
		page = UserSaves.GetInt(Name + "_page", 0);
		modeIndex = UserSaves.GetInt(Name + "_modeIndex", 0);
	}

	private void OnCampChanged(GameObject go)
	{
		CampCheckBoxController component = go.GetComponent<CampCheckBoxController>();
		if ((bool)component)
		{
			// A new camp reloads the items for the current Mode and resets to page 0.
			m_iCamp = component.Camp;
			battleItemPanel.Data = GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
			UpdateArrows();
			EnterPage(0);
		}
	}
}
