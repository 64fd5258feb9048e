using UnityEngine;
using Game;

/// <summary>
/// Clears the stage chosen on BattleCheckPage without playing it: pushed by
/// BattleCheckPage.EnterQuickBattle, it sends level/quickBattle for the current level, card group
/// and helper and shows what came back, the money, the exp and the cards. The first
/// GetQuickBattleMaxFreeTimes quick battles of a day are free, each one after that costs
/// GetQuickBattleSilverCost money, which the player must have. OK goes back to the check page.
/// </summary>
public class QuickBattlePage : UIPageManager.UIPage
{
	private UIPageManager manager;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgets;

	private float cardXShift = 110f;

	UILabel Title { get { return (widgets.collects[0] as GameObject).GetComponent<UILabel>(); } }

	UILabel Money { get { return (widgets.collects[1] as GameObject).GetComponent<UILabel>(); } }

	UILabel Exp { get { return (widgets.collects[2] as GameObject).GetComponent<UILabel>(); } }

	GameObject Cards { get { return widgets.collects[3] as GameObject; } }

	GameObject OKButton { get { return widgets.collects[4] as GameObject; } }

	UILabel OKLabel { get { return (widgets.collects[5] as GameObject).GetComponent<UILabel>(); } }

	public override string Name
	{
		get { return "QuickBattlePage"; }
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	/// <summary>
	/// The check page under this one gives its place to the result; it is built again when this page
	/// is popped.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		if (contents != null)
		{
			return;
		}
		ILinkedPage linkedPage = p as ILinkedPage;
		if (linkedPage != null)
		{
			linkedPage.LinkedHide();
		}
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "QuickBattlePagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/QuickBattlePageContents") as GameObject);
		contents.name = "QuickBattlePageContents";
		widgets = contents.GetComponent<WidgetsCollector>();
		Title.text = CommonData.Instance.TranslatedString(5022005) + " ~ " + Main.Instance.CurrentLevel.Info.Name;
		OKLabel.text = CommonData.Instance.TranslatedString(5000014);
		MainUIGeneral.AddUIButtonMessage(OKButton, gameObject, "OnOKClicked");
		MainUIGeneral.AddUIButtonSoundPlayer(OKButton, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(OKButton);
		OKButton.SetActive(false);

		PlayerData playerData = GameApp.Instance.SelfData;
		int cost = playerData.QuickBattleTimes >= CommonData.Instance.GameSettings.GetQuickBattleMaxFreeTimes()
			? CommonData.Instance.GameSettings.GetQuickBattleSilverCost() : 0;
		if (playerData.SilverCoin < cost)
		{
			UIMessageBox.Show(PagePanel, string.Empty, CommonData.Instance.TranslatedString(5020011),
				CommonData.Instance.TranslatedString(5000014), OnOKClicked);
			return;
		}
		GameApp.Instance.MsgHandler.QuickBattle(Main.Instance.CurrentLevel.Info.m_ID, playerData.CurrentGroupID,
			Main.Instance.HelperID, OnQuickBattle);
	}

	public override void Hide()
	{
		DestroyImmediate(panel);
		panel = null;
		contents = null;
		widgets = null;
	}

	/// <summary>
	/// The reply is already applied to the player (attributes, cards, reikis): the top frame shows
	/// it, and this page what the battle brought.
	/// </summary>
	private void OnQuickBattle(WebMsg msg)
	{
		// The reply may come after the page was left.
		if (contents == null)
		{
			return;
		}
		QuickBattleMsg result = msg as QuickBattleMsg;
		Main.Instance.RefreshUserInfo();
		Money.text = CommonData.Instance.TranslatedString(5000052) + " +" + result.m_Money;
		Exp.text = CommonData.Instance.TranslatedString(5000053) + " +" + result.m_Exp;
		for (int i = 0; i < result.m_CardList.Count; i++)
		{
			CardButton card = NGUITools.AddChild(Cards, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			card.transform.localPosition = new Vector3(cardXShift * (i - (result.m_CardList.Count - 1) / 2f), 0f, -1f);
			card.ShowRewardIconButton(result.m_CardList[i]);
		}
		OKButton.SetActive(true);
	}

	public void OnOKClicked()
	{
		manager.PopPage();
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
