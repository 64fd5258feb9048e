/*
 * Shows a pop-up summary of one card: a spawned card button, name, cost, four stats, two skill
 * bars and a rank bar, plus detail, OK and Cancel buttons. The caller creates it with Show and
 * then calls ShowCardSamplePage, because Start reads CardShow and the OK label set there. Start
 * builds everything in one pass: it spawns the card button, fills translated text, wires click,
 * tutorial and sound hooks, colours and outlines labels, adds the transition animation, plays the
 * entry animation, and then fills in card data. Every button handler advances the tutorial step
 * and leaves through LeaveFunction, handing its callback to the base page; the detail button's
 * callback pushes CardInfoExPage.
 */
using UnityEngine;
using Game;

public class CardSampleInfoPage : UIPageControl
{
	/// <summary>
	/// The category and the three names are passed with each button to
	/// MainUIGeneral.AddCourseButton; names[0], names[1] and names[2] pair with the detail, OK and
	/// cancel buttons in that order, so reordering the array changes which tutorial name each
	/// button gets.
	/// </summary>
	private string catagory = "CardSampleInfo";
	private string[] names = 
	{
		"CardInfo",
		"OK",
		"Cancel"
	};
	
	#region Prefab Element
	#region CardButton
	public GameObject cardBtnPref;
	/// <summary>
	/// Backing field for CardShow; if it is still null when Start runs, only the static translated
	/// labels are filled and no card data is shown.
	/// </summary>
	protected Card _cardShow;
	public Card CardShow { 
		get { return _cardShow; } 
		set { _cardShow = value; } 
	}
	#endregion
	
	// Label of CardInfoPanel
	public GameObject titleLabel;
	//Button;
	public GameObject cardButtonPos;
	/// <summary>
	/// Public, but AddCardButton replaces it with a new instance whenever cardBtnPref is assigned,
	/// so a value set in the inspector is kept only when there is no prefab.
	/// </summary>
	public GameObject cardButton;
	// label of card 
	public GameObject cardName;
	public GameObject cardRank;
	public GameObject leadingLabel;
	public GameObject leadingValue;
	public GameObject hpLabel;
	public GameObject powLabel;
	public GameObject strLabel;
	public GameObject intLabel;
	public GameObject skill1;
	public GameObject skill2;
	/// <summary>
	/// Only the world x and y of this object are used, to move the card button's bottomInfo; z is
	/// kept from the card button.
	/// </summary>
	public GameObject lvLabelPos;
	// 卡牌详细信息界面按钮
	public GameObject cardInfoBtn;
	
	//NGUI: Functional Widgets
	public GameObject okBtn;
	public GameObject cancelBtn;

	public UIPageEventHandler OnDetialFunction;
	public UIPageEventHandler OnOKFunction;
	public UIPageEventHandler OnCancelFunction;
	#endregion

	/// <summary>
	/// Set only in ShowCardButton, and only when the spawned button has a CardButton component;
	/// ShowCardInfoPage hands this value to Main.Instance, so without that component the detail
	/// page receives null.
	/// </summary>
	private Card _cardOnShow;

	#region UIPageAnimation
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	/// <summary>
	/// These names are the keys for both AddClip and Play, so they must match in AddPageAnimation,
	/// StartFunction and LeaveFunction.
	/// </summary>
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	/// <summary>
	/// Passed to the base page for the entry transition and for the one-argument LeaveFunction
	/// overload used by all three buttons.
	/// </summary>
	private float animationDuration = 0.25f;
	#endregion
	//--------------------------

	private string m_sOkLabel = string.Empty;

