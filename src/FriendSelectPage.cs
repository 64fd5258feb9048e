using UnityEngine;

using Game;

/// <summary>
/// A list of contacts, a page at a time. The page that pushes it says through
/// FriendSelectPageCaller which list: the friends (a click shows the friend, whose card can be
/// looked at or who can be removed), the friend requests (each item's accept and decline buttons
/// answer the request), or the helpers for the battle about to start (friends first, then other
/// players, fetched from the server when there are none yet or Main asks for a refresh; a click
/// takes the helper and goes on to BattleCheckPage).
/// </summary>
public class FriendSelectPage : UIPageManager.UIPage
{
	public enum Type
	{
		FriendSelect,
		FriendRequest,
		BattleSelect,
		/// <summary>
		/// Not a list: an item showing a contact in a dialog.
		/// </summary>
		FriendCheck,
	}

	/// <summary>
	/// A page that pushes this one; PageToShow is the list it wants.
	/// </summary>
	public interface FriendSelectPageCaller
	{
		FriendSelectPage.Type PageToShow { get; }
	}

	public AnimationClip[] contentsAni;

	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private TouchScrollPanel itemPanel;
	private GameObject leftArrow;
	private GameObject rightArrow;
	private Type pageToShow = Type.FriendSelect;
	private int page = 0;
	private string nextPage;

	private const int itemsPerPage = 6;
	private Vector2 itemUnit = new Vector2(210f, 105f);
	private float itemYShift = -15f;

	public override string Name
	{
		get { return "FriendSelectPage"; }
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public override void Show(UIPageManager.UIPage p)
	{
		// The page under this one is the caller again when a page pushed from here is popped.
		FriendSelectPageCaller caller = p as FriendSelectPageCaller;
		if (caller != null && caller.PageToShow != pageToShow)
		{
			pageToShow = caller.PageToShow;
			page = 0;
		}
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
	}

	private PlayerData playerData
	{
		get { return GameApp.Instance.SelfData; }
	}

	/// <summary>
	/// The contacts of the list shown.
	/// </summary>
	private ContactInfo[] ListData
	{
		get
		{
			switch (pageToShow)
			{
			case Type.FriendRequest:
				return playerData.Inviters.ToList().ToArray();
			case Type.BattleSelect:
				return playerData.Helpers.ToArray();
			default:
				return playerData.Friends.ToList().ToArray();
			}
		}
	}

	private string TitleString
	{
		get
		{
			switch (pageToShow)
			{
			case Type.FriendRequest:
				return CommonData.Instance.TranslatedString(5000904);
			case Type.BattleSelect:
				return Main.Instance.CurrentLevel.Info.Name;
			default:
				return CommonData.Instance.TranslatedString(5000902);
			}
		}
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// Contents still there mean the page is built: a page pushed over it was popped.
		if (contents != null)
		{
			return;
		}

		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "FriendSelectPagePanel";
			panel.AddComponent<UIPanel>();
		}

		contents = NGUITools.AddChild(panel);
		contents.name = "FriendSelectPageContents";
		contents.transform.localPosition = Vector3.zero;

		SetupAniTop();
		SetupArrow();
		SetupAnimations();

		if (pageToShow == Type.BattleSelect && (Main.Instance.RefreashHelperList || playerData.Helpers.Count == 0))
		{
			// The list is built when the helpers come.
			GameApp.Instance.MsgHandler.Listener.OnGetHelperList = OnGetHelperList;
			GameApp.Instance.MsgHandler.GetHelperList();
		}
		else
		{
			SetupItems();
		}

		PlayAnimation("enter", null);
	}

	private void SetupAniTop()
	{
		UIGeneralTopTitle title = UIGeneralTopTitle.ShowTopTitle(contents, TitleString,
			CommonData.Instance.TranslatedString(5000011), OnBackClicked, null, null);
		title.gameObject.name = "Ani_Top";
	}

	private void SetupItems()
	{
		TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
		prop.itemPrefab = Resources.Load("UILocal/Prefabs/FriendSelectPageItem") as GameObject;
		prop.pageDistance = 1024f;
		prop.Data = ListData;
		prop.layoutCallback = LayoutItems;
		prop.makeItemCallback = MakeItem;
		prop.itemsPerPage = itemsPerPage;
		prop.btnClickedCallback = OnBtnClicked;
		prop.scrollPageChanged = OnPageChanged;
		prop.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		prop.pageIdxPosition = new Vector3(0f, -196f, -1f);
		itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, prop);

