/*
 * Shows purchasable activities in a paged scroll panel, six per page in a two-column grid, and
 * runs the buy flow. Show builds the panel once, then the contents: top title, scroll items,
 * arrows and animations. It then goes to page 0 and plays "enter". Clicking an item checks the
 * purchase state and coins and shows a message box, or a confirmation that sends the purchase and
 * refreshes on reply. Back plays "leave" and pops the page 0.25 seconds later. Hide destroys the
 * panel and drops the cached references.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;

public class ActivityPurchasePage : UIPageManager.UIPage {
	#region Animation
	public AnimationClip[]		contentsAni;
	#endregion
	
	#region UI allocations
	/// <summary>
	/// Offsets from the grid centre to a slot: x for the left or right column, y for the top or
	/// bottom row.
	/// </summary>
	private Vector2				itemUnit = new Vector2 (210.0f, 105.0f);
	private float				itemYShift = -15.0f;
	
	private GameObject			panel;
	
	private GameObject			contents;
	
	private UIPageManager		manager;
	private UIPageManager.UIPage topPage;
	
	private TouchScrollPanel	scrollPanel;
	private int					page;

	private GameObject			leftArrow;
	private GameObject			rightArrow;

	private WidgetsCollector	infoWidget;
	#endregion
	
	
	public override string Name {
		get { return "ActivityPurchasePage"; }
	}
	
	public override void Show(UIPageManager.UIPage p) {
		topPage = p;
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	public override void Hide() {
		Component.DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}

	/// <summary>
	/// The clicked button's parent carries the BattlePageItem holding the entry. Parameter 2 is the
	/// silver-coin cost and parameter 1 the purchase limit, where 0 means no limit. The checks run
	/// in order: already open, limit reached, not enough coins. Only when all three pass is the
	/// confirmation dialog shown.
	/// </summary>
	public void OnBtnClicked(GameObject src) {
		BattlePageItem.Data bdata = src.transform.parent.GetComponent<BattlePageItem>().ItemData;
		Game.ActivityPurchase purch = Game.GameApp.Instance.ActivityData.GetActivityPurchase(bdata.activity.Info.m_ID);
		
		int cost = bdata.activity.Info.m_Parameters[2];
		int maxCount = bdata.activity.Info.m_Parameters[1];
		
		bool openned = purch != null ? purch.IsOpen : false;
		// Example: limit 2 and GetCount returns 2, so purchased is true and the limit message is
		// shown.
		bool purchased = purch != null && maxCount != 0 ? purch.GetCount(bdata.activity.IsCycleDay) >= maxCount : false;

		if (openned) {
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024024), MainUIGeneral.FormatString(5000014), null);
		} else if (purchased) {
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024025), MainUIGeneral.FormatString(5000014), null);
		} else if (Game.GameApp.Instance.SelfData.SilverCoin < cost) {
			UIMessageBox.Show(PagePanel, string.Empty, MainUIGeneral.FormatString(5024026), MainUIGeneral.FormatString(5000014), null);
		} else {
			PurchaseActivityInfo.Show(PagePanel.gameObject, new Vector3(0.0f, 0.0f, -40.0f), bdata.activity, bdata.levelGroup, (bool result) => {
				if(result) {
					// 購買協議
					Game.GameApp.Instance.MsgHandler.PurchaseActivity(bdata.activity.Info.m_ID, (WebMsg msg) => {
						Main.Instance.RefreshUserInfo();
						EnterPage(page);
					});
				}
			});
		}
	}
	
	public void OnAniTopBtnClick(bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		// The callback is called by name through Invoke, so OnLeaveCompleted2 must keep that exact
		// name.
		PlayAnimation(
			clipName: "leave",
			callback:"OnLeaveCompleted2");
	}
	
	public void OnLeaveCompleted2() {
		manager.PopPage();
	}
	
	private void CleanPart() {
		contents = null;
	}
	
	private void CleanUp() {
		CleanPart();
		panel = null;
		scrollPanel = null;
	}
	
	/// <summary>
	/// Destroys only the contents and keeps the panel. Since contents becomes null, a later
	/// SetupUIWidgets call rebuilds it under the same panel.
	/// </summary>
	private void FakeHiding() {
		Component.Destroy(contents);
		CleanPart();
	}
	
	/// <summary>
	/// Recomputed on every access, including from UpdateArrows. It keeps available purchase
	/// activities whose parameter 4 is 0 or 2, and looks up each group by parameter 0 in the player
	/// data.
	/// </summary>
	private BattlePageItem.Data[] itemDatas {
		get { 
			System.Collections.Generic.List<Game.Activity> activities =
				Game.GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.Purchase);
			
			var aviables = activities.FindAll(x => x.IsAvailable);
			
			System.Collections.Generic.List<BattlePageItem.Data> datas = new System.Collections.Generic.List<BattlePageItem.Data>();
			foreach (Game.Activity activity in aviables) {
				int levelID = activity.Info.m_Parameters[0];
				
				switch (activity.Info.m_Parameters[4]) {
					case 0: 
					{
						BattlePageItem.Data data = new BattlePageItem.Data();
						data.activity = activity;
						data.levelGroup = Game.GameApp.Instance.SelfData.GetLevelGroup(levelID);
						data.type = BattlePageItem.ItemType.Store;
						
						datas.Add(data);
					}
					break;
					// 派遣任務完成
					case 2:
					{
						BattlePageItem.Data data = new BattlePageItem.Data();
						data.activity = activity;
						data.levelGroup = Game.GameApp.Instance.SelfData.GetLevelGroup(levelID);
						data.type = BattlePageItem.ItemType.Store;
						
						datas.Add(data);
					}
					break;
				}
			}
			return datas.ToArray();
		}
	}
	
	/// <summary>
	/// The infoWidget accessors read fixed slots 0 to 4 of the collector: title, content, bottom
	/// label, OK and cancel.
	/// </summary>
	private UILabel info_Title {
		get { return (infoWidget.collects[0] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UILabel info_Content {
		get { return (infoWidget.collects[1] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UILabel info_Bottom {
		get { return (infoWidget.collects[2] as GameObject).GetComponent<UILabel>(); } 
	}
	
	private GameObject info_ok {
		get { return infoWidget.collects[3] as GameObject; }
	}
	
	private GameObject info_cancel {
		get { return infoWidget.collects[4] as GameObject; }
	}

	private void Start() {
	}
	
	private void SetupUIWidgets(GameObject parent) {
		
		// Contents already exist, so the page is built and a second Show does nothing.
		if (contents != null) {
			return;
		}
		
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "ActivityPurchasePagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		// DayPassPage用完了嗎，用完了放我在出來，喵
		if (DayPassPage.DayPast && !CourseManager.IsTraining) {
			manager.PushPage("DayPassPage");
		}
		
		// 內容物間的容器
		contents = NGUITools.AddChild(panel);
		contents.name = "ActivityPurchasePageContents";
		contents.transform.localPosition = Vector3.zero;

		SetupAniTop();
		
		SetupItems();
		
		SetupArrow();
		
		// The animations must exist before PlayAnimation runs, and SetupItems must already have
		// created scrollPanel because PlayAnimation calls ExtractItems on it.
		SetupAnimations();
		EnterPage(0);
		PlayAnimation("enter", null);
	}
	
	private void SetupAniTop() {
		var top = UIGeneralTopTitle.ShowTopTitle(
			parent: contents,
			szTitle: MainUIGeneral.FormatString(5024007),
			szBackBtnText: CommonData.Instance.TranslatedString(5000011),
			onClickedBack: OnAniTopBtnClick);
		
		top.gameObject.name = "Ani_Top";
	}
	
	private void SetupItems() {
		TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
		prop.itemPrefab = Resources.Load(
			path: "UILocal/Prefabs/ActivityPageItem") as GameObject;
		
		prop.pageDistance = 1024.0f;
		prop.Data = itemDatas;
		prop.layoutCallback = LayoutItems;
		prop.makeItemCallback = MakeItem;
		// Six items per page matches the six slots in LayoutItems and the divisor in UpdateArrows.
		prop.itemsPerPage = 6;
		prop.btnClickedCallback = OnBtnClicked;
		prop.scrollPageChanged = OnPageChanged;
		prop.pageIdxLabelPrefab = Resources.Load(
			path: "UILocal/Prefabs/SimpleLabel") as GameObject;
		
		prop.pageIdxPosition = new Vector3(0f, -196.0f, -1.0f);
		
		scrollPanel = TouchScrollPanel.CreatePanel(
			parent: contents,
			panelPrefab: Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject,
			properties: prop);
	}
	
	private void SetupArrow() {
		GameObject arrow = NGUITools.AddChild(
			parent: contents,
			prefab: Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		
		arrow.name = "Ani_Arrow";
		leftArrow = arrow.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "battleroundpageswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftArrow);
		
		rightArrow = arrow.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "battleroundpageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightArrow);
		
		// Uses the same vertical shift as the item grid so the arrows line up with it.
		arrow.transform.localPosition = new Vector3(0.0f, itemYShift, -1.0f);
	}
	
	private void SetupAnimations() {
		// Clips are added only once; an existing Animation component is reused.
		if (contents.animation==null) {
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	/// <summary>
	/// The callback fires a fixed 0.25 seconds later, whatever the clip length.
	/// </summary>
	private void PlayAnimation(string clipName, string callback) {
		
		scrollPanel.ExtractItems();
		
		contents.animation.Play(clipName);
		
		if (callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	
	/// <summary>
	/// Slots 0 to 2 form the left column and 3 to 5 the right. Within a column the rows are top,
	/// middle and bottom, with every row shifted by itemYShift. Example: slot 0 is at (-210, 90),
	/// slot 4 at (210, -15), slot 5 at (210, -120). aniItems must hold at least six objects.
	/// </summary>
	private void LayoutItems(GameObject[] aniItems) {
		for (var ii=0;ii<6;++ii) {
			Vector3 pos;
			pos = new Vector3();
			
			// 左半部還是右半部
			if (ii/3 == 0) {
				pos.x = -itemUnit.x;
			} else {
				pos.x = itemUnit.x;
			}
			
			switch (ii%3) 
			{
				case 0:
					pos.y = itemUnit.y;
					break;
				case 2:
					pos.y = -itemUnit.y;
					break;
				default:
					break;
			}
			
			pos.y += itemYShift;
			aniItems[ii].transform.localPosition = pos;
		}
	}
	
	private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter) {
		
		// 掛上資料
		BattlePageItem pageItem = aniItem.GetComponent<BattlePageItem>();
		pageItem.ItemData = data as BattlePageItem.Data;
		
		if(pageItem.button != null) {
			GameObject btn = pageItem.button.gameObject;
			// Clicks go to the scroll panel under the method name it supplies, not to this page
			// directly.
			MainUIGeneral.AddUIButtonMessage(btn, scrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(btn);
		}
	}
	
	private void EnterPage(int to) {
		page = to;
		scrollPanel.Page = to;
		
	}
	
	/// <summary>
	/// Keeps page in step when the user swipes rather than using the arrows.
	/// </summary>
	private void OnPageChanged(TouchScrollPanel src) {
		page = scrollPanel.Page;
		UpdateArrows();
	}
	
	public void EnterPreviousPage() {
		scrollPanel.PrevPage();
		UpdateArrows();
	}
	
	public void EnterNextPage() {
		scrollPanel.NextPage();
		UpdateArrows();
	}
	
	private void UpdateArrows() {
		int items = itemDatas.Length;
		// count is the index of the last page. Examples: 6 items gives 0, 7 gives 1, 12 gives 1.
		// With 0 items it is -1, so both arrows hide on page 0.
		int count = (items / 6) + (items % 6 == 0 ? -1 : 0);
		if (page == 0) {
			leftArrow.SetActive(false);
		} else {
			leftArrow.SetActive(true);
		}
		if (page >= count) {
			rightArrow.SetActive(false);
		} else {
			rightArrow.SetActive(true);
		}
	}

    private void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }
}
