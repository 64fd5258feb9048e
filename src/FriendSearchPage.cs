using UnityEngine;

using Game;

/// <summary>
/// Looks a player up by the id typed in (contact/getInfo) and offers to send that player a friend
/// request (contact/invite) in a FriendAddDialog. Pushed by FriendPage's search button and by
/// GachaPage; back pops to the page that pushed it.
/// </summary>
public class FriendSearchPage : UIPageManager.UIPage
{
	/// <summary>
	/// The search contents: a WidgetsCollector of 0 the id input, 1 the search button (with a
	/// child "Label").
	/// </summary>
	public GameObject contentsPrefab;

	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetCollector;

	/// <summary>
	/// The text shown for each InviteResult, in the enum's order.
	/// </summary>
	private static readonly int[] inviteResultTextIDs = { 5000927, 5000929, 5000928, 5000941, 5000942, 5000930, 5000943 };

	public override string Name
	{
		get { return "FriendSearchPage"; }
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
		if (contents != null)
		{
			return;
		}
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "FriendSearchPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "FriendSearchPageContents";

		UIGeneralTopTitle title = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000903),
			CommonData.Instance.TranslatedString(5000011), OnBackClicked, null, null);
		title.gameObject.name = "Ani_Top";

		widgetCollector = NGUITools.AddChild(contents, contentsPrefab).GetComponent<WidgetsCollector>();
		GameObject searchButton = widgetCollector.collects[1] as GameObject;
		searchButton.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000903);
		MainUIGeneral.AddUIButtonMessage(searchButton, gameObject, "OnSearchClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(searchButton, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(searchButton);
	}

	public override void Hide()
	{
		DestroyImmediate(panel);
		panel = null;
		contents = null;
		widgetCollector = null;
	}

	private UIInput IDInput
	{
		get { return (widgetCollector.collects[0] as GameObject).GetComponent<UIInput>(); }
	}

	public void OnSearchClicked(GameObject src)
	{
		string id = IDInput.text.Trim();
		if (id.Length == 0)
		{
			return;
		}
		GameApp.Instance.MsgHandler.Listener.OnSearchContactInfo = OnSearchContactInfo;
		GameApp.Instance.MsgHandler.SearchContactInfo(id);
	}

	private void OnSearchContactInfo(WebMsg msg)
	{
		GetContactInfoMsg info = msg as GetContactInfoMsg;
		if (contents == null || msg.ErrorCode != ErrorCode.OK)
		{
			return;
		}
		if (!info.IsFound || info.ContactInfo == null)
		{
			UIMessageBox.Show(PagePanel, 5000903, 5000942, 5000014, null);
			return;
		}
		FriendAddDialog.Show(contents, info.ContactInfo, OnInviteClicked, null);
	}

	private void OnInviteClicked(FriendAddDialog src)
	{
		GameApp.Instance.MsgHandler.Listener.OnInviteFriend = OnInviteFriend;
		GameApp.Instance.MsgHandler.InviteFriend(src.Info.ID);
	}

	private void OnInviteFriend(WebMsg msg)
	{
		if (contents == null || msg.ErrorCode != ErrorCode.OK)
		{
			return;
		}
		UIMessageBox.Show(PagePanel, 5000924, inviteResultTextIDs[(int)(msg as InviteFriendMsg).m_Result], 5000014, null);
	}

	public void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		manager.PopPage();
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
