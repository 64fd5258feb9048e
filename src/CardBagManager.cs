/*
 * Runs a card bag screen: on Start it opens a single card selector, and picking a card opens a
 * sample info page whose confirm flips the card's Valuable flag. Each flipped card is recorded in
 * two parallel lists of IDs and new values. Leaving the selector runs OnPageLeaveFunction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using GLib;

public class CardBagManager : MonoBehaviour
{
	public delegate void CallBackDelegate ();


	#region 控件
	GameObject _CurrentSCSelect;
	GameObject _CurrentCardInfoPage;

	CardSelector _cardSelector;
	#endregion

	#region 属性
	public GameObject scSelectPref;


	/// <summary>
	/// Parallel to m_CardValueList: entry i in both lists describes one changed card.
	/// </summary>
	public List<string> m_CardIDList = new List<string> ();
	public List<bool> m_CardValueList = new List<bool> ();
	public CallBackDelegate OnPageLeaveFunction;
	Game.Card m_selectedCard;
	GameObject _currentCardSampleInfo;
	#endregion

	#region 缓存数据
	#endregion

	#region 流程数据
	#endregion

	void Start ()
	{
		StartCardBag ();

	}

	void ShowSCSelectPage ()
	{
		// The selector is created only once per manager.
		if ( _cardSelector == null ) {
			CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
			properties.titleStr = string.Empty;
			properties.OnBackFN = this.LeaveSSPage;
			properties.hasRemove = false;
			properties.OnCardSelect = this.OnCardSelect;
			properties.GetEnableListFN = this.GetCardEnableList;
			this._cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, properties);
		}
	}

	void LeaveSSPage (CardSelector cardSelector)
	{
		if ( cardSelector != null ) {
			// Lets the selector run its leave handling before OnPageLeave; without a selector
			// OnPageLeave runs at once.
			cardSelector.LeaveFunction ( this.OnPageLeave );
		}else{
			this.OnPageLeave(null);
		}
	}

	void StartCardBag ()
	{
		ShowSCSelectPage ();
	}

	#region SCSELECTPAGE
	Dictionary<string, CardEnable> GetCardEnableList (List<Game.Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		Dictionary<string, CardEnable> result = new Dictionary<string, CardEnable> ();

	
		return result;
	}
	
	void OnCardSelect (Game.Card card, UILabel bottomLeft, UILabel bottomRight)
	{
		this.m_selectedCard = card;
		if ( card != null ) {
			ShowCardSampleInfoPage ( card );
		}
	}
	#endregion

	#region CARDINFO
	void ShowCardSampleInfoPage (Game.Card card)
	{
		// Only one info page is created while one is tracked.
		if ( _currentCardSampleInfo == null ) {
			GameObject clone = NGUITools.AddChild ( this.gameObject, ( GameObject ) Resources.Load ( "UILocal/Prefabs/CardSampleInfoPage" ) );
			clone.transform.localPosition = new Vector3 ( 0, 0, -2 );
			CardSampleInfoPage cardInfoPage = clone.GetComponent<CardSampleInfoPage> ();
			cardInfoPage.OnOKFunction = OnCardConfirm;
			cardInfoPage.OnCancelFunction = OnCardSelectCancel;
			// The page text depends on the card's current Valuable flag.
			if ( card.Valuable ) {
				cardInfoPage.ShowCardSamplePage ( card, CommonData.Instance.TranslatedString ( 29 ) );
			}
			else {
				cardInfoPage.ShowCardSamplePage ( card, CommonData.Instance.TranslatedString ( 28 ) );
			}
			_currentCardSampleInfo = clone;
		}
	}
	
	void OnCardConfirm (UIPageAnimation uiPageAnim)
	{
		if ( m_selectedCard != null ) {
			// Flipping twice cancels out, so the record is removed: a card that is not valuable,
			// confirmed once, is stored as (ID, true), and confirming again removes both entries.
			// The value index is read from the ID list before the ID is removed.
			m_selectedCard.Valuable = !m_selectedCard.Valuable;
			if ( m_CardIDList.Contains ( m_selectedCard.ID ) ) {
				m_CardValueList.RemoveAt ( m_CardIDList.IndexOf ( m_selectedCard.ID ) );
				m_CardIDList.Remove ( m_selectedCard.ID );
			}else{
				m_CardIDList.Add ( m_selectedCard.ID );
				m_CardValueList.Add ( m_selectedCard.Valuable );
			}
			// Redraws the selector's buttons to show the new flag.
			_cardSelector.RefreashCardButtonsState();
		}
	}
	
	void OnCardSelectCancel (UIPageAnimation uiPageAnim)
	{
		m_selectedCard = null;
	}

	void OnCardInfoPageBack (UIPageAnimation uiPageAnim)
	{
	}

	#endregion
	void OnPageLeave (UIPageAnimation uiPageAnim)
	{
		// CancelDestroy runs on the selector before the caller's leave callback.
		this._cardSelector.CancelDestroy();
		if ( OnPageLeaveFunction != null ) {
			OnPageLeaveFunction ();
		}
	}

	void OnDestroy ()
	{
		MRelease.ClearAllObjectPoint ( this );
	}

	public void OnAndroidBackClick ()
	{

	}
}
