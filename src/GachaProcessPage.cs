/*
 * Hosts one gacha type, chosen by the GachaEngine read from the calling page. It builds the page
 * widgets under its own panel, sends buy requests when a pull button is pressed, and plays the
 * reveal for the cards that come back. Show takes the engine from a GachaCaller and calls
 * SetupUIWidgets; setup stops at a packet-full dialog when the album is over capacity.
 * OnBtnClicked checks the player's currency, blocks the buttons and registers GachaBought as the
 * reply handler. On a successful purchase GachaBought shuffles and stores the cards and plays
 * "leave"; OnLeaveCompleted then runs the pull animation, CardTextureDisplay and finally
 * ReceiveCardDialog or CardInfoExPage. While receivedCards is set a reveal is in progress and Show
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;
using Algorithms;

public class GachaProcessPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;

	/// <summary>
	/// Set in Show from the caller; nearly every member reads it, so Show must succeed before any
	/// setup runs.
	/// </summary>
	private GachaEngine engine = null;

	/// <summary>
	/// Becomes non-null once the packet-full dialog is shown, so CheckPacketFull opens that dialog
	/// at most once for this page.
	/// </summary>
	private PacketFullDialog fullDialog = null;

	/// <summary>
	/// Holds the back button and the pull buttons whose BoxColliders EnableAllButton toggles; a new
	/// list is made on each setup.
	/// </summary>
	private List<GameObject> pageBtns = null;

	/// <summary>
	/// Holds the cards from the last successful purchase; non-null while the reveal runs, which
	/// makes Show return early.
	/// </summary>
	private Card[] receivedCards = null;

	/// <summary>
	/// The panel is the root created under the caller's panel. Contents is its child and is
	/// destroyed and rebuilt on its own, so the panel outlives the reveal animations.
	/// </summary>
	private	GameObject			panel		= null;
	private GameObject			contents	= null;
	private WidgetsCollector	widgetCollector = null;
	private ABAssetModel		assetModel	= null;
	private UIPageManager		manager		= null;

	/// <summary>
	/// Removes "Panel" from the engine's panel name, so "GachaFriendPagePanel" gives
	/// "GachaFriendPage".
	/// </summary>
	override public string				Name									{ get { return engine.PanelName.Replace("Panel", string.Empty); } }
	override public void				Show(UIPageManager.UIPage p)		
	{
		// A pending reveal leaves the page as it is, and a caller that is not a GachaCaller sets
		// no engine.
		if (receivedCards != null) { return; }
		var gachaCaller = p as GachaCaller;
		if (gachaCaller == null) { return; }
		engine = gachaCaller.Engine;
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	/// <summary>
	/// The album counts as full only when its count is strictly above capacity. When full, this
	/// tears down the contents, shows the dialog once and restores the bottom buttons, then returns
	/// false so setup stops.
	/// </summary>
	private bool CheckPacketFull()
	{
		if (GameApp.Instance.SelfData.CardAlbum.Count > GameApp.Instance.SelfData.CardCapacity)
		{
			if (fullDialog == null)
			{
				FakeHiding();
				fullDialog = PacketFullDialog.Show(PagePanel.gameObject, manager);
				Main.Instance.HideBottomButtons(false);
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Destroys the whole panel at once and clears every reference, including receivedCards, so the
	/// next Show builds from scratch.
	/// </summary>
	override public void				Hide()													{ DestroyImmediate(panel); CleanUp(); Main.Instance.HideBottomButtons(false); }
	override public UIPanel				PagePanel												{ get { return panel.GetComponent<UIPanel>(); } }
	override public void				Initialize(UIPageManager manager)						{ this.manager = manager; }
	// gacha btn
	public void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

		// Buttons stay blocked until a reply arrives; each path that refuses the purchase locally
		// turns them back on.
		EnableAllButton(false);
		// Routes the server's reply to this page's GachaBought.
		GameApp.Instance.MsgHandler.Listener.OnBuyGacha = GachaBought;
		if (src == Gacha1Btn)
		{
			if (engine.MyCurrency < engine.Price(1))
			{
				// Gold-coin gachas add a second button that leads to the coin store through
				// LeaveToBuyGoldPage; other currencies only inform.
				if (engine.GachaItemData.feeType == "GoldCoin")
				{ 
					UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5000031), MainUIGeneral.FormatString(engine.MoneyNotEnoughID), MainUIGeneral.FormatString(5000014), null, MainUIGeneral.FormatString(5006007), LeaveToBuyGoldPage);
				}
				else
				{ 
					UIMessageBox.Show(PagePanel, 5000031, engine.MoneyNotEnoughID, 5000014, null);
				}
				EnableAllButton(true);
			}
			else
			if (engine.Type == GachaType.General && !GameApp.Instance.SelfData.NewbieGachaRecord)
			{
				GameApp.Instance.MsgHandler.BuyGacha(GachaType.Newbie, 1);
			}
			else 
			{
				GameApp.Instance.MsgHandler.BuyGacha(engine.Type, 1);
			}
		}
		else if (src == Gacha10Btn) 
		{
			// The multi-pull needs a second fee entry, because the count requested is
			// PriceData[1].num and not a fixed 10.
			if (engine.PriceData.Count > 1)
			{
				if (engine.MyCurrency < engine.Price(10))
				{
					if (engine.GachaItemData.feeType == "GoldCoin")
					{
						UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5000031), MainUIGeneral.FormatString(engine.MoneyNotEnoughID), MainUIGeneral.FormatString(5000014), null, MainUIGeneral.FormatString(5006007), LeaveToBuyGoldPage);
					}
					else
					{
                        UIMessageBox.Show(PagePanel, 5000031, engine.MoneyNotEnoughID, 5000014, null);
					}
					EnableAllButton(true);
				}
				else
				{
                    // With fees [{num 1, price 300}, {num 10, price 2800}] this requests 10 cards.
                    GameApp.Instance.MsgHandler.BuyGacha(engine.Type, engine.PriceData[1].num);
				}
			}
		}
		
	}
	/// <summary>
	/// The engine hook and the stat update run first, even when the contents are gone; only after
	/// them does it return early if contents is null.
	/// </summary>
	public void GachaBought(WebMsg msg)
	{
		engine.OnGachaBought();
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.FriendGacha); 

		if (contents == null) { return; }
		Game.BuyGachaMsg cardMsg = msg as Game.BuyGachaMsg;

		if (cardMsg.ErrorCode == ErrorCode.Success)
		{
			if (engine.Type != GachaType.General)
			{
				ValuePotion.Instance.TrackEvent("purchase_gacha", cardMsg.m_Charge);
			}
			CourseManager.Instance.NextStepForSendMessage();
			// The returned list is reordered in place before it is copied into receivedCards.
			cardMsg.m_CardList.Shuffle();
			receivedCards = cardMsg.m_CardList.ToArray();
			// OnLeaveCompleted is called by name 0.25 s after the leave clip starts.
			PlayAnimation("leave", "OnLeaveCompleted");
		}
		else
		{
			Debug.LogError("Error: " + cardMsg.ErrorCode);
			EnableAllButton(true);
		}
	}

	/// <summary>
	/// Removes the contents; several cards get the multi-pull animation, and a single card gets a
	/// sound chosen by its rank.
	/// </summary>
	public void OnLeaveCompleted()
	{
		FakeHiding();
		if (receivedCards.Length > 1)
		{
			GachaAnimation.ShowMultiGacha(panel, new Vector3(0, 0, -1), ShowCardTextureDisplay);
		}
		else
		{
			GachaAnimation.Show(panel, new Vector3(0, 0, -1), GetGachaSFXIndex(receivedCards[0]), ShowCardTextureDisplay);
		}
	}

	/// <summary>
	/// Plays the cancel sound, blocks the buttons and pops the page 0.25 s after the leave clip
	/// starts.
	/// </summary>
	public void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		EnableAllButton(false);
		PlayAnimation("leave", "OnLeaveCompleted3");
	}
	public void OnLeaveCompleted3()
	{
		manager.PopPage();
	}

	/// <summary>
	/// Reached by a screen click on the texture display. Several cards open ReceiveCardDialog; one
	/// card pushes CardInfoExPage in big-picture mode. Both paths return through ReceiveCardBack.
	/// </summary>
	public void ShowReciveCard(UIPageAnimation page)
	{
		if (receivedCards.Length > 1)
		{
			ReceiveCardDialog.Show(panel, receivedCards, ReceiveCardBack);
		}
		else
		{
			Main.Instance.InfoPageCard = receivedCards[0];
			Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
			Main.Instance.bottomHideState = true;
			CardInfoExPage pageCard = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
			pageCard.PopAction = ReceiveCardBack;
		}
	}

	public void ShowCardTextureDisplay()
	{
		CardTextureDisplay.Properties property = new CardTextureDisplay.Properties();
		property.card = receivedCards;
		property.OnScreenClick = ShowReciveCard;
		property.type = CardTextureDisplay.DisplayType.MultiGacha;
		// The bottom button state is true only when more than one card was received.
		property.bootomBtnState = receivedCards.Length > 1 ? true : false;
		CardTextureDisplay.Show(panel, new Vector3(0, 0, -1), property);
	}

	#region important widget
	/// <summary>
	/// These getters index the collector made in SetupMain, so they only work while the contents
	/// exist; CleanPart drops the collector.
	/// </summary>
	private GameObject		Gacha1Btn { get { return widgetCollector.collects[0] as GameObject; } }
	private GameObject		Gacha10Btn { get { return widgetCollector.collects[1] as GameObject; } }
	private UILabel			Label1	{ get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
	private UILabel			Label2	{ get { return (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>(); } }
	private UILabel			Label3	{ get { return (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>(); } }
	private UILabel			Title	{ get { return (widgetCollector.collects[7] as GameObject).GetComponent<UILabel>(); } }
	private UITexture		Girgle	{ get { return (widgetCollector.collects[8] as GameObject).GetComponent<UITexture>(); } }
	#endregion

	/// <summary>
	/// Returns if the contents already exist. The panel is made once and reused, so a null parent
	/// works as long as the panel is there.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if (contents != null) { return; }

		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = engine.PanelName;
			panel.AddComponent<UIPanel>();
		}
		// The check runs after the panel exists, because the dialog is shown on PagePanel.
		if (CheckPacketFull() == false) { return; }

		contents = NGUITools.AddChild(panel);
		contents.name = engine.PanelName + "Contents";
		contents.transform.localPosition	= new Vector3();
		pageBtns = new List<GameObject>();

		// 設置page face 相關
		SetupAniTop();
		SetupMain();
		// Clips must be added before "enter" is played on the next steps.
		SetupAnimations();
		Main.Instance.HideBottomButtons(true);
		PlayAnimation("enter", null);
	}

	/// <summary>
	/// The callback is invoked by name after a fixed 0.25 s, whatever the clip's length, so it must
	/// name a method on this component.
	/// </summary>
	private void PlayAnimation( string clipName, string callback )
	{
		contents.animation.Play(clipName);
		if (callback != null) { base.Invoke(callback, 0.25f); }
	}

	void SetupAniTop()
	{
		UIGeneralTopTitle dlg =  UIGeneralTopTitle.ShowTopTitle(contents,
																CommonData.Instance.TranslatedString(engine.TitleID),
																CommonData.Instance.TranslatedString(5000011),
																OnBackClicked, null, null);
		dlg.gameObject.name = "Ani_Top";
		// The back button joins pageBtns so a purchase in flight blocks it too.
		pageBtns.Add(dlg.leftButton.gameObject);
	}
	void SetupMain()
	{
		// Loads the contents prefab. Its WidgetsCollector slots back the widget getters used just
		// after this.
		widgetCollector		= NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GachaProcessContents") as GameObject).GetComponent<WidgetsCollector>();
		SetupBtn(Gacha1Btn,engine.ButtonLabelID, "1",1, engine.Price(1));
		Gacha1Btn.transform.localPosition = engine.Btn1Position;
		// The second button is shown only when a fee entry for 10 pulls exists.
		if (engine.Enable10Btn)
		{
			NGUITools.SetActive(Gacha10Btn, true);
			SetupBtn(Gacha10Btn, engine.ButtonLabelID, "10", 10, engine.Price(10));
		}
		else
		{ 
			Gacha10Btn.SetActive(false);
		}
			
		Label1.text			= string.Format(MainUIGeneral.FormatString(engine.InformationID1),"[0CFF00]" + engine.Cost.ToString() + "[-]");
		Title.text			= CommonData.Instance.TranslatedString(engine.TitleInfoID);
		RefreshCurrency();
		assetModel = new ABAssetModel();
		// The figure texture stays hidden until the asset load finishes and OnTextureLoaded sets
		// it.
		Girgle.enabled = false;
		assetModel.GetAsset("Texture/Figure/k02_p70", OnTextureLoaded);
	}

	private void OnTextureLoaded(Object texture)
	{
		assetModel = null;
		Girgle.enabled = true;
		Girgle.mainTexture = texture as Texture;
	}

	/// <summary>
	/// The values a and b fill {0} and {1} of the button text, and courseNumber names the button
	/// for CourseManager. Clicks go to OnBtnClicked.
	/// </summary>
	void SetupBtn(GameObject button, int textID,string courseNumber, int a, int b)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(textID), a, b);
		MainUIGeneral.AddCourseButton(button, engine.CourseCategory, courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
		pageBtns.Add(button);
	}

	void SetupAnimations()
	{
		// Contents is a new object on each setup, so both clips are normally added each time;
		// contentsAni[0] is "enter" and contentsAni[1] is "leave".
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}

	void RefreshCurrency()
	{
		string highColor = "[00DFFF]";
		// The counts turn red when the player cannot afford one pull at Cost.
		if (engine.MyCurrency < engine.Cost) { highColor = "[FF0000]"; };
		Label2.text = string.Format(MainUIGeneral.FormatString(engine.InformationID2), highColor + engine.MyCurrency.ToString() + "[-]");
		// Shows whole pulls affordable by integer division, so 950 at a Cost of 300 shows 3.
		Label3.text = string.Format(MainUIGeneral.FormatString(engine.InformationID3), highColor + (engine.MyCurrency / engine.Cost).ToString() + "[-]");
	}
	void LeaveToBuyGoldPage()
	{
		PlayAnimation("leave", "EnterBuyGoldPage");
	}
	/// <summary>
	/// Tears down the contents and shows the bottom buttons before pushing the coin store page.
	/// </summary>
	void EnterBuyGoldPage()
	{
		FakeHiding();
        Main.Instance.HideBottomButtons(false);
		manager.PushPage("StoreCoinSelectPage");	
	}
	/// <summary>
	/// 清除widgets (NGUI clean collider by Hide)
	/// </summary>
	void FakeHiding()
	{
		// Destroy takes effect at the end of the frame, but CleanPart clears the references now,
		// so contents == null checks see them gone at once.
		Destroy(contents);
		CleanPart();
	}
	/// <summary>
	/// Returns the smaller of 10 and the pulls affordable, so 950 at a Cost of 300 gives 3.
	/// </summary>
	int CaculateBuyCount()
	{ 
		int opvalue = 10;
		int count = opvalue;
		int avaliable = (engine.MyCurrency / engine.Cost);
		count = count < avaliable ? count : avaliable;
		return count;
	}
	/// <summary>
	/// Ranks 0 to 2 map to 0, 3 to 1, 4 to 2 and 5 to 3; any other rank keeps 0.
	/// </summary>
	int GetGachaSFXIndex(Card card)
	{
		int index = 0;
		switch(card.Info.Rank)
		{
		case 0:
		case 1:
		case 2:
			index = 0;
			break;
		case 3:
			index = 1;
			break;
		case 4:
			index = 2;
			break;
		case 5:
			index = 3;
			break;
		}
		return index;
	}
	/// <summary>
	///  清除widget
	/// </summary>
	void CleanPart()
	{
		contents = null;
		widgetCollector = null;
	}
	/// <summary>
	/// Full reset used by Hide; the panel itself is destroyed there.
	/// </summary>
	void CleanUp()
	{
		CleanPart();
		panel = null;
		receivedCards = null;
	}

	/// <summary>
	/// After a multi-card reveal the contents are rebuilt on the existing panel, hence the null
	/// parent; a single card only clears the stored cards.
	/// </summary>
	void ReceiveCardBack()
	{
		if (receivedCards.Length > 1)
		{
			SetupUIWidgets(null);
		}
		receivedCards = null;
	}

	/// <summary>
	/// Every button in pageBtns needs a BoxCollider.
	/// </summary>
	void EnableAllButton(bool val)
	{ 
		foreach (GameObject btn in pageBtns)
		{
			btn.GetComponent<BoxCollider>().enabled = val;
		}
	}
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	/// <summary>
	/// Uses friendship points as currency; the gacha data for its Type is looked up once, at
	/// construction.
	/// </summary>
	public class FriendEngine : GachaEngine
	{
		private GachaItemData gachaItemData;
		/// <summary>
		/// Its single-pull button sits at y 74, where the other engines use 38.
		/// </summary>
		private Vector3 _1BtnPosition = new Vector3(-143, 74, -5);

		public FriendEngine()
		{
			gachaItemData = CommonData.Instance.GetGachaData(Type);
		}

		public string PanelName			{ get { return "GachaFriendPagePanel"; } }
		public string CourseCategory	{ get { return "gachafriendpage"; } }
		/// <summary>
		/// True when any fee entry is for 10 pulls.
		/// </summary>
		public bool Enable10Btn
		{
			get
			{
				bool found = false;
				foreach (GachaItemData.FeeData fee in gachaItemData.fees)
				{
					if (fee.num == 10)
					{
						found = true;
						break;
					}
				}
				return found;
			}
		}
		public Vector3 Btn1Position		{ get { return _1BtnPosition; } }
		public int TitleID				{ get { return 5000702; } }
		public int ButtonLabelID		{ get { return 5000715; } }
		public int TitleInfoID			{ get { return 5000711; } }
		public int InformationID1		{ get { return 5000712; } }
		public int InformationID2		{ get { return 5000713; } }
		public int InformationID3		{ get { return 5000714; } }
		public int MoneyNotEnoughID		{ get { return 5000716; } }
		/// <summary>
		/// The first fee entry's price is used as the price of one pull.
		/// </summary>
		public int Cost					{ get { return gachaItemData.fees[0].price; } }
		public int MyCurrency			{ get { return GameApp.Instance.SelfData.FriendshipValue; } }
		public List<GachaItemData.FeeData> PriceData { get { return gachaItemData.fees; } }
		public GachaType Type			{ get { return GachaType.Friendship; } }
		public void OnGachaBought()		{}
		public GachaItemData GachaItemData { get { return gachaItemData; } }
		/// <summary>
		/// Uses the fee entry whose num equals n, or else Cost * n; with fees [{1,300},{10,2800}],
		/// Price(10) is 2800 and Price(5) is 1500.
		/// </summary>
		public int Price(int n)
		{
			int price = Cost * n;
			foreach (GachaItemData.FeeData fee in gachaItemData.fees)
			{
				if (fee.num == n)
				{
					price = fee.price;
					break;
				}
			}
			return price;
		}
	}

	/// <summary>
	/// Uses gold coins as currency and refreshes the user info after a purchase.
	/// </summary>
	public class GeneralEngine : GachaEngine
	{
		private GachaItemData gachaItemData;
		private Vector3 _1BtnPosition = new Vector3(-143, 38, -5);

		public GeneralEngine()
		{
			gachaItemData = CommonData.Instance.GetGachaData(Type);
		}

		public string PanelName			{ get { return "GachaGeneralPagePanel"; } }
		public string CourseCategory	{ get { return "gachageneralpage"; } }
		public bool Enable10Btn
		{
			get
			{
				bool found = false;
				foreach (GachaItemData.FeeData fee in gachaItemData.fees)
				{
					if (fee.num == 10)
					{
						found = true;
						break;
					}
				}
				return found;
			}
		}
		public Vector3 Btn1Position		{ get { return _1BtnPosition; } }
		public int TitleID				{ get { return 5000703; } }
		public int ButtonLabelID		{ get { return 5000725; } }
		public int TitleInfoID			{ get { return 5000729; } }
		public int InformationID1		{ get { return 5000722; } }
		public int InformationID2		{ get { return 5000723; } }
		public int InformationID3		{ get { return 5000724; } }
		public int MoneyNotEnoughID		{ get { return 5000726; } }
		public int Cost					{ get { return gachaItemData.fees[0].price; } }
		public int MyCurrency			{ get { return GameApp.Instance.SelfData.GoldCoin; } }
		public List<GachaItemData.FeeData> PriceData { get { return gachaItemData.fees; } }
		public GachaType Type			{ get { return GachaType.General; } }
		public void OnGachaBought()		{ Main.Instance.RefreshUserInfo(); }
		public GachaItemData GachaItemData { get { return gachaItemData; } }
		public int Price(int n)
		{
			int price = Cost * n;
			foreach (GachaItemData.FeeData fee in gachaItemData.fees)
			{
				if (fee.num == n)
				{
					price = fee.price;
					break;
				}
			}
			return price;
		}
	}

	/// <summary>
	/// Like the general engine, with the same button and info string IDs but its own type, title
	/// and panel.
	/// </summary>
	public class EquipmentEngine : GachaEngine
	{
		private GachaItemData gachaItemData;
		private Vector3 _1BtnPosition = new Vector3(-143, 38, -5);

		public EquipmentEngine()
		{
			gachaItemData = CommonData.Instance.GetGachaData(Type);
		}

		public string PanelName			{ get { return "GachaEquipmentPagePanel"; } }
		public string CourseCategory	{ get { return "gachaequipmentpage"; } }
		public bool Enable10Btn
		{
			get
			{
				bool found = false;
				foreach (GachaItemData.FeeData fee in gachaItemData.fees)
				{
					if (fee.num == 10)
					{
						found = true;
						break;
					}
				}
				return found;
			}
		}
		public Vector3 Btn1Position		{ get { return _1BtnPosition; } }
		public int TitleID				{ get { return 5000705; } }
		public int ButtonLabelID		{ get { return 5000725; } }
		public int TitleInfoID			{ get { return 5000721; } }
		public int InformationID1		{ get { return 5000722; } }
		public int InformationID2		{ get { return 5000723; } }
		public int InformationID3		{ get { return 5000724; } }
		public int MoneyNotEnoughID		{ get { return 5000726; } }
		public int Cost					{ get { return gachaItemData.fees[0].price; } }
		public int MyCurrency			{ get { return GameApp.Instance.SelfData.GoldCoin; } }
		public List<GachaItemData.FeeData> PriceData { get { return gachaItemData.fees; } }
		public GachaType Type			{ get { return GachaType.Equipment; } }
		public void OnGachaBought()		{ Main.Instance.RefreshUserInfo(); }
		public GachaItemData GachaItemData { get { return gachaItemData; } }
		public int Price(int n)
		{
			int price = Cost * n;
			foreach (GachaItemData.FeeData fee in gachaItemData.fees)
			{
				if (fee.num == n)
				{
					price = fee.price;
					break;
				}
			}
			return price;
		}
	}

	/// <summary>
	/// Uses honor points as currency; nothing extra happens after a purchase.
	/// </summary>
	public class HonorEngine : GachaEngine
	{
		private GachaItemData gachaItemData;
		private Vector3 _1BtnPosition = new Vector3(-143, 38, -5);

		public HonorEngine()
		{
			gachaItemData = CommonData.Instance.GetGachaData(Type);
		}

		public string PanelName			{ get { return "GachaHonorPagePanel"; } }
		public string CourseCategory	{ get { return "gachahonerpage"; } }
		public bool Enable10Btn
		{
			get
			{
				bool found = false;
				foreach (GachaItemData.FeeData fee in gachaItemData.fees)
				{
					if (fee.num == 10)
					{
						found = true;
						break;
					}
				}
				return found;
			}
		}
		public Vector3 Btn1Position		{ get { return _1BtnPosition; } }
		public int TitleID				{ get { return 5000706; } }
		public int ButtonLabelID		{ get { return 5000735; } }
		public int TitleInfoID			{ get { return 5000731; } }
		public int InformationID1		{ get { return 5000732; } }
		public int InformationID2		{ get { return 5000733; } }
		public int InformationID3		{ get { return 5000734; } }
		public int MoneyNotEnoughID		{ get { return 5000736; } }
		public int Cost					{ get { return gachaItemData.fees[0].price; } }
		public int MyCurrency			{ get { return GameApp.Instance.SelfData.HonorValue; } }
		public List<GachaItemData.FeeData> PriceData { get { return gachaItemData.fees; } }
		public GachaType Type			{ get { return GachaType.Honor; } }
		public void OnGachaBought()		{}
		public GachaItemData GachaItemData { get { return gachaItemData; } }
		public int Price(int n)
		{
			int price = Cost * n;
			foreach (GachaItemData.FeeData fee in gachaItemData.fees)
			{
				if (fee.num == n)
				{
					price = fee.price;
					break;
				}
			}
			return price;
		}
	}

	/// <summary>
	/// Implemented by the page that opens this one; Show reads Engine from it.
	/// </summary>
	public interface GachaCaller
	{
		GachaEngine Engine { get; }
	}

	/// <summary>
	/// Holds per-type settings: string IDs, panel and course names, currency, fee list and pricing.
	/// </summary>
	public interface GachaEngine
	{
		string PanelName { get; }
		string CourseCategory { get; }
		bool Enable10Btn { get; }
		Vector3 Btn1Position { get; }
		int TitleID { get; }
		int ButtonLabelID { get; }
		int TitleInfoID { get; }
		int InformationID1 { get; }
		int InformationID2 { get; }
		int InformationID3 { get; }
		int MoneyNotEnoughID { get; }
		int Cost { get; }
		int MyCurrency { get; }
		List<GachaItemData.FeeData> PriceData { get; }
		GachaType Type { get; }
		void OnGachaBought();
		GachaItemData GachaItemData { get; }
		int Price(int n);
	}
}
