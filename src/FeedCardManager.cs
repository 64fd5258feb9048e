/*
 * Runs the card feeding flow: picking the card to increase, filling feed slots through single or
 * multi select card selectors, sending the feed request and then showing the result. The shared
 * state is IncreaseCard and FeedCard, a list padded with nulls to MaxFeedCardCount so that slot
 * indices stay valid. Pages hand over through LeaveFunction callbacks: the current page leaves and
 * then a Show method builds the next one, and a field guards each page so only one instance exists
 * at a time. A successful reply leads into FeedFinishWork, which plays FeedCardAnimation.
 * FeedCaculatePage then shows the gains, and OnCountExpFinish reloads the card and reopens the
 * feed page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class FeedCardManager : MonoBehaviour
{
	#region UIElements
	private Game.Card _incressCard;
	public Game.Card IncreaseCard
	{ get { return _incressCard; } set { _incressCard = value; } }

	private List<Game.Card> _feedCard;
	public List<Game.Card> FeedCard
	{ get { return _feedCard; } set { _feedCard = value; } }

	/// <summary>
	/// The card picked in a selector, held until the sample info page confirms or cancels it.
	/// </summary>
	private Game.Card _cardSelect;

	private Game.Card CardSelect
	{ get { return _cardSelect; } set { _cardSelect = value; } }

	/// <summary>
	/// The slot chosen on the feed page. Single-select confirm and remove write into this index, so
	/// it must be set first by OnFCPFeedFN.
	/// </summary>
	private int _feedCardIndex;

	private int FeedCardIndex
	{ get { return _feedCardIndex; } set { _feedCardIndex = value; } }
	#endregion

	#region #constData
	/// <summary>
	/// Label prefixes for the fee (index 0) and experience (index 1) shown in the multi-select
	/// selector.
	/// </summary>
	private string[] msPageBottomLabel = new string[]{ 
		CommonData.Instance.TranslatedString(5000176), 
		CommonData.Instance.TranslatedString(5000177) };

	private string incressTitleStr = CommonData.Instance.TranslatedString(5000178);

	private int MaxFeedCardCount
	{ get { return Common.MaxFeedCardNum; } }

	private List<Card> CardList
	{
		get { return MainUIGeneral.GetCardAlbumList(); }
	}
	
	private List<List<Card>> CardGroup
	{
		get { return GameApp.Instance.SelfData.AllCardGroupDataList; }
	}
	
	private List<List<string>> CardGroupIDs
	{
		get { return GameApp.Instance.SelfData.AllCardGroupList; }
	}

	private int MaxGroupCount
	{
		get { return Common.MaxCardGroupNum; }
	}

	private List<int> _insertGroup;

	/// <summary>
	/// Built lazily as 0 to MaxGroupCount-1, so the cards of every group are passed to the
	/// selectors as in use.
	/// </summary>
	private List<int> InsertGroup
	{
		get
		{
			if (_insertGroup == null)
			{
				_insertGroup = new List<int>();
				for (int i = 0; i < MaxGroupCount;++i )
				{
					_insertGroup.Add(i);
				}
			}
			return _insertGroup;
		}
	}
	
	#endregion
	
	private bool isMsgSend;
	
	/// <summary>
	/// The experience gain computed locally when sending, scaled by the activity bonus, and shown
	/// later on the calculation page.
	/// </summary>
	private int basicExpGain;
	
	private int basicSkExpGain;
	// 强化经验比例
	private float expRatio;
	
	/// <summary>
	/// The difference between the skill 1 level of the card in the reply and the current
	/// IncreaseCard.
	/// </summary>
	private int skillLevelGain;
	
	private UIMultipleLabel multiLabel;

	#region Anim
	public delegate void CallBackDelegate();
	public GameObject feedCardPagePref;

	public CallBackDelegate OnBackFn = null;

	public CallBackDelegate OnEnterStoreFn = null;

	public CallBackDelegate OnEnterGoldStoreFn = null;

	private GameObject _currentFeedCardPage = null;

	//卡牌详细信息界面
	public GameObject cardSampleInfoPref;
	private GameObject _currentCardSampleInfo = null;

	// 卡牌选择界面
	private CardSelector _cardSelector;


	//强化动画
	public GameObject FeedCardAniPref;
	private GameObject _currentFeedCardAni = null;

	private FeedCaculatePage _caculatePage = null;

	private FeedCardPage _FeedCardPage;
	#endregion

	#region Result Methods
	/// <summary>
	/// Registers the reply handler. Without an IncreaseCard the flow starts in the increase-card
	/// selector, otherwise it opens the feed page directly.
	/// </summary>
	void Start()
	{
		GameApp.Instance.MsgHandler.Listener.OnFeedCard = OnFeedCardMsgRecive;
		if (FeedCard == null)
		{
			InitializeFeedCardList();
		}
        _cardSelect = null;
		_feedCardIndex = -1;
		if (IncreaseCard == null)
		{
			ShowIncressSSCardPage(false,InsertGroup);
		}
		else
		{
			ShowFeedCardPage(IncreaseCard,FeedCard);
		}
	}
   
	void InitializeFeedCardList()
	{
		FeedCard = new List<Game.Card>();
		for (int i = 0; i < MaxFeedCardCount; ++i)
		{
			FeedCard.Add(null);
		}
	}
	#endregion


	#region ShowMethods
	/// <summary>
	/// Differs from ShowFeedCardSampleInfoPage only in the OK callback, which sets the increase
	/// card instead of a feed slot.
	/// </summary>
	void ShowIncressCardSampleInfoPage(Card card)
	{
		if (_currentCardSampleInfo == null)
		{
            GameObject target = NGUITools.AddChild (this.gameObject, cardSampleInfoPref);
			target.transform.localPosition = new Vector3(0, 0, -2);
			CardSampleInfoPage csPage = target.GetComponent<CardSampleInfoPage>();
            csPage.OnOKFunction = OnIncressCardConfirm;
			csPage.OnCancelFunction = OnCardSelectCancel;
			csPage.ShowCardSamplePage(card, string.Empty);
			_currentCardSampleInfo = target;
		}
	}

	void ShowFeedCardSampleInfoPage(Card card)
	{
		if (_currentCardSampleInfo == null)
		{
            GameObject target = NGUITools.AddChild (this.gameObject, cardSampleInfoPref);
			target.transform.localPosition = new Vector3(0, 0, -2);
			CardSampleInfoPage csPage = target.GetComponent<CardSampleInfoPage>();
			csPage.OnOKFunction = OnFeedCardConfirm;
			csPage.OnCancelFunction = OnCardSelectCancel;
			csPage.ShowCardSamplePage(card, string.Empty);
			_currentCardSampleInfo = target;
		}
	}

	private void ShowIncressSSCardPage(bool hasRemoveBtn, List<int> insertGroup)
	{
		if (_cardSelector == null)
		{
            // Cards in any group are collected so the selector can treat them as in use.
            List<Card> cardsInUsing = new List<Card>();
			foreach (int group in insertGroup)
			{
				for (int i = 0; i < CardGroup[group].Count; ++i)
				{
					if(CardGroup[group][i] != null)
					{
						cardsInUsing.Add (CardGroup[group][i]);
					}
				}
			}

            CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
			properties.titleStr = incressTitleStr;
			properties.cardsInUsing = cardsInUsing;
			properties.OnBackFN = OnLeaveIncressSSCardPage;
			properties.hasRemove = hasRemoveBtn;
			properties.OnCardSelect = OnIncressCardSelect;
            properties.GetEnableListFN = GetIncressCardBagEnableList;
            _cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, properties);
		}
	}

	private void ShowFeedSSCardPage(bool hasRemoveBtn, List<int> insertGroup)
	{
		if (_cardSelector == null)
		{
            List<Card> cardsInUsing = new List<Card>();
			foreach (int group in insertGroup)
			{
				for (int i = 0; i < CardGroup[group].Count; ++i)
				{
					if(CardGroup[group][i] != null)
					{
						cardsInUsing.Add (CardGroup[group][i]);
					}
				}
			}
            CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
			properties.titleStr = string.Empty;
            properties.cardsInUsing = cardsInUsing;
            properties.OnBackFN = LeaveSSCardPage;
            properties.hasRemove = hasRemoveBtn;
			properties.OnCardSelect = OnFeedCardSelect;
			properties.GetEnableListFN = GetFeedCardBagEnableList;
            _cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, properties);
		}
	}
	private void ShowMSCardPage(List<Card> cardSelect, List<int> groupInsert)
	{
		if (_cardSelector == null)
		{
            List<Card> cardsInUsing = new List<Card>();
			foreach (int group in groupInsert)
			{
				for (int i = 0; i < CardGroup[group].Count; ++i)
				{
					if(CardGroup[group][i] != null)
					{
                        cardsInUsing.Add(CardGroup[group][i]);
					}
				}
			}

            CardSelector.MultiProperties properties = new CardSelector.MultiProperties();
			properties.titleStr = string.Empty;
			properties.skillCompareCard = IncreaseCard;
			properties.OnBackFN = OnMSCardPageBack;
			properties.cardsOnSelect = cardSelect;
            properties.cardsInUsing = cardsInUsing;
			properties.OnCardSelect = OnCardSelect;
			properties.OnCardSelectOK = OnCardSelectOK;
			properties.GetEnableListFN = GetFeedCardMSBagEnableList;
			_cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, properties);
		}
        
        
	}

	private void ShowFeedCardPage(Card incressCard, List<Card> feedCard)
	{
		if (_currentFeedCardPage == null)
		{
			GameObject target = NGUITools.AddChild (this.gameObject, feedCardPagePref);
			FeedCardPage fcPage = target.GetComponent<FeedCardPage>();
			fcPage.OnIncressCardFN = OnFCPIncressFN;
			fcPage.OnFeedCardFN = OnFCPFeedFN;
			fcPage.OnAddFeedCardFN = OnFCPAddFeedFN;
			fcPage.OnStartFeedFN = OnStartFeedFn;
			fcPage.OnBackFN = OnFCPIncressFN;
            fcPage.OnEnterStoreFN = EnterStoreBuyMoney;
            fcPage.OnEnterGoldStoreFN = EnterStoreBuyGold;
			fcPage.Initialize(this);
			fcPage.ShowFeedCardPage(incressCard,feedCard);
			_currentFeedCardPage = target;
			_FeedCardPage = fcPage;
		}
	}

    private GameObject ShowFeedCardAnimation()
	{
		if (_currentFeedCardAni == null)
		{
			GameObject target = NGUITools.AddChild (this.gameObject,FeedCardAniPref);
			_currentFeedCardAni = target;
			
		}
		return _currentFeedCardAni;
	}

	private void LeaveCurrentSSCardPage(UIPageEventHandler fn)
	{
		if (_cardSelector != null)
		{
			_cardSelector.LeaveFunction(fn);
		}
	}

	private void ShowCurrentFeedCardPage(UIPageAnimation uiPageAnim)
	{
		ShowFeedCardPage(IncreaseCard,FeedCard);
	}


	private void LeaveMSPage(UIPageEventHandler fn)
	{
		if (_cardSelector != null)
		{
			_cardSelector.LeaveFunction(fn);
		}
	}
	private void ShowIncressSSPage(UIPageAnimation uiPageAnim)
	{
        ShowIncressSSCardPage(false,InsertGroup);
	}

	private void ShowFeedSSPage(UIPageAnimation uiPageAnim)
	{
		ShowFeedSSCardPage(true,InsertGroup);
	}

	private void ShowFeedMSPage(UIPageAnimation uiPageAnim)
	{
        List<Card> cardSelect = new List<Card>();
		for (int i = 0; i < FeedCard.Count; ++i)
		{
			if(FeedCard[i] != null)
			{
			    cardSelect.Add (FeedCard[i]);
			}
		}
		ShowMSCardPage(cardSelect,InsertGroup);
	}


    /// <summary>
    /// Disables cards that are at max level with both skills at max. When the selector passes a
    /// dictionary, that dictionary is returned unchanged.
    /// </summary>
    private Dictionary<string, CardEnable> GetIncressCardBagEnableList(List<Card> cardInSelect, Dictionary<string, CardEnable> enableCardList)
    {
		Dictionary<string, CardEnable> ret = new Dictionary<string, CardEnable>();
        if (enableCardList == null)
        {
            List<Game.Card> maxLevelCard = CardList.FindAll(card =>{
                return card.IsMaxLevel
                    && card.IsSkillMaxLevel(0)
                    && card.IsSkillMaxLevel(1);});
            foreach (Game.Card card in maxLevelCard)
            {
                ret[card.ID] = CardEnable.Disable;
            }
        }
        else
        {
            ret = enableCardList;
        }
        return ret;
    }

    /// <summary>
    /// Disables the increase card itself, any card in a group, any card already in a slot, and any
    /// card whose non-zero m_FedType minus one differs from the increase card's Type. A card with
    /// m_FedType 0 can feed any target, while m_FedType 3 is allowed only when Type is 2.
    /// </summary>
    private Dictionary<string, CardEnable> GetFeedCardBagEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> ret = new Dictionary<string, CardEnable>();
        if (enableCardList == null)
        {
			ret.Add(IncreaseCard.ID, CardEnable.Disable);
            List<Game.Card> filerCard = CardList.FindAll(card =>
                {
                    for (int i = 0; i < CardGroupIDs.Count; ++i)
                    {
                        if (CardGroupIDs[i].Contains(card.ID))
                        {
                            return true;
                        }
                    }
                    if (FeedCard.Contains(card))
                    {
                        return true;
                    }
                    return card.Info.m_FedType != 0 && !((int)card.Info.m_FedType - 1 == (int)IncreaseCard.Info.Type);
                }
            );
            foreach (Game.Card card in filerCard)
            {
                ret[card.ID] = CardEnable.Disable;
            }
        }
        else 
        {
            ret = enableCardList;
        }
        return ret;
    }

    /// <summary>
    /// Recomputed from the current selection. Once the selection reaches MaxFeedCardCount, every
    /// unselected card is disabled, so already selected cards stay clickable and can be removed.
    /// Valuable cards and cards in groups are disabled here as well.
    /// </summary>
    private Dictionary<string, CardEnable> GetFeedCardMSBagEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> ret = new Dictionary<string, CardEnable>();
        ret.Add(IncreaseCard.ID, CardEnable.Disable);
        List<Game.Card> filerCard = CardList.FindAll(card =>
            {
				if (cardOnSelect.Count >= MaxFeedCardCount &&
                    !cardOnSelect.Contains(card))
				{
					return true;
				}
                for (int i = 0; i < CardGroupIDs.Count; ++i)
                {
                    if (CardGroupIDs[i].Contains(card.ID))
                    {
                        return true;
                    }
                }
                if (card.Valuable == true)
                {
                    return true;
                }
                return card.Info.m_FedType != 0 && !((int)card.Info.m_FedType - 1 == (int)IncreaseCard.Info.Type);
            }
        );
        foreach (Game.Card card in filerCard)
        {
            ret[card.ID] = CardEnable.Disable;
        }
        return ret;
    }
	#endregion

	#region CallBackFunctions

	/// <summary>
	/// Totals the non-null slots for the local experience figures and sends only their IDs.
	/// Convert.ToInt32 rounds the scaled value, so 150 exp with a 1.5 bonus gives 225.
	/// </summary>
	private void SendFeedCardMsg(bool isGoldFeed)
	{
		List<string> feedCardIDs = new List<string>();
		List<Game.Card> cardFeed = new List<Game.Card>();
		basicExpGain = 0;
		basicSkExpGain = 0;
		for (int i = 0; i < FeedCard.Count; ++i)
		{
			if (FeedCard[i] != null)
			{
				feedCardIDs.Add(FeedCard[i].ID);
				cardFeed.Add (FeedCard[i]);
			}
		}
		basicExpGain += Game.Card.CalculateFeedExp(IncreaseCard,cardFeed);
		basicExpGain = Convert.ToInt32(basicExpGain * GameApp.Instance.ActivityData.CardExpBonus);
		basicSkExpGain += (Game.Card.CalculateFeedSkExp(IncreaseCard,cardFeed))[1];
		basicSkExpGain = Convert.ToInt32(basicSkExpGain * GameApp.Instance.ActivityData.SkillupBonus);
		GameApp.Instance.MsgHandler.FeedCard(IncreaseCard.ID,feedCardIDs,isGoldFeed);
		isMsgSend = true;
	}

	/// <summary>
	/// The data is packed in the order FeedCardAnimation.DisplayAnimation reads it: card, slot
	/// list, then expRatio, which selects the animation tier.
	/// </summary>
	private void FeedFinishWork(UIPageAnimation page)
	{
		ArrayList data = new ArrayList ();
		data.Add (IncreaseCard);
		data.Add (FeedCard);
        data.Add(expRatio);
		GameObject aniObj = ShowFeedCardAnimation();
		CardPageAnimation cpa = aniObj.GetComponent<CardPageAnimation>();
		cpa.ExcuteAnimation(OnAnimationFinish,data);
	}

	/// <summary>
	/// Nulls each slot and pads the list up to MaxFeedCardCount. Entries past the maximum are left
	/// untouched.
	/// </summary>
	private void ClearFeedCard(List<Game.Card> feedcard)
	{
		for (int i = 0; i < MaxFeedCardCount; ++i)
		{
			if(i < feedcard.Count)
			{
				feedcard[i] = null;
			}
			else
			{
				feedcard.Add(null);
			}
		}
	}

	/// <summary>
	/// Fetches the card again by ID so that IncreaseCard carries the data after feeding.
	/// </summary>
	private void ClearData()
	{
        Main.Instance.RefreshUserInfo();
		ClearFeedCard (FeedCard);
        string oldID = IncreaseCard.ID;
        IncreaseCard = GameApp.Instance.SelfData.FindCard(oldID);
	}

    void EnterStoreBuyMoney(FeedCardPage page)
    {
        if (OnEnterStoreFn != null)
        {
            OnEnterStoreFn();
        }
    }

    void EnterStoreBuyGold(FeedCardPage page)
    {
        if (OnEnterGoldStoreFn != null)
        {
            OnEnterGoldStoreFn();
        }
    }

    void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        CardSelect = null;
    }

    /// <summary>
    /// Changing the increase card empties every feed slot.
    /// </summary>
    void OnIncressCardConfirm(UIPageAnimation uiPageAnim)
    {
        IncreaseCard = CardSelect;
        ClearFeedCard(FeedCard);
        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    void OnFeedCardConfirm(UIPageAnimation uiPageAnim)
    {
        FeedCard[FeedCardIndex] = CardSelect;
        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    void LeaveSSCardPage(CardSelector selector)
	{
		LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
	}


	void OnLeaveIncressSSCardPage(CardSelector selector)
	{
		LeaveCurrentSSCardPage(OnLeaveFeedCardPage);
	}

	void OnIncressCardSelect(Card card, UILabel bottomLabel, UILabel bottomRight)
	{
		if (card != null)
		{
			CardSelect = card;
			ShowIncressCardSampleInfoPage(CardSelect);
		}
	}

	void OnFeedCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight)
	{
        // The remove pseudo-card clears the current slot instead of opening the info page.
        if (card != null && card.ID == CardButton.removeCardID)
        {
            FeedCard[FeedCardIndex] = null;
            LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
        }
        else if (card != null)
		{
			CardSelect = card;
			ShowFeedCardSampleInfoPage(CardSelect);
		}
	}

	void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
	{
	}

   
	void OnMSCardPageBack(CardSelector selector)
    {
        LeaveMSPage(ShowCurrentFeedCardPage);
    }

	/// <summary>
	/// Runs on every change in the multi-selection. The fee and experience are scaled by the
	/// activity bonuses. The fee label is created once under bottomLeft's parent at its position
	/// and reused afterwards, and the fee turns red when it exceeds the player's silver coins.
	/// </summary>
	void OnCardSelect(List<Game.Card> cards, UILabel bottomLeft,UILabel bottomRight)
	{
		int feedFee = Game.Card.CalculateFeedFee(IncreaseCard,cards);
		int feedExp = Game.Card.CalculateFeedExp(IncreaseCard,cards);
		feedFee = Convert.ToInt32(feedFee * GameApp.Instance.ActivityData.FeedFeeBonus);
		feedExp = Convert.ToInt32(feedExp * GameApp.Instance.ActivityData.CardExpBonus);
		if(multiLabel == null)
		{
			GameObject source = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
            multiLabel = NGUITools.AddChild(bottomLeft.transform.parent.gameObject, source).GetComponent<UIMultipleLabel>();
            multiLabel.transform.localPosition = bottomLeft.transform.localPosition;

            multiLabel.Show(new Vector3(0, 0, -1), bottomLeft.transform.localScale, true, new string[] { msPageBottomLabel[0], feedFee.ToString() });
		}
		else
		{
            multiLabel.Contents = new string[] { msPageBottomLabel[0], feedFee.ToString() };
		}
		if (feedFee > GameApp.Instance.SelfData.SilverCoin)
		{
			multiLabel.Labels[1].color = Color.red;
		}
		else
		{
			multiLabel.Labels[1].color = bottomLeft.color;
		}
        if (bottomLeft != null)
        {
            bottomLeft.enabled = false;
        }
        if (bottomRight != null)
        {
            bottomRight.text = msPageBottomLabel[1] + feedExp.ToString();
        }
	}

	/// <summary>
	/// The selector's list replaces FeedCard and is padded with nulls so that the slot indices stay
	/// valid.
	/// </summary>
	void OnCardSelectOK(List<Game.Card> cards, CardSelector selector)
	{
		FeedCard = cards;
		if(FeedCard.Count < MaxFeedCardCount)
		{
			for(int i = FeedCard.Count;i < MaxFeedCardCount;++i)
			{
				FeedCard.Add(null);
			}
		}
		LeaveMSPage(ShowCurrentFeedCardPage);
	}

	private void OnDisableCardSelect(GameObject item)
	{

	}
	
	#endregion

	#region FCPCallBack
	
	/// <summary>
	/// A null page skips the leave animation and shows the next page straight away. The two
	/// callbacks below follow the same pattern.
	/// </summary>
	void OnFCPIncressFN(FeedCardPage fcp)
	{
		if (fcp != null)
		{
			fcp.LeaveFunction(ShowIncressSSPage);
		}
		else
		{
			ShowIncressSSPage(null);
		}
	}

	void OnFCPFeedFN(FeedCardPage fcp)
	{
		if (fcp != null)
		{
			//设置当前选择的卡片
			FeedCardIndex = fcp.FeedCardIndex;
			fcp.LeaveFunction(ShowFeedSSPage);
		}
		else
		{
			ShowFeedSSPage(null);
		}
	}

	void OnFCPAddFeedFN(FeedCardPage fcp)
	{
		if (fcp != null)
		{
			fcp.LeaveFunction(ShowFeedMSPage);
		}
		else
		{
			ShowFeedMSPage(null);
		}
	}

	/// <summary>
	/// The page is stored so that the reply handler can make it leave.
	/// </summary>
	void OnStartFeedFn(FeedCardPage fcp)
	{
		_FeedCardPage = fcp;
		SendFeedCardMsg(fcp.IsGoldFeed);
	}
	
	#endregion
	
	#region MsgReceive
	
	/// <summary>
	/// On failure nothing changes and the feed page stays open.
	/// </summary>
	void OnFeedCardMsgRecive(WebMsg msg)
	{
		if ((msg.ErrorCode == WebErrorCode.Success))
		{
			CourseManager.Instance.NextStepForSendMessage();
		}
		else
		{
			isMsgSend = false;
			return;
		}
		// The page leaves and the animation starts only when the request succeeded.
		_FeedCardPage.GetComponent<UIPageControl>().LeaveFunction(FeedFinishWork);
		_FeedCardPage = null;
		FeedCardMsg feedMsg = (FeedCardMsg)msg;
		if ((msg.ErrorCode == WebErrorCode.Success) && feedMsg.m_Type == "GoldCoin")
		{
			ValuePotion.Instance.TrackEvent("feed_card",feedMsg.m_GoldFee);
		}
		// expRatio must be stored here because FeedFinishWork passes it to the animation to pick
		// its tier.
		expRatio = feedMsg.m_ExpRatio;
        // Compares against IncreaseCard before ClearData refreshes it, so this gives the skill
        // level gained by this feed.
        skillLevelGain = feedMsg.m_TargetCard.GetSkillLevel(1) - IncreaseCard.GetSkillLevel(1);
		Main.Instance.RefreshUserInfo();
		isMsgSend = false;
	}
	
	#endregion
	
	#region PageCallBack
	
	/// <summary>
	/// The bottom buttons hidden by the animation come back before the calculation page opens.
	/// </summary>
	void OnAnimationFinish(CardPageAnimation cpa)
	{
		Main.Instance.HideBottomButtons(false);
		_caculatePage = FeedCaculatePage.Show(gameObject,new Vector3(0,0,-2),IncreaseCard, basicExpGain, expRatio, skillLevelGain, basicSkExpGain,
            OnCountExpFinish);
	}
	
	void OnFeedCardPageBack(FeedCardPage fcp)
	{
		fcp.LeaveFunction(OnLeaveFeedCardPage);
	}
	
	private void OnLeaveFeedCardPage(UIPageAnimation uiPageAnim)
	{
		// Called only after a card selector is shown, since it dereferences _cardSelector without
		// a check.
		_cardSelector.CancelDestroy();
		_cardSelector = null;
		if (OnBackFn != null)
		{
			OnBackFn();
		}
	}
	
	/// <summary>
	/// Clears the slots, refreshes the card, and then reopens the feed page with the updated card.
	/// </summary>
	private void OnCountExpFinish()
	{
		_caculatePage = null;
		ClearData();
        Invoke("ReleaseAsset", 0.3f);
		ShowFeedCardPage(IncreaseCard,FeedCard);
	}

    private void ReleaseAsset()
    {
    }
	#endregion
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
