/*
 * Runs a card-selling flow: a multi-select card picker, an optional warning dialog for high-rarity
 * cards, a sale confirmation panel, and a sell request to the server. Start registers the
 * sell-response handler and opens the picker. Confirming a selection stores it in cardSelect, then
 * either shows the warning or leaves the picker and opens the confirmation. Confirming there sends
 * the card IDs, and the response clears the selection and returns to the picker. Each step runs as
 * the callback of the previous page's leave call, and the stored panel references stop a second
 * copy from opening while one exists.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;


public class CardSaleManager : MonoBehaviour 
{
	/// <summary>
	/// These are read from CommonData when the component is created. Entry 0 is a format string
	/// that OnCardSelect fills with the gold and spirit totals, and entry 1 is the prefix of the
	/// count label.
	/// </summary>
	private string[] msPageBottomLabel =
	{
		CommonData.Instance.TranslatedString(5000232),
		CommonData.Instance.TranslatedString(5000233),
	};
	
	private string msPageTitleStr = CommonData.Instance.TranslatedString(5000236);
	
	
	/// <summary>
	/// Holds the current selection. OnCardSelectOK replaces it with the picker's list, a successful
	/// sale clears it, and it is handed back to the picker as the preselected cards.
	/// </summary>
	List<Card> cardSelect;
	
	GameObject _currentSaleCardConfirm;
	GameObject _currentUIMsgBox;
	CardSelector _cardSelector;
	
	public GameObject saleCardConfirmPref;
	public GameObject uiMsgBoxPref;
	UILoadingBox uiLoadingBox;	
	
	public delegate void UIPageDelegate();
	public UIPageDelegate OnCardSalePageLeave = null;
	
	/// <summary>
	/// Set when the sell request goes out and reset once its response is handled.
	/// </summary>
	bool isMsgSend = false;
	
	// 最大選擇卡片數量 
	private int MaxSelect
	{
		get
		{
			// Serves both as the cap past which unselected cards are disabled and as the
			// denominator of the count label.
			return 10;
		}
	}
	
	// 高稀有度 
	private int HightRank
	{
		get
		{
			// A selected card whose Info.Rank is at or above this value makes the warning dialog
			// appear before confirmation.
			return 3; // SR
		}
	}
	
	/// <summary>
	/// 卡片list
	/// </summary>
	/// <value>The card list.</value>
	private List<Card>  CardList
	{
		get { return MainUIGeneral.GetCardAlbumList();}
	}
	
	/// <summary>
	/// 獲取所有卡牌集換條件
	/// </summary>
	/// <value>The card group.</value>
	private List<List<string>> CardGroupList
	{
		// Each entry is a list of card IDs, matched against Card.ID in GetCardEnableList.
		get { return GameApp.Instance.SelfData.AllCardGroupList;}
	}
	
	/// <summary>
	/// 獲取所有卡牌集換
	/// </summary>
	/// <value>The card group.</value>
	public List<List<Card>> CardGroup
	{
		get {return GameApp.Instance.SelfData.AllCardGroupDataList;}
	}
	
	/// <summary>
	/// Yields every condition index, so with three conditions it returns [0, 1, 2] and the picker
	/// gathers cards from all groups.
	/// </summary>
	private List<int> GroupInsert
	{
		get
		{
			List<int> list = new List<int>();
			for(int i = 0; i < CardGroupList.Count; i ++)
			{
				list.Add(i);
			}
			return list;
		}
	}
	
#region 函數
	// Use this for initialization
	void Start () 
	{
        // Plain assignment, so it replaces any handler already set on the listener.
        GameApp.Instance.MsgHandler.Listener.OnSellCard = OnSaleCardOK;
		cardSelect = new List<Card>();
		ShowMSCardPage(cardSelect, GroupInsert);
	}
	
	
	/// <summary>
	/// 顯示卡片回收界面
	/// </summary>
	private void ShowMSCardPage(List<Card> cardSelect,List<int> groupInsert)
	{
		// The picker is built only while no reference is held, so repeated calls do nothing.
		if(_cardSelector == null)
		{
			// Collects the non-null cards of each group as cardsInUsing. CardGroup must have at
			// least as many lists as CardGroupList, because the indices come from CardGroupList's
			// count.
			List<Card> cardsInUsingList = new List<Card>();
			foreach(int groupIndex in groupInsert)
			{
				for(int i = 0; i < CardGroup[groupIndex].Count; i++)
				{
					if(CardGroup[groupIndex][i] != null)
					{
						cardsInUsingList.Add(CardGroup[groupIndex][i]);	
					}			
				}
			}
			
			
			CardSelector.MultiProperties uiProperties = new CardSelector.MultiProperties();
			uiProperties.titleStr = msPageTitleStr;		 
			uiProperties.OnBackFN = OnMSCardPageBack;
			uiProperties.cardsOnSelect = cardSelect;
			uiProperties.cardsInUsing = cardsInUsingList;
			uiProperties.OnCardSelect = OnCardSelect;
			uiProperties.OnCardSelectOK = OnCardSelectOK;
			uiProperties.GetEnableListFN = GetCardEnableList;
			
			_cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, uiProperties);
		}
	}
	
	
	/// <summary>
	/// 顯示高稀有度警告窗
	/// </summary>
	private void ShowHRWarningMsgBox()
	{
		// Only one warning box is created while _currentUIMsgBox refers to a live object. Its two
		// buttons route to OnUIMsgBoxOK and OnUIMsgBoxCancel.
		if(_currentUIMsgBox == null)
		{
			UIMessageBoxInfo uiMsgBoxInfo = new UIMessageBoxInfo(); 
			uiMsgBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			string temStr = CommonData.Instance.TranslatedString(5000235);
			uiMsgBoxInfo.infomation = temStr;
			uiMsgBoxInfo.chechInfo = string.Empty;
			uiMsgBoxInfo.warningInfo = string.Empty;
			uiMsgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
			uiMsgBoxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
			GameObject msgBox = NGUITools.AddChild(this.gameObject, uiMsgBoxPref);
			msgBox.transform.localPosition = new Vector3(0, 0, -2);
			UIMessageBox uiMsgBox = msgBox.GetComponent<UIMessageBox>();
			uiMsgBox.ShowDoubleBtnMesageBox(uiMsgBoxInfo, OnUIMsgBoxOK, OnUIMsgBoxCancel);	
			_currentUIMsgBox = msgBox;
		}
	}
	
	
	private void ShowCardSaleConfirm(List<Card> cards)
	{
		if(_currentSaleCardConfirm == null)
		{
			GameObject saleCardConfirm = NGUITools.AddChild(this.gameObject, saleCardConfirmPref);
			saleCardConfirm.transform.localPosition = new Vector3(0, 0, -3);
			SaleCardConfirm saleCardConfirmScript = saleCardConfirm.GetComponent<SaleCardConfirm>();
			saleCardConfirmScript.OnConfirmFunction = OnConfirmOK;
			saleCardConfirmScript.OnCancelFunction = OnConfirmCancel;
			saleCardConfirmScript.OnBackFunction = OnConfirmCancel;
			// Shows the stored selection; the only caller passes that same list.
			saleCardConfirmScript.ShowSaleCardConfirm(cardSelect);
		
			_currentSaleCardConfirm = saleCardConfirm;
		}
			
	}
	
	
	/// <summary>
	/// 返回之前的界面 
	/// </summary>
	/// <param name="fn">Fn.</param>
	private void LeaveMSPage(UIPageEventHandler fn)
	{
		// When the picker exists, fn runs after its leave; otherwise fn runs at once with null, so
		// every callback must accept a null animation.
		if(_cardSelector != null)
		{
			_cardSelector.LeaveFunction(fn);
		}
		else 
		{
			if(fn != null) fn(null);
		}
	}
	
	/// <summary>
	/// 離開卡片出售確認界面
	/// </summary>
	/// <param name="fn">Fn.</param>
	private void LeaveCardConfirmPage(UIPageEventHandler fn)
	{
		// Follows the same rule as LeaveMSPage, applied to the confirmation panel's UIPageControl.
		if(_currentSaleCardConfirm != null)
		{
			_currentSaleCardConfirm.GetComponent<UIPageControl>().LeaveFunction(fn);
		}
		else 
		{
			if(fn != null) fn(null);
		}
	}
	
	/// <summary>
	/// 卡片可選性判定
	/// </summary>
	/// <returns>The card enable list.</returns>
	/// <param name="cardOnSelect">Card on select.</param>
	/// <param name="enableCardList">Enable card list.</param>
	private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		// Returns only Disable entries keyed by card ID, and cards with no entry keep their
		// default state. Once ten cards are chosen, every album card outside the selection is
		// disabled. Any card listed in a collection condition, or marked Valuable, is disabled
		// whatever the count.
		Dictionary<string, CardEnable> enableList = new Dictionary<string, CardEnable>();
		List<Card> cardsSelected = CardList.FindAll(card => {
			if(cardOnSelect.Count >= MaxSelect && 
				!cardOnSelect.Contains(card))
			{
				return true;
			}
			
			// 遍歷每條集換條件 
			for(int i = 0; i < CardGroupList.Count; i++)
			{
				if(CardGroupList[i].Contains(card.ID))
					return true;
			} 
			
			if(card.Valuable)
			{
				return true;
			}
			return false;
		});
		
		foreach(Card euiSlot in cardsSelected)
		{
			enableList[euiSlot.ID] = CardEnable.Disable;
		}
		return enableList;
	}
	
	/// <summary>
	/// 顯示之前的選擇
	/// </summary>
	private void ShowCurrentMSPage(UIPageAnimation uiPageAnim)
	{
		ShowMSCardPage(cardSelect, GroupInsert);
	}
	
	/// <summary>
	/// 發送消息
	/// </summary>
	/// <param name="cards">Cards.</param>
	private void SaleCardMsgSend(List<Card> cards)
	{
		List<string> cardIDs = new List<string>();
		
		for(int i = 0; i < cards.Count; i ++)
		{
			cardIDs.Add(cards[i].ID);
		}
	
		GameApp.Instance.MsgHandler.SellCard(cardIDs);
		isMsgSend = true;
	}
	
	/// <summary>
	///  更新玩家數據
	/// </summary>
	private void UpdateUserInfo()
	{
		Main.Instance.RefreshUserInfo();
	}
#endregion
	
#region 事件	
	/// <summary>
	/// 卡片回收界面 返回
	/// </summary>
	private void OnMSCardPageBack(CardSelector cardSelector)
	{
		this.LeaveMSPage(OnLeaveCardSalePage);
	}
	
	/// <summary>
	/// 卡片回收界面 選擇卡片
	/// </summary>
	/// <param name="cards">Cards.</param>
	private void OnCardSelect(List<Card>cards, UILabel bottomLeft, UILabel bottomRight)
	{
		// Sums sale gold and spirit power, then scales only the gold by the activity bonus,
		// truncated by the int cast. For example, cards worth 100 and 150 with a bonus of 1.5 give
		// 375. The right label reads like the prefix followed by "2/10".
		int GoldDeltaSum = 0;
		int SpiritPowerDeltaSum = 0;
		
		foreach(Card card in cards)
		{
			GoldDeltaSum += card.SoldPrice;
			SpiritPowerDeltaSum += card.SoldSpiritPower;
		}
		
		GoldDeltaSum = (int)(GoldDeltaSum * GameApp.Instance.ActivityData.CardPriceBonus);
		
		///GoldDelta
		if(bottomLeft != null)
		{
			bottomLeft.text = string.Format(
				MainUIGeneral.FormatString(msPageBottomLabel[0]), 
				GoldDeltaSum, SpiritPowerDeltaSum);
		}
		
		///Count
		if(bottomRight != null)
		{
			bottomRight.text = string.Format(
				"{0}{1}/{2}", msPageBottomLabel[1], cards.Count, MaxSelect);
		}
	}
	
	/// <summary>
	/// 卡片回收界面 選擇卡片確認
	/// </summary>
	/// <param name="cards">Cards.</param>
	private void OnCardSelectOK (List<Card> cards, CardSelector cardSelector)
	{
		cardSelect = cards;
		
		// An empty selection does nothing, so no dialog opens and the picker stays.
		if(cardSelect.Count > 0)
		{
			bool isShowWarningMsgBox = false;
			// Stops at the first high-rarity card, since one such card is enough to require the
			// warning.
			for(int i = 0; i < cardSelect.Count; i ++)
			{
				if(cardSelect[i].Info.Rank >= HightRank)
				{
					isShowWarningMsgBox = true;
					break;
				}
			}
			
			if(isShowWarningMsgBox)
			{
				ShowHRWarningMsgBox();
			}
			else 
			{
				this.LeaveMSPage(OnEnterConfirmPage);
			}
		}
	}
	
	/// <summary>
	///  卡片確認界面 確認動作
	/// </summary>
	private void OnConfirmOK()
	{
		// Disables the panel's buttons before sending, so the request cannot be repeated while
		// waiting for the response.
		if(_currentSaleCardConfirm != null && _currentSaleCardConfirm.GetComponent<SaleCardConfirm>() != null)
		{
			_currentSaleCardConfirm.GetComponent<SaleCardConfirm>().EnableAllBtnState(false);
		}
	
		SaleCardMsgSend(cardSelect);
	}
		
	
    ///<summary>
    /// 進行選擇界面 返回動作
    ///</summary>
	private void OnLeaveCardSalePage(UIPageAnimation uiPageAnim)
	{
		_cardSelector.CancelDestroy();
		
		// Notifies the owner, if subscribed, after the picker has left.
		if(OnCardSalePageLeave != null)
			OnCardSalePageLeave();
	}
	
	/// <summary>
	/// 對話框Cancel
	/// </summary>
	private void OnUIMsgBoxCancel()
	{
		// Cancel only closes the dialog, and the picker stays open with its selection.
		if(_currentUIMsgBox != null && _currentUIMsgBox.GetComponent<UIMessageBox>() != null)
			_currentUIMsgBox.GetComponent<UIMessageBox>().LeaveFunction(null); 
	}
	
	/// <summary>
	///  卡片確認界面 Cancel動作
	/// </summary>
	private void OnConfirmCancel()
	{
		// Returns to the picker with cardSelect unchanged, so the previous choice is shown
		// preselected.
		LeaveCardConfirmPage(ShowCurrentMSPage);
	}
	
	/// <summary>
	/// 進入確認界面
	/// </summary>
	/// <param name="uiPageAnim">Ui page anim.</param>
	private void OnEnterConfirmPage(UIPageAnimation uiPageAnim)
	{
	 	ShowCardSaleConfirm(cardSelect);
	}
		
	/// <summary>
	/// 對話框OK
	/// </summary>
	void OnUIMsgBoxOK ()
	{
		// Closes the dialog, then leaves the picker and opens the confirmation, the same path a
		// selection without high-rarity cards takes.
		if(_currentUIMsgBox != null && _currentUIMsgBox.GetComponent<UIMessageBox>() != null)
			_currentUIMsgBox.GetComponent<UIMessageBox>().LeaveFunction(null); 
		
		LeaveMSPage(OnEnterConfirmPage);
	}
	
	/// <summary>
	/// 進入卡片回收界面
	/// </summary>
	private void OnEnterMSCardPage()
	{
		ShowMSCardPage( cardSelect, GroupInsert);
	}
	
	/// <summary>
	/// 出售卡牌消息
	/// </summary>
	/// <param name="msg">Message.</param>
	private void OnSaleCardOK(WebMsg msg)
	{
		// Clears the selection first so the picker shown after the confirmation leaves starts
		// empty.
		cardSelect.Clear();
		UpdateUserInfo();

		LeaveCardConfirmPage(ShowCurrentMSPage);
		isMsgSend = false;
	}
	
	private void OnDisableCardSelect(GameObject item)
	{
	}
	
	#region UIMCardInfoPage
	private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
	{
	}
#endregion
#endregion

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

    public void OnAndroidBackClick()
    {
    }
}
