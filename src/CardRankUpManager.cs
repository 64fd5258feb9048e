/*
 * Runs the card rank-up flow. It lists the player's cards in a selector and shows a sample page
 * for the picked card. It then opens a rank-up page fed with that card's rank-up data and the
 * matching material cards the player owns. Starting the rank-up sends a CardRankup request; on
 * error the reply handler registered in Start re-enables the page. On success it clears the card
 * from group slots that no longer fit its type, plays the rank-up animation and opens the card's
 * info page. CardOnRankUp must be set before OnCardConfirm, because loading the rank-up data reads
 * it to build the material lists.
 */
using UnityEngine;
using Game;

public class CardRankUpManager 
    : MonoBehaviour 
{

    public delegate void RankUpDelegate(CardRankUpManager cardRankUpManager);

    public RankUpDelegate OnCardRankUpLeave;
    public RankUpDelegate OnEnterStoreFn;
    public RankUpDelegate OnEnterGoldStoreFn;

    public GameObject cardRankUpPagePref;

    public GameObject cardSampleInfoPref;

    public GameObject rankUpAnimationPref;

    private Card _cardOnRankUp;
    private RankupData _cardRankUpData;

    /// <summary>
    /// Owned material cards keyed by material InfoID; rebuilt by the CardRankUpData setter.
    /// </summary>
    private System.Collections.Generic.Dictionary<int , System.Collections.Generic.List<Card>> _materialInBag;
    /// <summary>
    /// Cards the rank-up page held in its material slots when the rank-up started; read by
    /// SendRankUpMsg.
    /// </summary>
    private System.Collections.Generic.List<Card> materialList;

    private GameObject _currentRankUpPage;
    private GameObject _currentCardSampleInfo;
    private GameObject _currentRankUpAnimation;

    private CardSelector _cardSelector;

    private string ssCardPageTitle = CommonData.Instance.TranslatedString(5000209);
    private bool isMsgSend = false;

    public Card CardOnRankUp
    {
        get { return _cardOnRankUp; }
        set { _cardOnRankUp = value; }
    }

    /// <summary>
    /// Setting a value rebuilds MaterialInBag: for each distinct material InfoID it collects the
    /// owned cards with that InfoID, drops the card being ranked up, sorts by LV and reverses the
    /// order. Materials [7, 7, 9] give two keys, 7 and 9. Setting null leaves the previous
    /// MaterialInBag in place.
    /// </summary>
    private RankupData CardRankUpData
    {
        get { return _cardRankUpData; }
        set 
        { 
            _cardRankUpData = value;

            if(_cardRankUpData != null)
            {
                MaterialInBag = new System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<Card>>();

                for(int i = 0 ; i < _cardRankUpData.Materials.Count ; ++i)
                {
                    if(!MaterialInBag.ContainsKey(_cardRankUpData.Materials[i]))
                    {
                        System.Collections.Generic.List<Card> mList = GetMatrialListInBag(_cardRankUpData.Materials[i]);

                        // Keeps the card being ranked up from being offered as its own material.
                        if(_cardOnRankUp != null)
                        {
                            Card mCard = mList.Find(x => x.ID == _cardOnRankUp.ID);

                            if(mCard != null)
                            {
                                mList.Remove(mCard);
                            }
                        }

						CardSorting.SortCards( mList , SortType.LV );
                        mList.Reverse();

                        MaterialInBag.Add(_cardRankUpData.Materials[i], mList);
                    }
                }
            }
        }
    }

    private System.Collections.Generic.Dictionary<int , System.Collections.Generic.List<Card>> MaterialInBag
    {
        get { return _materialInBag; }
        set { _materialInBag = value; }
    }

    private System.Collections.Generic.List<Card> MaterialList
    {
        get { return materialList; }
        set { materialList = value; }
    }

    public System.Collections.Generic.List<Card> CardList
    {
        get 
        {
            return MainUIGeneral.GetCardAlbumList(); 
        }
    }

    public System.Collections.Generic.List<System.Collections.Generic.List<string>> CardGroupList
    {
        get 
        { 
            return  GameApp.Instance.SelfData.AllCardGroupList;
        }
    }

    public System.Collections.Generic.List<System.Collections.Generic.List<Card>> CardGroup
    {
        get 
        {
            return GameApp.Instance.SelfData.AllCardGroupDataList;
        }
    }

    /// <summary>
    /// Every group index, so cards placed in any group are marked in use in the selector.
    /// </summary>
    private System.Collections.Generic.List<int> GroupInsert
    {
        get 
        {
            System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();

            for(int i = 0 ; i < CardGroupList.Count ; ++i)
            {
                results.Add(i);
            }

            return results;
        }
    }

    /// <summary>
    /// Registering the listener here routes the reply to SendRankUpMsg to this instance; a preset
    /// CardOnRankUp skips the selector and goes straight to the rank-up page.
    /// </summary>
    private void Start()
    {
        GameApp.Instance.MsgHandler.Listener.OnCardRankup = OnRankUpMsgRecive;
        if(CardOnRankUp == null)
        {
            ShowCurrentSSCardPage(null);
        }
        else
        {
            OnCardConfirm(null);
        }
    }

    private void ShowCardSampleInfoPage(Card card)
    {
        if(_currentCardSampleInfo == null)
        {
            GameObject page = NGUITools.AddChild(gameObject, cardSampleInfoPref);

            page.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);

            CardSampleInfoPage samplePage = page.GetComponent<CardSampleInfoPage>();

            samplePage.OnOKFunction = OnCardConfirm;
            samplePage.OnCancelFunction = OnCardSelectCancel;

            samplePage.ShowCardSamplePage(card , string.Empty);

            _currentCardSampleInfo = page;
        }
    }

    private void ShowSSCardPage(bool hasRemoveBtn ,System.Collections.Generic.List<int> insertGroup )
    {
        if(_cardSelector == null)
        {
            System.Collections.Generic.List<Card> inUsingList = new System.Collections.Generic.List<Card>();

            foreach(int i in insertGroup)
            {
                for(int j = 0 ; j < CardGroup[i].Count ; ++j)
                {
                    if(CardGroup[i][j] != null)
                    {
                        inUsingList.Add(CardGroup[i][j]);
                    }
                }
            }

            CardSelector.SingleProperties property = new CardSelector.SingleProperties();

            property.titleStr = ssCardPageTitle;
            property.cardsInUsing = inUsingList;
            property.OnBackFN = LeaveSSCardPage;
            property.hasRemove = false;
            property.OnCardSelect = OnCardSelect;
            property.GetEnableListFN = GetCardEnableList;

            _cardSelector = CardSelector.Show(gameObject , Vector3.zero , property);
        }
    }

    private void ShowCardRankUpPage(Card rankUpCard , RankupData rankUpData ,System.Collections.Generic.Dictionary<int , System.Collections.Generic.List<Card>> materialInBag )
    {
        if(_currentRankUpPage == null)
        {
            GameObject rankUpPage = NGUITools.AddChild(gameObject, cardRankUpPagePref);

            CardRankUpPage rankUp = rankUpPage.GetComponent<CardRankUpPage>();

            rankUp.OnBackFN = OncardRankUpPageBack;
            rankUp.OnStartRankUpFN = OnStartRankUp;
            rankUp.OnEnterStoreFN = EnterStoreBuyMoney;
            rankUp.OnEnterGoldStoreFN = EnterStoreBuyGold;

            rankUp.ShowCardRankUpPage(rankUpCard , rankUpData , materialInBag);

            _currentRankUpPage = rankUpPage;

        }
    }

    /// <summary>
    /// Reuses the animation object while it is alive; a new one is built only after the old one was
    /// destroyed.
    /// </summary>
    private GameObject ShowRankUpAnimation()
    {
        if(_currentRankUpAnimation == null)
        {
            GameObject animation = NGUITools.AddChild(gameObject , rankUpAnimationPref);

            _currentRankUpAnimation = animation;
        }

        return _currentRankUpAnimation;
    }

    /// <summary>
    /// Only material IDs other than "-1" are sent; the target rank comes from NextRankInfoID of the
    /// data loaded for CardOnRankUp.
    /// </summary>
    private void SendRankUpMsg(bool isGoldRankup)
    {
        System.Collections.Generic.List<string> resultList = new System.Collections.Generic.List<string>();

        for(int i = 0 ; i < MaterialList.Count ; ++i)
        {
            if(MaterialList[i].ID != "-1")
            {
                resultList.Add(MaterialList[i].ID);
            }
        }

        GameApp.Instance.MsgHandler.CardRankup(CardOnRankUp.ID , resultList , CardRankUpData.NextRankInfoID , isGoldRankup);
        isMsgSend = true;
    }

    private void FinishRankUp()
    {
        if(_currentRankUpPage != null && _currentRankUpPage.GetComponent<CardRankUpPage>() != null)
        {
            _currentRankUpPage.GetComponent<CardRankUpPage>().LeaveFunction(null);
        }

        // Clearing the field lets a later ShowCardRankUpPage build a fresh page.
        _currentRankUpPage = null;
        GameObject anim = ShowRankUpAnimation();

        anim.GetComponent<CardPageAnimation>().ExcuteAnimation(OnAnimationFinish , CardOnRankUp);
    }

    /// <summary>
    /// Runs after the selector's leave transition and hands control back to the owner through
    /// OnCardRankUpLeave, if set.
    /// </summary>
    private void LeaveCardRankUpPage(UIPageAnimation uiPageAnimation)
    {
        _cardSelector.CancelDestroy();

        if(OnCardRankUpLeave != null)
        {
            OnCardRankUpLeave(this);
        }
    }

    private void ShowCurrentCardRankUpPage(UIPageAnimation uiPageAnim)
    {
        ShowCardRankUpPage(CardOnRankUp , CardRankUpData , MaterialInBag);
    }

    private void ShowCurrentSSCardPage(UIPageAnimation uiPageAnim)
    {
        ShowSSCardPage(false ,GroupInsert);
    }

    /// <summary>
    /// Scans the album for cards with the given InfoID; returns an empty list when none match.
    /// </summary>
    private System.Collections.Generic.List<Card> GetMatrialListInBag(int id)
    {
        System.Collections.Generic.List<Card> cardList = CardList;

        System.Collections.Generic.List<Card> resultList = new System.Collections.Generic.List<Card>();

        for(int i = 0 ; i < cardList.Count ; ++i)
        {
            if(cardList[i].InfoID == id)
            {
                resultList.Add(cardList[i]);
            }
        }

        return resultList;
    }

    /// <summary>
    /// Disables each card with no first rank-up data; cards that can rank up get no entry.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, CardEnable> GetCardEnableList(System.Collections.Generic.List<Card> cardOnSelect, System.Collections.Generic.Dictionary<string, CardEnable> enableCardList)
    {
        System.Collections.Generic.Dictionary<string , CardEnable> results = new System.Collections.Generic.Dictionary<string, CardEnable>();

        System.Collections.Generic.List<Card> cardList = CardList.FindAll(card =>
            {
                RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);

                return rankUpData == null;
            });

        foreach (Card card in cardList)
        {
            results[card.ID] = CardEnable.Disable;
        }

        return results;
    }

	/// <summary>
	/// After a rank-up a card's type may no longer fit its slot: slots below
	/// Common.MaxGeneralCardNum are general slots and the rest are equipment slots. A card found in
	/// the wrong kind of slot is cleared there, checking only its first occurrence per group. All
	/// changed groups go out in one FormCardGroup call.
	/// </summary>
	private void ModifyRankupCardStateInGroup( Card card )
	{

		System.Collections.Generic.Dictionary<int , System.Collections.Generic.List<string>> modifyGroups = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<string>>();

		// Loops over AllCardGroupDataList's count but indexes AllCardGroupList, so both must have
		// the same length.
		for( int i = 0 ; i < GameApp.Instance.SelfData.AllCardGroupDataList.Count ; ++i )
		{
			System.Collections.Generic.List<string> cardIDs = GameApp.Instance.SelfData.AllCardGroupList[i];
			if( cardIDs.Contains( card.ID ) )
			{
				int idIndex = cardIDs.IndexOf( card.ID );

				// With MaxGeneralCardNum 5, an Equipment card at index 2 or a General card at
				// index 6 is cleared.
				if( ( idIndex < Common.MaxGeneralCardNum && card.Info.Type == CardType.Equipment )
                     || idIndex >= Common.MaxGeneralCardNum && card.Info.Type == CardType.General)
				{
					cardIDs[idIndex] = string.Empty;

					GameApp.Instance.SelfData.AllCardGroupList[i] = cardIDs;
					        
					modifyGroups.Add( i , cardIDs );
				}
			}
		}

		if( modifyGroups.Count != 0 )
		{
			GameApp.Instance.MsgHandler.FormCardGroup( GameApp.Instance.SelfData.CurrentGroupID , modifyGroups );
		}

	}

    /// <summary>
    /// Loads the card's first rank-up data, which also rebuilds the material lists. It then leaves
    /// the selector if one is alive before showing the rank-up page.
    /// </summary>
    private void OnCardConfirm(UIPageAnimation uiPageAnim)
    {
		CardRankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData( CardOnRankUp.InfoID );

        if(_cardSelector != null)
        {
            _cardSelector.LeaveFunction(ShowCurrentCardRankUpPage);
        }
        else
        {
            ShowCurrentCardRankUpPage(null);
        }
    }

    /// <summary>
    /// MaterialInBag keeps its old contents here because the setter ignores null.
    /// </summary>
    private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        CardOnRankUp = null;
        CardRankUpData = null;
    }

    /// <summary>
    /// Backing out of the selector leaves the whole rank-up flow through LeaveCardRankUpPage.
    /// </summary>
    private void LeaveSSCardPage(CardSelector selector)
    {
        if(selector != null)
        {
            selector.LeaveFunction(LeaveCardRankUpPage);
        }
        else
        {
            LeaveCardRankUpPage(null);
        }
    }

    /// <summary>
    /// CardOnRankUp is set right after the sample page opens, so it is in place before that page's
    /// OK button runs OnCardConfirm.
    /// </summary>
    private void OnCardSelect(Card card , UILabel bottomLeft , UILabel bottomRight)
    {
        if(card != null)
        {
            ShowCardSampleInfoPage(card);
            CardOnRankUp = card;
        }
    }

    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {

    }

    /// <summary>
    /// Backing out of the rank-up page returns to the card selector, after the page's leave
    /// transition when the page is given.
    /// </summary>
    private void OncardRankUpPageBack(CardRankUpPage rankUpPage)
    {
        if(rankUpPage != null)
        {
            rankUpPage.LeaveFunction(ShowCurrentSSCardPage);
        }
        else
        {
            ShowCurrentSSCardPage(null);
        }
    }

    /// <summary>
    /// Buttons stay disabled while the request is pending; OnRankUpMsgRecive enables them again on
    /// error.
    /// </summary>
    private void OnStartRankUp(CardRankUpPage rankUpPage)
    {
        MaterialList = rankUpPage.CardInMaterialPN;

		rankUpPage.EnableAllButton( false );

        SendRankUpMsg(rankUpPage.IsGoldRankup);
    }

    private void OnAnimationFinish(CardPageAnimation animation)
    {
        // The card is looked up again in player data so the info page shows its state after the
        // rank-up.
        Main.Instance.InfoPageCard = GameApp.Instance.SelfData.FindCard(_cardOnRankUp.ID);
		Main.Instance.InfoPageType = CardInfoExPage.WidgetType.BigPic;
		// 卡牌播放完进阶动画后自动把界面转到卡片详细页
        CardInfoExPage cardInfoExPage = Main.Instance.PageManager.PushPage("CardInfoExPage") as CardInfoExPage;
		cardInfoExPage.PopAction = InfoPageBack;
    }
    
    private void InfoPageBack()
	{
		// 退回卡牌进阶界面
		Main.Instance.HideBottomButtons(false);
        Invoke("ReleaseAsset", 0.3f);
        // ShowSSCardPage builds a new selector only once the previous one is gone.
        ShowCurrentSSCardPage(null);
	}

    private void ReleaseAsset()
    {
    }

    /// <summary>
    /// ModifyRankupCardStateInGroup and FinishRankUp run only on success. On an error the
    /// promotion page's buttons are enabled again.
    /// </summary>
    private void OnRankUpMsgRecive(WebMsg msg)
    {
        if ((ErrorCode)msg.ErrorCode == ErrorCode.Success)
        {
            CourseManager.Instance.NextStepForSendMessage();
        }
        // The reply is cast to CardRankupMsg before the error check to read whether gold was spent
        // and how much.
        CardRankupMsg receiveMsg = (Game.CardRankupMsg)msg;
        // A tracking event with the gold fee is recorded only for successful rank-ups paid with
        // gold.
        if (((ErrorCode)receiveMsg.ErrorCode == ErrorCode.Success) && (receiveMsg.m_UseGoldCoin))
            ValuePotion.Instance.TrackEvent("card_rankup", receiveMsg.m_GoldFee);

        if ((ErrorCode)msg.ErrorCode != ErrorCode.Success)
        {
            if(_currentRankUpPage != null && _currentRankUpPage.GetComponent<CardRankUpPage>() != null)
            {
                _currentRankUpPage.GetComponent<CardRankUpPage>().EnableAllButton( true );
            }
            isMsgSend = false;
            return;
        }

        // The card is read from CardAlbum by ID so the group check sees its type after the
        // rank-up.
        this.ModifyRankupCardStateInGroup( GameApp.Instance.SelfData.CardAlbum[ _cardOnRankUp.ID ] );
        Main.Instance.RefreshUserInfo();
        FinishRankUp();
        isMsgSend = false;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this); 
    }

    /// <summary>
    /// Both store handlers only forward to the owner's callbacks and do nothing if none is set.
    /// </summary>
    private void EnterStoreBuyMoney(CardRankUpPage rankUpPage)
    {
        if(OnEnterStoreFn != null)
        {
            OnEnterStoreFn(this);
        }
    }

    private void EnterStoreBuyGold(CardRankUpPage rankUpPage)
    {
        if (OnEnterGoldStoreFn != null)
        {
            OnEnterGoldStoreFn(this);
        }
    }
}
