/*
 * Runs a card rank-up screen in Unity. It shows the chosen card next to a preview of its next
 * rank, lists the material cards the rank-up needs with owned counts and gold prices, shows the
 * silver fee, and routes button clicks to delegate callbacks that its owner assigns. The owner
 * must call ShowCardRankUpPage before Start runs. Start then creates the card buttons, styles the
 * labels, and fills the display from the stored card, rank-up data and bag. Cards whose ID is "-1"
 * come from GenerateDefaultCard and mark a material the bag could not supply. The material list,
 * the gold price sums and every rank-up check rely on that ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game;
using UnityEngine;

public class CardRankUpPage : UIPageControl
{
	// Card to be rank up.
	private Card _cardOnRankUp;
	private Card CardOnRankUp
	{
		get { return _cardOnRankUp; }
		set { _cardOnRankUp = value; }
	}

	// Rank up data of card.
	private RankupData _cardRankUpData;
	private RankupData CardRankUpData
	{
		get { return _cardRankUpData; }
		set { _cardRankUpData = value; }
	}

	// Material card has not selected.
	private Dictionary<int, List<Card>> _materialInBag;
	/// <summary>
	/// Keyed by card info ID, because GenerateMaterialList looks it up with rankUpData.Materials
	/// entries and DisplayMaterialInfo with materials[i].InfoID. GenerateMaterialList works on a
	/// copy, so the counts shown in the material labels still include the cards that were picked as
	/// materials.
	/// </summary>
	private Dictionary<int, List<Card>> MaterialInBag
	{
		get { return _materialInBag; }
		set { _materialInBag = value; }
	}

	// Card on card info display.
	private Card _cardOnShowInfo;
	/// <summary>
	/// The card button click handlers set this just before calling OnCardBtnFN, so that callback
	/// reads the clicked card here. For a material the bag could not supply, it is a generated card
	/// with ID "-1".
	/// </summary>
	public Card CardOnShowInfo
	{
		get { return _cardOnShowInfo; }
		set { _cardOnShowInfo = value; }
	}

	// Material list of card on rank up.
	private List<Card> _cardInMaterialPN;
	/// <summary>
	/// Built in Start from the rank-up data and the bag. Its entries are compared by position with
	/// CardRankUpData.LevelRequiredData in the display and in every material check.
	/// </summary>
	public List<Card> CardInMaterialPN
	{
		get { return _cardInMaterialPN; }
		set { _cardInMaterialPN = value; }
	}

	// Money of player has.
	public int PlayerMoney
	{
		// Read live on each access, so later comparisons see any silver change made after the page
		// opened.
		get
		{
			return GameApp.Instance.SelfData.SilverCoin;
		}
	}

	// Card btn on card rank up page.
	public GameObject cardBtnPref;
	/// <summary>
	/// Inspector references. When cardBtnPref is set, AddCardButtons replaces bFCardBtn, aFCardBtn
	/// and materialCardBtns with new instances of that prefab. The bF objects are filled by
	/// DisplayBFCardInfo with the current card, and the aF ones by DisplayAFCardInfo with the
	/// preview.
	/// </summary>
	public GameObject title;
	public GameObject backBtn;
	public GameObject bFCardBtnPos;
	public GameObject bFCardBtn;
	public GameObject bFRankBar;
	public GameObject bFCardName;
	public GameObject bFCardLV;
	public GameObject bFCardLVValue;
	/// <summary>
	/// Slot i shows the i-th value of the order HealthPoint, AttackValue, SKillPoint, IntPoint,
	/// using the matching four-entry string ID arrays. More than four entries would index past
	/// those arrays.
	/// </summary>
	public List<GameObject> bFCardPropertys;
	/// <summary>
	/// Skill label slot i shows the card's skill at index 1 - i, so slot 0 maps to skill 1 and slot
	/// 1 maps to skill 0.
	/// </summary>
	public List<GameObject> bFCardSkills;
	public GameObject aFCardBtnPos;
	public GameObject aFCardBtn;
	public GameObject aFRankBar;
	public GameObject aFCardName;
	public GameObject aFCardLV;
	public GameObject aFCardLVValue;
	public List<GameObject> aFCardPropertys;
	public List<GameObject> aFCardSkills;
	public GameObject materialCardGrid;
	/// <summary>
	/// Index i also selects matrialBtnName[i], goldNeedItems[i] and materialLabels[i], so these
	/// lists are expected to line up slot for slot.
	/// </summary>
	public List<GameObject> materialCardBtns;
	public List<GameObject> materialLabels;
	public GameObject chargeLabel;
	public GameObject chargeValue;
	public GameObject startBtn;
	public GameObject goldStartBtn;
	public GameObject spliter;

	// For gold btn.
	private List<WidgetsCollector> goldNeedItems;

	// Max number of material cards.
	public int MaxMaterialNum
	{
		get
		{
			return Common.MaxCardMaterialNum;
		}
	}

	// Rank up delegate which used for rank up page function.
	public delegate void RankUpDelegate(CardRankUpPage rankUpPage);

	// Call back on leave rank up page.
	public RankUpDelegate OnBackFN;

	// Call back on start rank up.
	public RankUpDelegate OnStartRankUpFN;

	// Call back on card button clicked.
	public RankUpDelegate OnCardBtnFN;

	// Call back on entering store page to buy money.
	public RankUpDelegate OnEnterStoreFN;

	// Call back on entering store page to buy gold.
	public RankUpDelegate OnEnterGoldStoreFN;

	// Course name for card rank up.
	private string catagory = "CardRankUp";
	private string[] names = new string[2] { "Back", "RankUp" };
	private string[] rankUpBtnName = new string[2] { "BFRankUp", "AFRankUp" };
	/// <summary>
	/// Holds six names, so AddCardButtonMsgSender can register at most six material buttons before
	/// indexing past it.
	/// </summary>
	private string[] matrialBtnName = new string[6] { "Matr_01", "Matr_02", "Matr_03", "Matr_04", "Matr_05", "Matr_06" };

	// String for display.
	private string titleStr = CommonData.Instance.TranslatedString(5000201);
	private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
	private string lvStr = CommonData.Instance.TranslatedString(5000214);
	/// <summary>
	/// Three parallel arrays of string IDs in property slot order. DisplayAFCardInfo picks the
	/// strong or weak variant when a preview value differs from the current one.
	/// </summary>
	private int[] propertyStrIDs = new int[4] { 5000122, 5000124, 5000123, 5000125 };
	private int[] propWeakStrIDs = new int[4] { 5000133, 5000135, 5000134, 5000136 };
	private int[] propStrongStrIDs = new int[4] { 5000137, 5000139, 5000138, 5000140 };
	/// <summary>
	/// Indexed by (int)SkillType in both display methods, so every skill type reaching them must
	/// cast to 0, 1 or 2.
	/// </summary>
	private string[] skillStrs = new string[3] {
		CommonData.Instance.TranslatedString(5000204),
		CommonData.Instance.TranslatedString(5000202),
		CommonData.Instance.TranslatedString(5000203)
	};
	private string chargeStr = CommonData.Instance.TranslatedString(5000176);
	private string startBtnStr = CommonData.Instance.TranslatedString(5000205);
	private string noSkillStrs = CommonData.Instance.TranslatedString(5000224);
	private string ownCountStr = CommonData.Instance.TranslatedString(5000208);

	// Animation for entering and leaving rank up page.
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	/// <summary>
	/// Clip names registered by AddPageAnimation and played by StartFunction and LeaveFunction.
	/// </summary>
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	/// <summary>
	/// Passed to the base page transitions on entry and by the one-argument LeaveFunction overload.
	/// </summary>
	private float animationDuration = 0.25f;

	// Spliter animation data.
	private float basicAlpha = 1.00f;
	private float tweenAlpha = 0.30f;
	private float tweenDuration = 1.0f;

	// If it is gold rank up.
	private bool isGoldRankup = false;
	public bool IsGoldRankup
	{
		get
		{
			return isGoldRankup;
		}
	}

	/// <summary>
	/// AddCardButtons runs first because it creates the buttons that the message senders and
	/// display methods use. SetupGoldNeedItems must come before DisplayMaterialInfo, which indexes
	/// goldNeedItems.
	/// </summary>
	void Start()
	{
		AddCardButtons();

		ShowStringContent();

		AddButtonMsgSender();

		AddCardButtonMsgSender();

		InitializeLabelColor();

		AddLabelEffect();

		AddPageAnimation();

		AddSpliterTween();

		SetupGoldNeedItems();

		// True only when ShowCardRankUpPage stored all three values before Start ran. Otherwise
		// the page shows just its static text and the start button state is left unset.
		if ((CardOnRankUp != null) && (CardRankUpData != null) && (MaterialInBag != null))
		{
			CardInMaterialPN = GenerateMaterialList(CardRankUpData, MaterialInBag);
			// The preview starts at level 1 with every skill at level 1. The loop below keeps the
			// current skill level in each slot where both ranks have the same skill ID. For
			// example, a slot whose skill ID is unchanged at level 4 shows level 4, while a slot
			// whose ID changes shows 1.
			Card cardAfterRankUp = GenerateDefaultCard(CardRankUpData.m_NextRankInfoID);
			for (int i = 0; i < cardAfterRankUp.SkillLevelList.Length; i++)
			{
				if (cardAfterRankUp.Info.GetSkillID(i) == CardOnRankUp.Info.GetSkillID(i))
				{
					cardAfterRankUp.SkillLevelList[i] = CardOnRankUp.SkillLevelList[i];
				}
			}

			DisplayBFCardInfo(CardOnRankUp);

			DisplayAFCardInfo(cardAfterRankUp);

			DisplayMaterialInfo(CardInMaterialPN, CardRankUpData);

			DisplayChargeInfo(CardRankUpData);

			UpdateStarRankBtnState(CardOnRankUp, CardRankUpData, CardInMaterialPN, PlayerMoney);
		}

		// Plays the PageIn clip, if an Animation exists, and hands no completion handler to the
		// base transition.
		StartFunction(null, animationDuration);
	}

	// Show static string content.
	private void ShowStringContent()
	{
		if (title != null && title.GetComponent<UILabel>() != null)
		{
			title.GetComponent<UILabel>().text = titleStr;
		}

		if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
		{
			bFCardLV.GetComponent<UILabel>().text = lvStr;
		}

		if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
		{
			bFCardLVValue.GetComponent<UILabel>().text = string.Empty;
		}

		if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
		{
			aFCardLV.GetComponent<UILabel>().text = lvStr;
		}

		if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
		{
			aFCardLVValue.GetComponent<UILabel>().text = string.Empty;
		}

		if (chargeLabel != null && chargeLabel.GetComponent<UILabel>() != null)
		{
			chargeLabel.GetComponent<UILabel>().text = chargeStr;
		}

		if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
		{
			backBtn.GetComponentInChildren<UILabel>().text = backBtnStr;
		}

		if (startBtn != null && startBtn.GetComponentInChildren<UILabel>() != null)
		{
			startBtn.GetComponentInChildren<UILabel>().text = startBtnStr;
		}

		if (goldStartBtn != null && goldStartBtn.GetComponentInChildren<UILabel>() != null)
		{
			goldStartBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5001083);
		}
	}

	// Add message sender on buttons.
	private void AddButtonMsgSender()
	{
		if (backBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(backBtn, gameObject, "OnBackClick");
			MainUIGeneral.AddCourseButton(backBtn, catagory, names[0]);
			MainUIGeneral.AddDoubleClickPreventer(backBtn);
			MainUIGeneral.AddUIButtonSoundPlayer(backBtn, MainUIGeneral.SoundCancel);

			KeyBindButton keyButton = backBtn.AddComponent<KeyBindButton>();
			keyButton.Initialize(gameObject, KeyCode.Escape);
		}

		if (startBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(startBtn, gameObject, "OnRankUpClick");
			MainUIGeneral.AddCourseButton(startBtn, catagory, names[1]);
			MainUIGeneral.AddDoubleClickPreventer(startBtn);
			MainUIGeneral.AddUIButtonSoundPlayer(startBtn, MainUIGeneral.SoundAgree);
		}

		if (goldStartBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(goldStartBtn, gameObject, "OnGoldRankup");
			MainUIGeneral.AddCourseButton(goldStartBtn, catagory, "GoldStart");
			MainUIGeneral.AddDoubleClickPreventer(goldStartBtn);
			MainUIGeneral.AddUIButtonSoundPlayer(goldStartBtn, MainUIGeneral.SoundAgree);
		}
	}

	// Add card button message senders.
	private void AddCardButtonMsgSender()
	{
		if (bFCardBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(bFCardBtn, gameObject, "OnBFCardBtnClick");
			MainUIGeneral.AddCourseButton(bFCardBtn, catagory, rankUpBtnName[0]);
			MainUIGeneral.AddDoubleClickPreventer(bFCardBtn);
		}

		if (aFCardBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(aFCardBtn, gameObject, "OnAFCardBtnClick");
			MainUIGeneral.AddCourseButton(aFCardBtn, catagory, rankUpBtnName[1]);
			MainUIGeneral.AddDoubleClickPreventer(aFCardBtn);
		}

		for (int i = 0; i < materialCardBtns.Count; i++)
		{
			if (materialCardBtns[i] != null)
			{
				MainUIGeneral.AddUIButtonMessage(materialCardBtns[i], gameObject, "OnMaterialClick");
				MainUIGeneral.AddCourseButton(materialCardBtns[i], catagory, matrialBtnName[i]);
				MainUIGeneral.AddDoubleClickPreventer(materialCardBtns[i]);
			}
		}
	}

	/// <summary>
	/// Applies the fixed palette. Level value labels may later be recoloured with WarningColor by
	/// DisplayBFCardInfo, and the charge value by DisplayChargeInfo.
	/// </summary>
	private void InitializeLabelColor()
	{
		if (title != null && title.GetComponent<UILabel>() != null)
		{
			title.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}

		if (bFCardName != null && bFCardName.GetComponent<UILabel>() != null)
		{
			bFCardName.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
		}

		if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
		{
			bFCardLV.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}

		if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
		{
			bFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}

		if (aFCardName != null && aFCardName.GetComponent<UILabel>() != null)
		{
			aFCardName.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
		}

		if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
		{
			aFCardLV.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		
		if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
		{
			aFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}

		for (int i = 0; i < bFCardPropertys.Count; i++)
		{
			if (bFCardPropertys[i] != null && bFCardPropertys[i].GetComponent<UILabel>() != null)
			{
				bFCardPropertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
			}
		}

		for (int i = 0; i < aFCardPropertys.Count; i++)
		{
			if (aFCardPropertys[i] != null && aFCardPropertys[i].GetComponent<UILabel>() != null)
			{
				aFCardPropertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
			}
		}

		for (int i = 0; i < bFCardSkills.Count; i++)
		{
			if (bFCardSkills[i] != null && bFCardSkills[i].GetComponent<UILabel>() != null)
			{
				bFCardSkills[i].GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
			}
		}

		for (int i = 0; i < aFCardSkills.Count; i++)
		{
			if (aFCardSkills[i] != null && aFCardSkills[i].GetComponent<UILabel>() != null)
			{
				aFCardSkills[i].GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
			}
		}

		for (int i = 0; i < materialLabels.Count; i++)
		{
			if ((materialLabels[i] != null) && (materialLabels[i].GetComponent<UILabel>() != null))
			{
				materialLabels[i].GetComponent<UILabel>().color = MainUIGeneral.ValueableColor;
			}
		}

		if (chargeLabel != null && chargeLabel.GetComponent<UILabel>() != null)
		{
			chargeLabel.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
		}

		if (chargeValue != null && chargeValue.GetComponent<UILabel>() != null)
		{
			chargeValue.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
		}

		if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
		{
			backBtn.GetComponentInChildren<UILabel>().color = Color.white;
		}

		if (startBtn != null && startBtn.GetComponentInChildren<UILabel>() != null)
		{
			startBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}

		if (goldStartBtn != null && goldStartBtn.GetComponentInChildren<UILabel>() != null)
		{
			goldStartBtn.GetComponentInChildren<UILabel>().color = new Color(1f, 0.972549f, 0.0f);
		}
	}

	/// <summary>
	/// Material labels get the card-button outline and the other labels get the normal one. The
	/// gold start button label receives no outline here.
	/// </summary>
	private void AddLabelEffect()
	{
		if (title != null && title.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(title);
		}

		if (bFCardName != null && bFCardName.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(bFCardName);
		}

		if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(bFCardLV);
		}

		if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(bFCardLVValue);
		}

		if (aFCardName != null && aFCardName.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(aFCardName);
		}

		if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(aFCardLV);
		}

		if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(aFCardLVValue);
		}

		for (int i = 0; i < bFCardPropertys.Count; i++)
		{
			if (bFCardPropertys[i] != null && bFCardPropertys[i].GetComponent<UILabel>() != null)
			{
				MainUIGeneral.AddNomalContentOutline(bFCardPropertys[i]);
			}
		}

		for (int i = 0; i < aFCardPropertys.Count; i++)
		{
			if (aFCardPropertys[i] != null && aFCardPropertys[i].GetComponent<UILabel>() != null)
			{
				MainUIGeneral.AddNomalContentOutline(aFCardPropertys[i]);
			}
		}

		for (int i = 0; i < bFCardSkills.Count; i++)
		{
			if (bFCardSkills[i] != null && bFCardSkills[i].GetComponent<UILabel>() != null)
			{
				MainUIGeneral.AddNomalContentOutline(bFCardSkills[i]);
			}
		}

		for (int i = 0; i < aFCardSkills.Count; i++)
		{
			if (aFCardSkills[i] != null && aFCardSkills[i].GetComponent<UILabel>() != null)
			{
				MainUIGeneral.AddNomalContentOutline(aFCardSkills[i]);
			}
		}

		for (int i = 0; i < materialLabels.Count; i++)
		{
			if ((materialLabels[i] != null) && (materialLabels[i].GetComponent<UILabel>() != null))
			{
				MainUIGeneral.AddCardBtnContentOutline(materialLabels[i]);
			}
		}

		if (chargeLabel != null && chargeLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(chargeLabel);
		}

		if (chargeValue != null && chargeValue.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(chargeValue);
		}

		if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(backBtn.GetComponentInChildren<UILabel>().gameObject);
		}

		if (startBtn != null && startBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(startBtn.GetComponentInChildren<UILabel>().gameObject);
		}
	}

	/// <summary>
	/// Adds an Animation only when none exists and both clips are assigned. An existing Animation
	/// is kept and later asked to play the same clip names.
	/// </summary>
	private void AddPageAnimation()
	{
		if (gameObject.animation == null && pageIn != null && pageOut != null)
		{
			Animation pageAnimation = gameObject.AddComponent<Animation>();
			pageAnimation.AddClip(pageIn, pageInName);
			pageAnimation.AddClip(pageOut, pageOutName);
		}
	}

	/// <summary>
	/// Removes any existing TweenColor first, so repeated calls leave only one ping-pong tween
	/// between the two alpha values of the sprite's own colour.
	/// </summary>
	private void AddSpliterTween()
	{
		if (spliter != null && spliter.GetComponent<UISprite>() != null)
		{
			UISprite sprite = spliter.GetComponent<UISprite>();
			Color originColor = sprite.color;
			Color basic = originColor;
			basic.a = basicAlpha;
			Color tween = originColor;
			tween.a = tweenAlpha;

			TweenColor spliterTween = spliter.GetComponent<TweenColor>();
			if (spliterTween != null)
			{
				Destroy(spliterTween);
			}

			spliterTween = spliter.AddComponent<TweenColor>();
			spliterTween.style = UITweener.Style.PingPong;
			spliterTween.from = basic;
			spliterTween.to = tween;
			spliterTween.duration = tweenDuration;
			spliterTween.Reset();
			spliterTween.Play(true);
		}
	}

	/// <summary>
	/// Requires bFCardBtnPos and aFCardBtnPos to exist and have parents. Each new button is added
	/// under the marker's parent at the marker's local position. MaxMaterialNum buttons are created
	/// in the grid, named Material0, Material1 and so on.
	/// </summary>
	private void AddCardButtons()
	{
		if (cardBtnPref != null)
		{
			bFCardBtn = NGUITools.AddChild(bFCardBtnPos.transform.parent.gameObject, cardBtnPref);
			bFCardBtn.transform.localPosition = bFCardBtnPos.transform.localPosition;

			aFCardBtn = NGUITools.AddChild(aFCardBtnPos.transform.parent.gameObject, cardBtnPref);
			aFCardBtn.transform.localPosition = aFCardBtnPos.transform.localPosition;

			materialCardBtns = new List<GameObject>();
			for (int i = 0; i < MaxMaterialNum; i++)
			{
				materialCardBtns.Add(NGUITools.AddChild(materialCardGrid, cardBtnPref));
				materialCardBtns[i].name = "Material" + i;
			}

			// Reposition the grid after material cards are added.
			if ((materialCardGrid != null) && (materialCardGrid.GetComponent<UIGridEx>() != null))
			{
				materialCardGrid.GetComponent<UIGridEx>().repositionNow = true;
			}
		}
	}

	// Add gold price items for missing card materials.
	private void SetupGoldNeedItems()
	{
		goldNeedItems = new List<WidgetsCollector>();

		GameObject itemPref = Resources.Load("UILocal/Prefabs/GoldNeedItem") as GameObject;

		for (int i = 0; i < materialLabels.Count; i++)
		{
			WidgetsCollector item = NGUITools.AddChild(materialLabels[i].transform.parent.gameObject, itemPref).GetComponent<WidgetsCollector>();
			item.transform.localPosition = new Vector3(-1f, 0f, -3f);

			goldNeedItems.Add(item);
		}
	}

	// For display info on rank up page.
	public void ShowCardRankUpPage(Card cardOnRankUp, RankupData cardRankUpData, Dictionary<int, List<Card>> matrialInBag)
	{
		CardOnRankUp = cardOnRankUp;
		CardRankUpData = cardRankUpData;
		MaterialInBag = matrialInBag;
	}

	/// <summary>
	/// Enable start rank up button according to rank up condition.
	/// </summary>
	/// <param name="enable">Enable.</param>
	private void EnableStartRankUpBtn(bool enable)
	{
		if (startBtn != null && startBtn.GetComponent<UIImageButton>() != null)
		{
			startBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
	}

	/// <summary>
	/// Enable or disable card btns.
	/// </summary>
	/// <param name="enable">Enable.</param>
	private void EnableCardBtn(bool enable)
	{
		if (bFCardBtn != null && bFCardBtn.GetComponent<CardButton>() != null)
		{
			bFCardBtn.GetComponent<CardButton>().isEnabled = enable;
		}

		if (aFCardBtn != null && aFCardBtn.GetComponent<CardButton>() != null)
		{
			aFCardBtn.GetComponent<CardButton>().isEnabled = enable;
		}

		for (int i = 0; i < materialCardBtns.Count; i++)
		{
			if (materialCardBtns[i] != null && materialCardBtns[i].GetComponent<CardButton>() != null)
			{
				materialCardBtns[i].GetComponent<CardButton>().isEnabled = enable;
			}
		}
	}

	private void EnableBackBtn(bool enable)
	{
		if (backBtn != null && backBtn.GetComponent<UIImageButton>() != null)
		{
			backBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
	}

	// Enable and disable buttons by state.
	public void EnableAllButton(bool enable)
	{
		EnableStartRankUpBtn(enable);

		EnableCardBtn(enable);

		EnableBackBtn(enable);
	}

	// Display info of card before card rank up.
	private void DisplayBFCardInfo(Card card)
	{
		if (card != null)
		{
			StringBuilder sBuffer = new StringBuilder();

			if (bFCardBtn != null && bFCardBtn.GetComponent<CardButton>() != null)
			{
				bFCardBtn.GetComponent<CardButton>().ShowNonLabelButton(card, string.Empty, false);
			}

			if (bFCardName != null && bFCardName.GetComponent<UILabel>() != null)
			{
				bFCardName.GetComponent<UILabel>().text = card.Info.Name;
			}

			sBuffer.Remove(0, sBuffer.Length);
			sBuffer.Append(lvStr);
			if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
			{
				bFCardLV.GetComponent<UILabel>().text = sBuffer.ToString();
			}

			sBuffer.Remove(0, sBuffer.Length);
			sBuffer.Append(card.Level.ToString());
			sBuffer.Append("/");
			sBuffer.Append(card.Info.MaxLevel.ToString());
			if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
			{
				bFCardLVValue.GetComponent<UILabel>().text = sBuffer.ToString();
				if (!card.IsBasicMaxLevel)
				{
					bFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
				}
			}

			int[] property = new int[4] {
				card.HealthPoint,
				card.AttackValue,
				card.SKillPoint,
				card.IntPoint
			};

			for (int i = 0; i < bFCardPropertys.Count; i++)
			{
				if (bFCardPropertys[i] != null && bFCardPropertys[i].GetComponent<UILabel>() != null)
				{
					bFCardPropertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), property[i]);
				}
			}

			for (int i = 0; i < bFCardSkills.Count; i++)
			{
				// The type comes from one of three sources in turn. Equipment cards are always
				// Passive. Otherwise the type comes from the skill table entry, and if no entry
				// exists it falls back to (SkillType)(2 - i), giving 2 for slot 0 and 1 for slot
				// 1.
				int lv = card.GetSkillLevel(1 - i);
				SkillLvInfo skillLvInfo = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetSkillID(1 - i), lv);
				SkillType type;
				if (card.Info.Type == CardType.Equipment)
				{
					type = SkillType.Passive;
				}
				else if (skillLvInfo != null)
				{
					type = (SkillType)skillLvInfo.m_Type;
				}
				else
				{
					type = (SkillType)(1 - i + 1);
				}
				sBuffer.Remove(0, sBuffer.Length);
				// The label starts with the type name. Types other than Passive and Capton then
				// get the level text, or the max-level string once the skill is at max level.
				// Passive gets the slot number, so slot 0 appends 1.
				sBuffer.Append(skillStrs[(int)type]);

				if (skillLvInfo != null)
				{
					if ((type != SkillType.Passive) && (type != SkillType.Capton))
					{
						if (!card.IsSkillMaxLevel(1 - i))
						{
							sBuffer.Append(lvStr);
							sBuffer.Append(lv);
						}
						else
						{
							sBuffer.Append(CommonData.Instance.TranslatedString(5000210));
						}
					}
					if (type == SkillType.Passive)
					{
						sBuffer.Append(i + 1);
					}
				}
				else
				{
					// With no skill table entry, the type text built above is discarded and only
					// the no-skill string remains.
					sBuffer.Remove(0, sBuffer.Length);
					sBuffer.Append(noSkillStrs);
				}

				if (bFCardSkills[i] != null && bFCardSkills[i].GetComponent<UILabel>() != null)
				{
					bFCardSkills[i].GetComponent<UILabel>().text = sBuffer.ToString();
				}

				// The rank bar shows the card's rank out of MaxRank.
				if (bFRankBar != null && bFRankBar.GetComponent<RankBar>() != null)
				{
					bFRankBar.GetComponent<RankBar>().Set((int)card.Info.Rank, card.Info.MaxRank);
				}
			}
		}
	}

	// Display info of card after card rank up.
	private void DisplayAFCardInfo(Card card)
	{
		var rankPicStr = CardRankUpData.DisplayPic;
		var rankedFlag = !string.IsNullOrEmpty(rankPicStr);
		if (card != null)
		{
			StringBuilder sBuffer = new StringBuilder();

			if (aFCardBtn != null && aFCardBtn.GetComponent<CardButton>() != null)
			{
				aFCardBtn.GetComponent<CardButton>().ShowNonLabelButton(card, rankPicStr, false);
				if (rankedFlag)
					aFCardBtn.GetComponent<CardButton>().isEnabled = false;
			}

			if (aFCardName != null && aFCardName.GetComponent<UILabel>() != null)
			{
				aFCardName.GetComponent<UILabel>().text = rankedFlag? "???" : card.Info.Name;
			}

			sBuffer.Remove(0, sBuffer.Length);
			sBuffer.Append(lvStr);
			if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
			{
				aFCardLV.GetComponent<UILabel>().text = sBuffer.ToString();
			}

			sBuffer.Remove(0, sBuffer.Length);
			sBuffer.Append(rankedFlag ? "??" : card.Level.ToString());
			sBuffer.Append("/");
			sBuffer.Append(rankedFlag ? "??" : card.Info.MaxLevel.ToString());
			if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
			{
				aFCardLVValue.GetComponent<UILabel>().text = sBuffer.ToString();
			}

			int[] afterProperty = new int[4] {
				card.HealthPoint,
				card.AttackValue,
				card.SKillPoint,
				card.IntPoint
			};
			int[] beforeProperty = new int[4] {
				CardOnRankUp.HealthPoint,
				CardOnRankUp.AttackValue,
				CardOnRankUp.SKillPoint,
				CardOnRankUp.IntPoint
			};

			for (int i = 0; i < aFCardPropertys.Count; i++)
			{
				int propertyStrID;
				// Chooses the wording by comparison with the current card. Equal values use the
				// plain string, and a higher preview value uses the strong one. For example,
				// HealthPoint 1200 before and 1500 after selects propStrongStrIDs[0]. A lower
				// value selects the weak one.
				if (afterProperty[i] == beforeProperty[i])
				{
					propertyStrID = propertyStrIDs[i];
				}
				else if (afterProperty[i] > beforeProperty[i])
				{
					propertyStrID = propStrongStrIDs[i];
				}
				else
				{
					propertyStrID = propWeakStrIDs[i];
				}

				if (aFCardPropertys[i] != null && aFCardPropertys[i].GetComponent<UILabel>() != null)
				{
					aFCardPropertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrID), (rankedFlag)? "???": afterProperty[i].ToString());
				}
			}

			for (int i = 0; i < aFCardSkills.Count; i++)
			{
				int lv = card.GetSkillLevel(1 - i);
				SkillLvInfo skillLvInfo = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetSkillID(1 - i), lv);
				SkillType type;
				if (card.Info.Type == CardType.Equipment)
				{
					type = SkillType.Passive;
				}
				else if (skillLvInfo != null)
				{
					type = (SkillType)(skillLvInfo.m_Type);
				}
				else
				{
					type = (SkillType)(1 - i + 1);
				}
				sBuffer.Remove(0, sBuffer.Length);
				sBuffer.Append(skillStrs[(int)type]);

				if (!rankedFlag)
				{
					if (skillLvInfo != null)
					{
						if ((type != SkillType.Passive) && (type != SkillType.Capton))
						{
							if (!card.IsSkillMaxLevel(1 - i))
							{
								sBuffer.Append(lvStr);
								sBuffer.Append(lv);
							}
							else
							{
								sBuffer.Append(CommonData.Instance.TranslatedString(5000210));
							}
						}
						if (type == SkillType.Passive)
						{
							sBuffer.Append(i + 1);
						}
					}
					else
					{
						sBuffer.Remove(0, sBuffer.Length);
						sBuffer.Append(noSkillStrs);
					}
				}
				else
				{
					if ((type != SkillType.Passive) && (type != SkillType.Capton))
					{
						sBuffer.Append(lvStr);
						sBuffer.Append("??");
					}
					if (type == SkillType.Passive)
					{
						sBuffer.Append(i + 1);
					}

				}


				if (aFCardSkills[i] != null && aFCardSkills[i].GetComponent<UILabel>() != null)
				{
					aFCardSkills[i].GetComponent<UILabel>().text = sBuffer.ToString();
				}

				if (aFRankBar != null && aFRankBar.GetComponent<RankBar>() != null)
				{
					aFRankBar.GetComponent<RankBar>().Set((int)card.Info.Rank, card.Info.MaxRank);
				}
			}
		}
	}

	// Display info of card materials.
	private void DisplayMaterialInfo(List<Card> materials, RankupData rankupData)
	{
		for (int i = 0; i < materialCardBtns.Count; i++)
		{
			if (materialCardBtns[i] != null)
			{
				if (i < materials.Count)
				{
					CardButton sender = materialCardBtns[i].GetComponent<CardButton>();
					if (sender != null)
					{
						sender.ShowNonLabelButton(materials[i],
							string.Empty,
							GameApp.Instance.SelfData.CheckIDInCardGroup(materials[i].ID));

						if (materials[i].ID == "-1")
						{
							sender.ShowEnableCardState(CardEnable.Disable);
						}
						else if (materials[i].Level < rankupData.LevelRequiredData[i])
						{
							sender.ShowEnableCardState(CardEnable.Disable);
							sender.DisplaycardLVNE();
						}
					}

					// Only generated cards keep their gold item visible. Owned materials hide it,
					// since gold pays only for missing cards.
					if (materials[i].ID == "-1")
					{
						GameObject priceLabel = goldNeedItems[i].collects[0] as GameObject;
						UILabel label = priceLabel.GetComponent<UILabel>();
						label.text = CommonData.Instance.CardGoldPriceTable.FindGoldPrice(materials[i].InfoID).ToString();

						SetupNoMaterialInfo(materialLabels[i], goldNeedItems[i]);
					}
					else
					{
						NGUITools.SetActive(goldNeedItems[i].gameObject, false);
					}
				}
				else
				{
					NGUITools.SetActive(materialCardBtns[i], false);
					NGUITools.SetActive(goldNeedItems[i].gameObject, false);
				}
			}
		}

		// Each label is moved to y = -6 and shows ownCountStr with "<$t>" replaced by the number
		// of bag cards with that info ID. For example, three owned copies give "3", and an info ID
		// missing from the bag gives "0". Labels past the list are hidden.
		for (int i = 0; i < materialLabels.Count; i++)
		{
			if (materialLabels[i] != null)
			{
				Vector3 pos = materialLabels[i].transform.localPosition;
				pos.y = -6f;
				materialLabels[i].transform.localPosition = pos;

				if (i < materials.Count)
				{
					int haveCountNum = (MaterialInBag.ContainsKey(materials[i].InfoID)) ? MaterialInBag[materials[i].InfoID].Count : 0;
					string label = ownCountStr;
					label = label.Replace("<$t>", haveCountNum.ToString());

					if (materialLabels[i].GetComponent<UILabel>() != null)
					{
						materialLabels[i].GetComponent<UILabel>().text = label;
					}
				}
				else
				{
					NGUITools.SetActive(materialLabels[i], false);
				}
			}
		}
	}

	// Display info of rank up charge.
	private void DisplayChargeInfo(RankupData rankUpData)
	{
		if (chargeValue != null && chargeValue.GetComponent<UILabel>() != null)
		{
			chargeValue.GetComponent<UILabel>().text = rankUpData.m_Charge.ToString();
		}

		if (PlayerMoney < rankUpData.m_Charge)
		{
			if (chargeValue != null && chargeValue.GetComponent<UILabel>() != null)
			{
				chargeValue.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
			}
		}
	}

	// Setup no material info which used for gold card.
	private void SetupNoMaterialInfo(GameObject label, WidgetsCollector goldNeedItem)
	{
		TweenAlpha labelTween = label.GetComponent<TweenAlpha>();
		if (labelTween != null)
		{
			GameObject.Destroy(labelTween);
		}

		labelTween = label.AddComponent<TweenAlpha>();
		labelTween.to = 0f;
		labelTween.delay = 0.5f;
		labelTween.duration = 0.5f;
		labelTween.onFinished = TweenFinish;
		labelTween.Reset();
		labelTween.Play(true);

		SetupTweenLoop(goldNeedItem.collects[0] as GameObject);

		SetupTweenLoop(goldNeedItem.collects[1] as GameObject);
	}

	/// <summary>
	/// Replaces every TweenAlpha on the object with a one-shot fade-in and fade-out on the same
	/// alpha. With their delays, alpha rises 0 to 1 from 1.0 to 1.5 seconds and falls 1 to 0 from
	/// 1.5 to 2.0 seconds. Then fadeOut's onFinished calls TweenReset, which replays both and gives
	/// a repeating cycle of about 2 seconds.
	/// </summary>
	private void SetupTweenLoop(GameObject item)
	{
		TweenAlpha[] tweens = item.GetComponents<TweenAlpha>();
		if (tweens != null && tweens.Length > 0)
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				GameObject.Destroy(tweens[i]);
			}
		}

		TweenAlpha fadeOut = item.AddComponent<TweenAlpha>();
		fadeOut.style = UITweener.Style.Once;
		fadeOut.from = 1f;
		fadeOut.to = 0f;
		fadeOut.delay = 1.5f;
		fadeOut.duration = 0.5f;
		fadeOut.onFinished = TweenReset;
		fadeOut.Play(true);

		TweenAlpha fadeIn = item.AddComponent<TweenAlpha>();
		fadeIn.style = UITweener.Style.Once;
		fadeIn.from = 0f;
		fadeIn.to = 1f;
		fadeIn.delay = 1.0f;
		fadeIn.duration = 0.5f;
		fadeIn.Reset();
		fadeIn.Play(true);
	}

	/// <summary>
	/// Runs when the label's one-shot fade finishes and hands the label to SetupTweenLoop, which
	/// removes that fade and starts the repeating blink.
	/// </summary>
	void TweenFinish(UITweener tweener)
	{
		SetupTweenLoop(tweener.gameObject);
	}

	/// <summary>
	/// Restarts every TweenAlpha on the object, including the fade-out that invoked it, which is
	/// what keeps the blink cycle running.
	/// </summary>
	void TweenReset(UITweener tweener)
	{
		TweenAlpha[] tweens = tweener.gameObject.GetComponents<TweenAlpha>();
		if (tweens != null && tweens.Length > 0)
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				tweens[i].Reset();
				tweens[i].Play(true);
			}
		}
	}

	/// <summary>
	/// Coroutine that waits the given seconds, then resets and replays the tween from its start.
	/// </summary>
	private IEnumerator TweenDelay(UITweener tween, float delay)
	{
		yield return new WaitForSeconds(delay);

		tween.Reset();
		tween.Play(true);
	}

	// Generate a default card by card information id.
	private Card GenerateDefaultCard(int cardID)
	{
		Card cardInfo = new Card();
		cardInfo.Info = CommonData.Instance.FindCardInfo(cardID);
		cardInfo.Level = 1;
		for (int i = 0; i < cardInfo.SkillLevelList.Length; i++)
		{
			cardInfo.SkillLevelList[i] = 1;
		}
		cardInfo.ID = "-1";

		return cardInfo;
	}

	// Generate a material list from rank up data and material data.
	private List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
	{
		List<Card> materialList = new List<Card>();

		Dictionary<int, List<Card>> materialInBagCopy = new Dictionary<int, List<Card>>();

		foreach (int key in materialInBag.Keys)
		{
			List<Card> data = new List<Card>();
			data.AddRange(materialInBag[key]);
			materialInBagCopy.Add(key, data);
		}

		for (int i = 0; i < rankUpData.Materials.Count; i++)
		{
			if (rankUpData.Materials[i] != 0)
			{
				Card card = GenerateDefaultCard(rankUpData.Materials[i]);
				if (materialInBagCopy.ContainsKey(rankUpData.Materials[i]))
				{
					List<Card> cardList = materialInBagCopy[rankUpData.Materials[i]];
                    if (cardList.Count > 0)
                    {
                        card = cardList[0];
                        cardList.Remove(card);
                    }
				}
				materialList.Add(card);
			}
		}

		return materialList;
	}

	// Judge if current rank up button could be used.
	private void UpdateStarRankBtnState(Card rankUpCard, RankupData rankUpData, List<Card> materialList, int playerMoney)
	{
		bool canRankUp = true;

		int rankupFee = System.Convert.ToInt32(GameApp.Instance.ActivityData.RankupFeeBonus * rankUpData.Charge);
		if (playerMoney < rankupFee)
		{
			canRankUp = false;
		}

		if (canRankUp && !rankUpCard.IsBasicMaxLevel)
		{
			canRankUp = false;
		}

		if (canRankUp)
		{
			for (int i = 0; i < materialList.Count; i++)
			{
				if (materialList[i].ID == "-1"
					|| materialList[i].Level < rankUpData.LevelRequiredData[i])
				{
					canRankUp = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Check if meterial list is okay for star rank up.
	/// </summary>
	/// <returns>If meterial list is okay for star rank up.</returns>
	private bool CheckMaterialList()
	{
		bool materialOK = true;

		for (int i = 0; i < CardInMaterialPN.Count; i++)
		{
			if (CardInMaterialPN[i].ID == "-1"
				|| CardInMaterialPN[i].Level < CardRankUpData.LevelRequiredData[i])
			{
				materialOK = false;
				break;
			}
		}

		return materialOK;
	}

	/// <summary>
	/// Check if player has enough money for star rank up.
	/// </summary>
	/// <returns>If player has enough money for star rank up.</returns>
	private bool CheckMoneyEnough()
	{
		return GameApp.Instance.SelfData.SilverCoin >= CardRankUpData.Charge;
	}

	/// <summary>
	/// Plays PageIn when any Animation component exists, then continues with the base page
	/// transition.
	/// </summary>
	public override void StartFunction(UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageInName);
		}

		base.StartFunction(fn, durationTime);
	}

	public override void LeaveFunction (UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageOutName);
		}

		base.LeaveFunction(fn, durationTime);
	}

	/// <summary>
	/// Fills in the page's own animationDuration for callers that pass only a handler.
	/// </summary>
	public override void LeaveFunction (UIPageEventHandler fn)
	{
		LeaveFunction(fn, animationDuration);
	}

	// Message functions.
	void OnBackClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		if (OnBackFN != null)
		{
			OnBackFN(this);
		}
	}

	/// <summary>
	/// When every material is owned and levelled, this only shows a one-button notice with no
	/// follow-up action. Otherwise it sums the gold prices of the generated materials, for example
	/// 30 + 50 = 80 for two missing cards. It then shows a confirm box whose confirm button runs
	/// StartGoldRankup.
	/// </summary>
	void OnGoldRankup(GameObject go)
	{
		if (CheckMaterialList())
		{
			UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
				MainUIGeneral.FormatString(5001083),
				MainUIGeneral.FormatString(5001085),
				MainUIGeneral.FormatString(5000014),
				null);
		}
		else
		{
			int neededGoldNum = 0;
			for (int i = 0; i < CardInMaterialPN.Count; i++)
			{
				if (CardInMaterialPN[i].ID == "-1")
				{
					neededGoldNum += CommonData.Instance.CardGoldPriceTable.FindGoldPrice(CardInMaterialPN[i].InfoID);
				}
			}

			UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
				MainUIGeneral.FormatString(5001083),
				string.Format(MainUIGeneral.FormatString(5001084), neededGoldNum.ToString()),
				MainUIGeneral.FormatString(5000014),
				StartGoldRankup,
				MainUIGeneral.FormatString(5000023),
				null);
		}
	}

	// Start gold rankup.
	void StartGoldRankup()
	{
		int neededGoldNum = 0;
		for (int i = 0; i < CardInMaterialPN.Count; i++)
		{
			if (CardInMaterialPN[i].ID == "-1")
			{
				neededGoldNum += CommonData.Instance.CardGoldPriceTable.FindGoldPrice(CardInMaterialPN[i].InfoID);
			}
		}

		if (GameApp.Instance.SelfData.GoldCoin < neededGoldNum)
		{
			UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
				MainUIGeneral.FormatString(5001083),
				MainUIGeneral.FormatString(5001087),
				MainUIGeneral.FormatString(5000014),
				null,
				MainUIGeneral.FormatString(5006007),
				EnterBuyGoldPage);
		}
		else
		{
			OnRankUpClick(goldStartBtn);
		}
	}

	/// <summary>
	/// The checks run in this order, and the first failure shows its box and stops: basic max
	/// level, materials (skipped for gold), any material in the card group, any valuable material,
	/// then silver. Only after all pass are the course step and OnStartRankUpFN invoked.
	/// </summary>
	void OnRankUpClick(GameObject go)
	{
		if (go == goldStartBtn)
		{
			isGoldRankup = true;
		}
		else
		{
			isGoldRankup = false;
		}

		if (!CardOnRankUp.IsBasicMaxLevel)
		{
			UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
				5006001,
				5006002,
				5000014,
				null);
		}
		else if (!IsGoldRankup && !CheckMaterialList())
		{
			UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
				5006003,
				5006004,
				5000014,
				null);
		}
		else
		{
			// Generated "-1" cards are also passed to CheckIDInCardGroup and the Valuable check.
			for (int i = 0; i < CardInMaterialPN.Count; i++)
			{
				if (GameApp.Instance.SelfData.CheckIDInCardGroup(CardInMaterialPN[i].ID))
				{
					UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
						MainUIGeneral.FormatString(5000201),
						MainUIGeneral.FormatString(5006201),
						MainUIGeneral.FormatString(5000014),
						null);

					return;
				}
			}

			for (int i = 0; i < CardInMaterialPN.Count; i++)
			{
				if (CardInMaterialPN[i].Valuable)
				{
					UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
						MainUIGeneral.FormatString(5000201),
						MainUIGeneral.FormatString(5006202),
						MainUIGeneral.FormatString(5000014),
						null);

					return;
				}
			}

			if (!CheckMoneyEnough())
			{
				UIMessageBox.Show((gameObject.transform.parent.gameObject.GetComponent<UIPanel>()),
					MainUIGeneral.FormatString(5006005),
					MainUIGeneral.FormatString(5006006),
					MainUIGeneral.FormatString(5000014),
					null,
					MainUIGeneral.FormatString(5000608),
					EnterBuyMoneyPage);
			}
			else
			{
				CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

				if (OnStartRankUpFN != null)
				{
					OnStartRankUpFN(this);
				}
			}
		}
	}

	/// <summary>
	/// The two card button handlers below and OnMaterialClick all work the same way: advance the
	/// course step, store the button's card in CardOnShowInfo, then call OnCardBtnFN.
	/// </summary>
	void OnBFCardBtnClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
		if (OnCardBtnFN != null)
		{
			OnCardBtnFN(this);
		}
	}

	void OnAFCardBtnClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
		if (OnCardBtnFN != null)
		{
			OnCardBtnFN(this);
		}
	}

	void OnMaterialClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
		if (OnCardBtnFN != null)
		{
			OnCardBtnFN(this);
		}
	}

	void EnterBuyMoneyPage()
	{
		if (OnEnterStoreFN != null)
		{
			OnEnterStoreFN(this);
		}
	}

	void EnterBuyGoldPage()
	{
		if (OnEnterGoldStoreFN != null)
		{
			OnEnterGoldStoreFN(this);
		}
	}

	/// <summary>
	/// Hands this component to MRelease.ClearAllObjectPoint when the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