		EnterPage(page);
	}

	private void SetupArrow()
	{
		GameObject arrows = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		arrows.name = "Ani_Arrow";

		leftArrow = arrows.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "friendselectpageswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftArrow);

		rightArrow = arrows.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "friendselectpageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightArrow);

		arrows.transform.localPosition = new Vector3(0f, itemYShift, -1f);
		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
	}

	private void SetupAnimations()
	{
		// Without both clips the page changes without a transition.
		if (contents.animation == null && contentsAni != null && contentsAni.Length >= 2)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}

	private void PlayAnimation(string clipName, string callback)
	{
		if (itemPanel != null)
		{
			itemPanel.ExtractItems();
		}
		if (contents.animation != null)
		{
			contents.animation.Play(clipName);
		}
		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}

	/// <summary>
	/// Six slots in two columns of three: 0 to 2 on the left, 3 to 5 on the right.
	/// </summary>
	private void LayoutItems(GameObject[] items)
	{
		for (int i = 0; i < items.Length; i++)
		{
			Vector3 pos = new Vector3();
			pos.x = i / 3 == 0 ? -itemUnit.x : itemUnit.x;
			pos.y = itemUnit.y * (1 - i % 3) + itemYShift;
			items[i].transform.localPosition = pos;
		}
	}

	private void MakeItem(GameObject item, object data, string callbackAdapter)
	{
		FriendSelectItem fsi = item.GetComponent<FriendSelectItem>();
		fsi.type = pageToShow;
		fsi.ContactInfo = data as ContactInfo;

		if (pageToShow == Type.FriendRequest)
		{
			AddItemButton(fsi.AcceptButton, callbackAdapter);
			AddItemButton(fsi.DeclineButton, callbackAdapter);
		}
		else
		{
			AddItemButton(fsi.Button, callbackAdapter);
		}
	}

	private void AddItemButton(GameObject button, string callbackAdapter)
	{
		// Items are made again on every page, so the button parts are added once.
		if (button.GetComponent<UIButtonMessage>() == null)
		{
			MainUIGeneral.AddUIButtonMessage(button, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(button);
		}
	}

	private void OnGetHelperList(WebMsg msg)
	{
		// The reply may come after the page was left.
		if (contents == null || msg.ErrorCode != ErrorCode.OK)
		{
			return;
		}
		Main.Instance.RefreashHelperList = false;
		SetupItems();
	}

	public void OnBtnClicked(GameObject src)
	{
		// A click during the leave transition is ignored.
		if (IsInvoking("OnLeaveCompleted"))
		{
			return;
		}
		FriendSelectItem item = NGUITools.FindInParents<FriendSelectItem>(src);
		ContactInfo info = item.ContactInfo;
		switch (pageToShow)
		{
		case Type.BattleSelect:
			Main.Instance.HelperInfo = info;
			nextPage = "BattleCheckPage";
			PlayAnimation("leave", "OnLeaveCompleted");
			break;
		case Type.FriendRequest:
			GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnContactsChanged;
			GameApp.Instance.MsgHandler.ReplyInvitation(info.ID, src == item.AcceptButton);
			break;
		default:
			FriendDataDialog.Show(contents, info, OnRemoveFriend);
			break;
		}
	}

	private void OnRemoveFriend(FriendAddDialog src)
	{
		GameApp.Instance.MsgHandler.Listener.OnRemoveFriend = OnContactsChanged;
		GameApp.Instance.MsgHandler.RemoveFriend(src.Info.ID);
	}

	/// <summary>
	/// The server has answered a reply to a request or a removal: the list shows the contacts as
	/// they are now.
	/// </summary>
	private void OnContactsChanged(WebMsg msg)
	{
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Friend);
		if (contents == null || itemPanel == null)
		{
			return;
		}
		itemPanel.Data = ListData;
		page = itemPanel.Page;
		UpdateArrows();
	}

	public void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		PlayAnimation("leave", "OnLeaveCompleted2");
	}

	public void OnLeaveCompleted()
	{
		// Only the contents go; the panel stays for the way back.
		FakeHiding();
		manager.PushPage(nextPage);
	}

	public void OnLeaveCompleted2()
	{
		manager.PopPage();
	}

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

	private void EnterPage(int to)
	{
		page = to;
		itemPanel.Page = to;
	}

	private void OnPageChanged(TouchScrollPanel src)
	{
		page = itemPanel.Page;
		UpdateArrows();
	}

	private void UpdateArrows()
	{
		int count = itemPanel.Data.Length;
		// Index of the last page: 12 contacts give 1, 13 give 2, none gives -1.
		int lastPage = count / itemsPerPage + (count % itemsPerPage == 0 ? -1 : 0);
		leftArrow.SetActive(page > 0);
		rightArrow.SetActive(page < lastPage);
	}

	private void FakeHiding()
	{
		DestroyImmediate(contents);
		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
		itemPanel = null;
		leftArrow = null;
		rightArrow = null;
	}

	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}

	void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
}