	#region LOAD
	/// <summary>
	/// Loads the prefab from Resources, adds it as an NGUI child of parent and places it at
	/// localPosition. Unity runs Start later, before the object's first frame update, so the caller
	/// can still call ShowCardSamplePage on the returned page.
	/// </summary>
	public static CardSampleInfoPage Show(GameObject parent, Vector3 localPosition)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
		CardSampleInfoPage page = go.GetComponent<CardSampleInfoPage>();
		page.transform.localPosition = localPosition;
		return page;
	}
	#endregion
	//-----------

	void Start()
	{
		//--Display InfoPage Card--
		AddCardButton();
		// AddCardButton has to run before the card data block, because ShowCardButton needs the
		// spawned cardButton; ShowStringContent reads m_sOkLabel, so the label must be set before
		// Start.
		ShowStringContent();
		AddButtonMessage();
		InitializeLabelColor();
		AddLabelEffect();
		AddButtonSoundPlayer();
		// Must precede StartFunction, which plays PageIn only when an Animation component is
		// present.
		AddPageAnimation();
		//-- page animation
		StartFunction(null, animationDuration);
		
		
		// The stat labels written here replace the static text that ShowStringContent set, with
		// formatted strings that carry the card's values.
		if(CardShow != null)
		{
			ShowCardButton(CardShow);
			ShowCardValueInfo(CardShow);
			ShowCardSkillInfo(CardShow);
			ShowCardRankBar(CardShow);
		}
		// After 0.1 seconds, removes any TweenAlpha on the card button's bottomInfo; this is
		// scheduled whether or not a card was set.
		Invoke("DestroyLabelTween", 0.1f);
	}

	/// <summary>
	/// Only stores the values; they are applied when Start runs. The default "" equals
	/// string.Empty, which selects the default OK text.
	/// </summary>
	public void ShowCardSamplePage(Card card, string oklabel = "")
	{
		CardShow = card;
		m_sOkLabel = oklabel;
	}

	//Page Label & Button
	private void ShowStringContent()
	{
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			titleLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000152);
		}
		
		if(cardInfoBtn != null && cardInfoBtn.GetComponentInChildren<UILabel>() != null)
		{
			cardInfoBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000021);
		}		

		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			// Example: ShowCardSamplePage(card) leaves m_sOkLabel empty, so text 5000022 is used;
			// ShowCardSamplePage(card, "Use") shows "Use" instead.
			if (m_sOkLabel == string.Empty)
			{
				okBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000022);
			}
			else
			{
				okBtn.GetComponentInChildren<UILabel>().text = m_sOkLabel;
			}
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			cancelBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
		}
		
		if(leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			leadingLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000217);
		}
		if(hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			hpLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000122);
		}
		if(powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000123);
		}
		if(strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000124);
			
		}
		if(intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000125);
		}
	}

	//Page Buton
	private void AddButtonMessage()
	{
		if(cardInfoBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(cardInfoBtn, gameObject, "OnCardInfoBtnClick", UIButtonMessage.Trigger.OnClick);
			// The click handlers later read a CourseButton from the clicked object and pass it to
			// CourseManager.NextStep.
			MainUIGeneral.AddCourseButton(cardInfoBtn, catagory, names[0]);
			MainUIGeneral.AddDoubleClickPreventer(cardInfoBtn);
		}

		if (okBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnOkBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(okBtn, catagory, names[1]);
			MainUIGeneral.AddDoubleClickPreventer(okBtn);
		}
		if(cancelBtn != null)
		{
			MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[2]);
			MainUIGeneral.AddDoubleClickPreventer(cancelBtn);
			
			// Cancel also gets a KeyBindButton, initialized with this page and KeyCode.Escape.
			KeyBindButton buttonKey = cancelBtn.AddComponent<KeyBindButton>();
			
			buttonKey.Initialize(gameObject, KeyCode.Escape);
		}
	}
	//Page Button Sound
	private void AddButtonSoundPlayer()
	{
		//sound effect
		if(cardInfoBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cardInfoBtn, MainUIGeneral.SoundAgree);
		}
		if(okBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
		}
		
		if(cancelBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn,MainUIGeneral.SoundCancel);	
		}
	}
	//Page Label
	private void InitializeLabelColor()
	{
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}
		
		if(cardInfoBtn != null && cardInfoBtn.GetComponentInChildren<UILabel>() != null)
		{
			cardInfoBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if(okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		
		if(leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			leadingLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}
		if(leadingValue != null && leadingValue.GetComponent<UILabel>() != null)
		{
			leadingValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if(hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			hpLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if(powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if(strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
			
		}
		if(intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}

		if (cardName != null && cardName.GetComponent<UILabel>() != null) 
		{
			cardName.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
		}
		if(skill1 != null)
		{
			SkillInfoBar skillInfoBar1= skill1.GetComponent<SkillInfoBar>();
			if(skillInfoBar1 !=null)
			{
				if(skillInfoBar1.skillName != null && skillInfoBar1.skillName.GetComponent<UILabel>() != null) 
				{
					skillInfoBar1.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
				if(skillInfoBar1.skillLV != null && skillInfoBar1.skillLV.GetComponent<UILabel>() != null) 
				{
					skillInfoBar1.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
			}
		}
		if(skill2 != null)
		{
			SkillInfoBar skillInfoBar2= skill2.GetComponent<SkillInfoBar>();
			if(skillInfoBar2 !=null)
			{
				if(skillInfoBar2.skillName != null && skillInfoBar2.skillName.GetComponent<UILabel>() != null) 
				{
					skillInfoBar2.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
				if(skillInfoBar2.skillLV != null && skillInfoBar2.skillLV.GetComponent<UILabel>() != null) 
				{
					skillInfoBar2.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
			}
		}
	}
	//Page Label effect
	private void AddLabelEffect()
	{
		//NGUI LABEL APPEAR
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(titleLabel);
		}
		
		if(cardInfoBtn != null && cardInfoBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cardInfoBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if(okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if(leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(leadingLabel);
		}
		if(hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(hpLabel);
		}
		if(powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(powLabel);
		}
		if(strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(strLabel);
			
		}
		if(intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(intLabel);
		}
		if (cardName != null && cardName.GetComponent<UILabel>() != null) 
		{
			MainUIGeneral.AddNomalContentOutline(cardName);
		}
	}

	//page transistion
	private void AddPageAnimation()
	{
		// An Animation is created only if the object has none and both clips are assigned; if the
		// prefab already has an Animation, no clips are added here, and Play relies on clips with
		// these names already being on it.
		if(gameObject.animation == null && pageIn != null && pageOut != null)
		{
			var pageAnimation = gameObject.AddComponent<Animation>();
			
			pageAnimation.AddClip(pageIn, pageInName);
			pageAnimation.AddClip(pageOut, pageOutName);
		}
	}

	//Card Infomation
	private void AddCardButton()
	{
		if(cardBtnPref != null)
		{
			//Standard Card Button
			cardButton = NGUITools.AddChild(cardButtonPos.transform.parent.gameObject, cardBtnPref);
			cardButton.transform.localPosition = cardButtonPos.transform.localPosition;
		}
	}

	private void ShowCardButton(Card card)
	{
		if(cardButton != null && cardButton.GetComponent<CardButton>() != null)
		{
			_cardOnShow = card;
			cardButton.GetComponent<CardButton>().ShowCardButton(card);
			
			if(lvLabelPos != null)
			{
				CardButton cb = cardButton.GetComponent<CardButton>();
				// Example: card button at world (0,0,5) and lvLabelPos at (1,2,0) put bottomInfo
				// at (1,2,5).
				Vector3 pos = cb.transform.position;
				pos.x = lvLabelPos.transform.position.x;
				pos.y = lvLabelPos.transform.position.y;
				cb.bottomInfo.transform.position = pos;
			}
		}
		
	}
	#region Delay Label TWEEN
	private void  DestroyLabelTween(){
		CardButton cb = cardButton.GetComponent<CardButton>();
		TweenAlpha labelTween = cb.bottomInfo.GetComponent<TweenAlpha>();
		if(labelTween != null) 
		{
			Destroy(labelTween);
		}
	}
	
	#endregion
	#region Card Value & Skill Info
	private void ShowCardValueInfo(Card card)
	{
		if(cardName != null && cardName.GetComponent<UILabel>() !=null)
		{
			cardName.GetComponent<UILabel>().text = card.Info.Name;
		}
		if(leadingValue != null && leadingValue.GetComponent<UILabel>() != null)
		{
			leadingValue.GetComponent<UILabel>().text = card.Info.Cost.ToString();
		}
		//hp
		if(hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			// MainUIGeneral.FormatString gets a format string for the same text id as the static
			// label, and string.Format puts the card's value into it.
			hpLabel.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000122), card.HealthPoint);
		}
		
		if(powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000123), card.SKillPoint);
		}
		
		//str
		if(strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000124), card.AttackValue);
		}
		
		//int
		if(intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000125), card.IntPoint);
		}
	}
	private void ShowCardSkillInfo(Card card)
	{
		// 兩點技能
		int skillPos1 = 1;
		// The first bar shows skill slot 1 and the second bar slot 0.
		int skillPos2 = 0;
		
		if(skill1 != null && skill1.GetComponent<SkillInfoBar>() != null)
		{
			skill1.GetComponent<SkillInfoBar>().ShowSkillInfomation(card, skillPos1);
		}
		if(skill2 != null && skill2.GetComponent<SkillInfoBar>() != null)
		{
			skill2.GetComponent<SkillInfoBar>().ShowSkillInfomation(card, skillPos2);
		}
	}
	private void ShowCardRankBar(Card card) 
	{
		if(cardRank != null && cardRank.GetComponent<RankBar>() != null)
		{
			// Passes the card's current and maximum rank, plus the constant 5, to the rank bar.
			cardRank.GetComponent<RankBar>().Set(card.Info.Rank, card.Info.MaxRank, 5);
		}
		
	}
	#endregion
	
	#region PAGE Animation
	//PAGE STATUS
	public override void StartFunction(UIPageEventHandler fn, float durationTime)
	{
		// Plays PageIn first, then hands the callback and duration to the base page; Start passes
		// a null callback.
		if(gameObject.animation != null)
		{
			gameObject.animation.Play(pageInName);
		}
		
		base.StartFunction(fn, durationTime);
	}
	/// <summary>
	/// Plays PageOut, then lets the base page handle the callback and duration; each button exit
	/// comes through here by way of the one-argument overload.
	/// </summary>
	public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
	{
		if(gameObject.animation != null)
		{
			gameObject.animation.Play(pageOutName);
		}
		base.LeaveFunction(fn, durationTime);
	}
	
	public override void LeaveFunction(UIPageEventHandler fn)
	{
		LeaveFunction(fn, animationDuration);
	}
	#endregion
	
	#region CARD ForgePage CallBack
	//卡牌詳細
	private void ShowCardInfoPage(UIPageAnimation uiPageAnimation)
	{
		// The card and BigPic widget type are stored on Main.Instance before PushPage, so
		// CardInfoExPage can read them once it is pushed.
		Main.Instance.InfoPageCard = _cardOnShow;
		Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
		CardInfoExPage infoPage = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
	}
	
	#endregion

	#region BUTTON
	private void OnCardInfoBtnClick(GameObject go)
	{
		// Each handler advances the tutorial with the clicked button's CourseButton before
		// starting the leave transition.
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		LeaveFunction(ShowCardInfoPage);
	}
	//OK
	private void OnOkBtnClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		// OnOKFunction and OnCancelFunction are assigned by the caller; they are passed unchanged
		// to the base leave logic.
		LeaveFunction(OnOKFunction);
		
	}
	//CANCEL
	private void OnCancelBtnClick(GameObject go)
	{
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		LeaveFunction(OnCancelFunction);
		
	}
	#endregion
	#region DESTROY
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	#endregion
}
