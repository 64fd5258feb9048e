/*
 * Drives the card-group editing screens. On Start it builds the group menu, and menu clicks record
 * which group and slot the player tapped. It then opens a card selector for that slot and shows a
 * sample page for the picked card. On confirm it rewrites the group's ID list and sends it with
 * FormCardGroup. Group IDs and card objects are read from and written to the shared player data in
 * GameApp.Instance.SelfData. A menu callback must fill the selection fields before the selector
 * opens. Each page is created only when its field compares null, and leaving the selector rebuilds
 * the menu with the saved group and screen type.
 */
using UnityEngine;
using Game;

public class CardMenuManager 
    : MonoBehaviour 
{

    public GameObject cardMenuPref;
    public GameObject ssCardPagePref;
    public GameObject cardSampleInfoPref;
    public GameObject cardInfoPagePref;

    private GameObject _currentMenu;
    private GameObject _currentSSCardPage;
    private GameObject _currentCardSampleInfo;
    private GameObject _currentCardInfoPage;

    private CardSelector _groupSelector = null;
    /// <summary>
    /// Every menu built here receives this same list as its button callbacks; nothing in this class
    /// fills it.
    /// </summary>
    public System.Collections.Generic.List<MenuBtnDelegate> MenuBtnFunction;

    /// <summary>
    /// Selection state written by the menu click handlers and read later by the selector, the
    /// confirm step and the return to the menu; _groupMemberIndex is the slot that gets
    /// overwritten.
    /// </summary>
    private int _groupIndex = 0;
    private Card _cardSelectInGroup = null;
    private Card _cardSelectInList = null;
    private CardMenu.InfoScreenType _screenType;
    private int _groupMemberIndex;
    private bool hasRemoveBtn;

    /// <summary>
    /// Chooses which card type stays selectable in GetCardEnableList: true keeps general cards,
    /// false keeps equipment cards.
    /// </summary>
    private bool isGeneralCard = true;

    /// <summary>
    /// Selector titles, looked up once when the component is created; slot indexes below
    /// MaxGenealCard use the first title, all others the second.
    /// </summary>
    private string ssPageGeneratTitleStr = CommonData.Instance.TranslatedString(5000151);
    private string ssPageEquiTitleStr = CommonData.Instance.TranslatedString(5000154); 

    /// <summary>
    /// Per-group lists of card ID strings, one entry per slot, with string.Empty in unused slots;
    /// the getter returns the shared list itself, so writes through it change player data.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<string>> GroupIDList
    {
        get 
        {
            return  GameApp.Instance.SelfData.CardGroupList;
        }
    }


    private System.Collections.Generic.List<Card> CardList
    {
        get 
        {
            return MainUIGeneral.GetCardAlbumList(); 
        }
    }


    private int MaxLeadingValue
    {
        get 
        {  
            return GameApp.Instance.SelfData.MaxLeadingValue;
        }
    }

    /// <summary>
    /// Card objects matching GroupIDList slot by slot, with null for empty slots; used for the
    /// in-use list and for cost totals.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<Card>> GroupCards
    {
        get 
        {
            return GameApp.Instance.SelfData.AllCardGroupDataList;
        }
    }

    public GameObject CurrentMenu
    {
        get 
        {
            return _currentMenu;   
        }
    }

    public int CurrentGroupGlobal
    {
        get
        {
            return GameApp.Instance.SelfData.CurrentGroupID;
        }
        set
        {
            GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }
    
    public int CurrentGroup
    {
        get 
        {
            return CurrentGroupGlobal;
        }
    }

    /// <summary>
    /// Wraps only the current group, so the selector marks as in use just the cards of the group
    /// being edited.
    /// </summary>
    public System.Collections.Generic.List<int> InsertGroup
    {
        get 
        {
            return new System.Collections.Generic.List<int>{CurrentGroup};
        }
    }

    public int MaxGenealCard
    {
        get 
        {
            return Game.Common.MaxGeneralCardNum;    
        }   
    }

    private void Start()
    {
        ShowCardMenu(CurrentGroupGlobal);
    }

    /// <summary>
    /// Builds the menu only when none is alive; Unity objects compare equal to null once destroyed,
    /// so a destroyed menu is rebuilt on the next call.
    /// </summary>
    private void ShowCardMenu(int group)
    {
        if(_currentMenu == null)
        {
            GameObject menu = NGUITools.AddChild(gameObject, cardMenuPref);

            CardMenu card = menu.GetComponent<CardMenu>();

            card.btnClickCallBack = MenuBtnFunction;

            card.OnMainGroupMemberClick = OnMainGroupMemberSelect;
            card.OnNonMainGroupMemberClick = OnNonmainGroupMemberSelect;
            card.OnEquipmentClickFunction = OnEquipmentSelect;
            card.OnShowSelectCardPage = OnShowSSCardPage;
            card.OnResetBtnFunction = OnResetBtnClick;
            card.OnGroupChange = OnGroupChange;

            card.ShowCardMenuPage(group);

            _currentMenu = menu;
        }
    }

    /// <summary>
    /// Same as the one-argument overload but also restores the screen type saved by the last member
    /// click; used when returning from the selector.
    /// </summary>
    private void ShowCardMenu(int group , CardMenu.InfoScreenType type)
    {
        if(_currentMenu == null)
        {
            GameObject menu = NGUITools.AddChild(gameObject, cardMenuPref);

            CardMenu card = menu.GetComponent<CardMenu>();

            card.btnClickCallBack = MenuBtnFunction;

            card.OnMainGroupMemberClick = OnMainGroupMemberSelect;
            card.OnNonMainGroupMemberClick = OnNonmainGroupMemberSelect;
            card.OnEquipmentClickFunction = OnEquipmentSelect;
             card.OnShowSelectCardPage = OnShowSSCardPage;
            card.OnResetBtnFunction = OnResetBtnClick;
            card.OnGroupChange = OnGroupChange;

            card.ShowCardMenuPage(group , type);

            _currentMenu = menu;
        }
    }

    private void ShowCardSampleInfoPage(Card card)
    {
        if(_currentCardSampleInfo == null)
        {
            GameObject page = NGUITools.AddChild(gameObject, cardSampleInfoPref);

            page.transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);

            CardSampleInfoPage samplePage = page.GetComponent<CardSampleInfoPage>();

            samplePage.OnOKFunction = OnChangeGroupCardConfirm;
            samplePage.OnCancelFunction = OnCardSelectCancel;

            samplePage.ShowCardSamplePage(card , string.Empty);

            _currentCardSampleInfo = page;
        }
    }

    /// <summary>
    /// Collects every non-null card of the given groups as the in-use list, then opens a
    /// CardSelector whose back, remove, select and enable-list callbacks all route back into this
    /// class; nothing happens while a selector is still alive.
    /// </summary>
    private void ShowSSCardPage(bool hasRemoveBtn,System.Collections.Generic.List<int> insertGroup)
    {
        if(_groupSelector == null)
        {
            System.Collections.Generic.List<Card> inUsingList = new System.Collections.Generic.List<Card>();

            foreach(int i in insertGroup)
            {
                for(int j = 0 ; j < GroupCards[i].Count ; ++j)
                {
                    if(GroupCards[i][j] != null)
                    {
                        inUsingList.Add(GroupCards[i][j]);
                    }
                }
            }

            CardSelector.SingleProperties property = new CardSelector.SingleProperties();

            // If MaxGenealCard is 5, slot 4 gets the general title and slot 5 the equipment title.
            property.titleStr = _groupMemberIndex < MaxGenealCard ? ssPageGeneratTitleStr : ssPageEquiTitleStr;
            property.cardsInUsing = inUsingList;
            property.OnBackFN = LeaveSSCardPage;
            property.hasRemove = hasRemoveBtn;
            property.OnCardRemove = OnRemoveGroupCard;
            property.OnCardSelect = OnCardSelect;
            property.GetEnableListFN = GetCardEnableList;

            _groupSelector = CardSelector.Show(gameObject , Vector3.zero , property);
            
        }
    }

    /// <summary>
    /// Builds the enable map in three passes: IDs already in the current group are disabled, cards
    /// of the other type are disabled, and the remaining cards are enabled only if their cost fits
    /// the leading budget left over. Each pass skips IDs already present, so the first value set
    /// for an ID wins.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, CardEnable> GetCardEnableList(System.Collections.Generic.List<Card> cardOnSelect, System.Collections.Generic.Dictionary<string, CardEnable> enableCardList)
    {
        System.Collections.Generic.Dictionary<string, CardEnable> resultList = new System.Collections.Generic.Dictionary<string, CardEnable>();

        // Dictionary.Add throws on a repeated key, so the current group must not list the same ID
        // twice.
        for(int i = 0 ; i < GroupIDList[CurrentGroup].Count ; ++i)
        {
            if(GroupIDList[CurrentGroup][i] != string.Empty)
            {
                resultList.Add(GroupIDList[CurrentGroup][i] , CardEnable.Disable);
            }
        }

        CardType type = isGeneralCard ? CardType.General : CardType.Equipment;

        System.Collections.Generic.List<Card> cardList = CardList;

        CardEnable enableValue = CardEnable.Disable;

        for(int i = 0 ; i < cardList.Count ; ++i)
        {
            if(cardList[i].Info.Type != type && !resultList.ContainsKey(cardList[i].ID))
            {
                resultList.Add(cardList[i].ID , enableValue);
            }
        }

        int maxCost = MaxLeadingValue;

        int currentCost = 0;

        System.Collections.Generic.List<Card> groupList = GroupCards[CurrentGroup];

        // Totals the group's cost without the slot being replaced, so the card now in that slot
        // does not count against its replacement.
        for (int i = 0; i < groupList.Count; ++i)
        {
            if (groupList[i] != null && i != _groupMemberIndex)
            {
                currentCost += groupList[i].Info.Cost;
            }
        }

        // If MaxLeadingValue is 40 and the other members cost 28, restValue is 12: a cost-12 card
        // becomes Normal and a cost-13 card Disable.
        int restValue = maxCost - currentCost;

        for(int i = 0 ; i < cardList.Count ; ++i)
        {
            if(cardList[i].Info.Cost > restValue)
            {
                enableValue = CardEnable.Disable;
            }
            else
            {
                enableValue = CardEnable.Normal;
            }

            if(!resultList.ContainsKey(cardList[i].ID))
            {
                resultList.Add(cardList[i].ID , enableValue);
            }
       }

        return resultList;
    }

    /// <summary>
    /// Click handlers only record the tapped slot; the selector opens later through
    /// OnShowSSCardPage. Main-member slots get no remove button, while non-main and equipment slots
    /// do.
    /// </summary>
    private void OnMainGroupMemberSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
        hasRemoveBtn = false;
        isGeneralCard = true;
        _screenType = cardMenu.CurrentScreen;
        
    }

    private void OnNonmainGroupMemberSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
        hasRemoveBtn = true;
        isGeneralCard = true;
        _screenType = cardMenu.CurrentScreen;
    }

    private void OnEquipmentSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        hasRemoveBtn = true;
        isGeneralCard = false;
        _screenType = cardMenu.CurrentScreen;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
    }

    /// <summary>
    /// Sets the slot to MaxGenealCard, the first index past the general slots, and keeps the card
    /// currently in that slot.
    /// </summary>
    private void OnEquipmentSelect(int groupIndex , Card cardSelect , CardMenu.InfoScreenType type)
    {
         _groupIndex = groupIndex;
        _cardSelectInGroup = cardSelect;
        hasRemoveBtn = true;
        isGeneralCard = false;
        _screenType = type;
        _groupMemberIndex = MaxGenealCard;
    }

    private void OnShowSSCardPage(UIPageAnimation uiPageAnim)
    {
        ShowSSCardPage(hasRemoveBtn,InsertGroup);
    }

    /// <summary>
    /// With a selector, its leave transition runs first and then reopens the menu; without one, the
    /// menu is reopened at once.
    /// </summary>
    private void LeaveSSCardPage(CardSelector selector)
    {
        if(selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
    }

    private void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        ShowCardMenu(_groupIndex , _screenType);
    }

    /// <summary>
    /// Keeps the picked card for the confirm step and shows its sample page; a null pick is
    /// ignored.
    /// </summary>
    private void OnCardSelect(Card cardBtnOnSelect , UILabel bottomLeft , UILabel bottomRight)
    {
        if(cardBtnOnSelect == null)
        {
            return;
        }

        _cardSelectInList = cardBtnOnSelect;
        ShowCardSampleInfoPage(_cardSelectInList);

    }

    /// <summary>
    /// Clearing the picked card makes ChangeGroupMember write an empty slot, which removes the
    /// current member; the new list is then sent and the selector closed.
    /// </summary>
    private void OnRemoveGroupCard(CardSelector selector)
    {
        _cardSelectInList = null;
        
        System.Collections.Generic.List<string> IDList =  ChangeGroupMember(isGeneralCard);
        SendChangeGroupMemberMsg(_groupIndex, IDList);
        LeaveSSCardPage(selector);
    }

    /// <summary>
    /// Writes the picked card into the saved slot and sends the updated list. It then returns to
    /// the menu, through the selector's leave transition when a selector is alive.
    /// </summary>
    private void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
    {
        System.Collections.Generic.List<string> IDList =  ChangeGroupMember(isGeneralCard);
        SendChangeGroupMemberMsg(_groupIndex, IDList);
        if(_groupSelector != null)
        {
            _groupSelector.LeaveFunction(OnSSCardPageLeave);
        }
        else
        {
            ShowCardMenu(_groupIndex);
        }
    }

    /// <summary>
    /// Cancelling drops the pick but leaves the selector open for another choice.
    /// </summary>
    private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        _cardSelectInList = null;
    }

    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {

    }

    private void OnSSCardPageLeave(UIPageAnimation uiPageAnim)
    {
        ShowCardMenu(_groupIndex , _screenType);
    }

    /// <summary>
    /// Clears the group, then refreshes the menu's team info and equipment display so they match
    /// the new IDs.
    /// </summary>
    private void OnResetBtnClick(CardMenu cardMenu)
    {
        ResetGroup(cardMenu.CurrentGroup);
        cardMenu.UpdateTeamGroupInfo(cardMenu.CurrentGroup);
        cardMenu.ShowGroupEquipment();
    }

    /// <summary>
    /// Stores the menu's group as the player's current group, which the next Start and InsertGroup
    /// read.
    /// </summary>
    private void OnGroupChange(CardMenu cardMenu)
    {
        CurrentGroupGlobal = cardMenu.CurrentGroup;
    }

    public delegate void MenuBtnDelegate();

    /// <summary>
    /// Copies the group's IDs and finds the slot holding groupCard, or the first empty slot when
    /// groupCard is null. That slot gets changeCard's ID or an empty string, and the copy is sent.
    /// If no slot matches, the list is sent unchanged, and the stored list is never modified.
    /// </summary>
    private void SendChangeGroupMemberMsg(int groupIndex , Card groupCard , Card changeCard)
    {
        System.Collections.Generic.List<string> cardIds = new System.Collections.Generic.List<string>();

        cardIds.AddRange(GroupIDList[groupIndex]);

        int groupIndexInGroup = groupCard != null ? cardIds.IndexOf(groupCard.ID) : cardIds.IndexOf(string.Empty);

        if(groupIndexInGroup != -1)
        {
            cardIds[groupIndexInGroup] = changeCard != null ? changeCard.ID : string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex , cardIds);
    }

    /// <summary>
    /// The slot is given directly; memberIndex -1 sends the list unchanged, and an index outside
    /// the list throws.
    /// </summary>
    private void SendChangeGroupMemberMsg(int groupIndex , int memberIndex , Card changeCard)
    {
        System.Collections.Generic.List<string> cardIds = new System.Collections.Generic.List<string>();

        cardIds.AddRange(GroupIDList[groupIndex]);

        int groupIndexInGroup = memberIndex;

        if(groupIndexInGroup != -1)
        {
            cardIds[groupIndexInGroup] = changeCard != null ? changeCard.ID : string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex , cardIds);
    }

    private void SendChangeGroupMemberMsg(int groupIndex , System.Collections.Generic.List<string> groupIDs)
    {
         GameApp.Instance.MsgHandler.FormCardGroup(groupIndex , groupIDs);
    }

    /// <summary>
    /// Uses the saved group, slot and picked card, and returns the list now stored for that group.
    /// </summary>
    private System.Collections.Generic.List<string> ChangeGroupMember(bool isGeneral)
    {
        System.Collections.Generic.List<string> IDList = ChangeGeneralGroupMember(_groupIndex, _groupMemberIndex, _cardSelectInList);

       
        return IDList;
    }

     /// <summary>
     /// Takes the first Common.MaxCardGroupMemberNum IDs (GetRange throws if the group holds fewer)
     /// and sets the slot to the card's ID, or an empty string when there is no card. The new list
     /// is stored in player data. Example with three-member groups: [a, b, c], slot 1 and card d
     /// give [a, d, c]; with no card they give [a, "", c].
     /// </summary>
     private System.Collections.Generic.List<string> ChangeGeneralGroupMember(int groupIndex , int memberIndex , Card changeCard)
    {
        System.Collections.Generic.List<string> cardIds = new System.Collections.Generic.List<string>();

        cardIds.AddRange(GroupIDList[groupIndex].GetRange(0, Common.MaxCardGroupMemberNum));

        int groupIndexInGroup = memberIndex;

        if(groupIndexInGroup != -1)
        {
            cardIds[groupIndexInGroup] = changeCard != null ? changeCard.ID : string.Empty;

            GroupIDList[groupIndex] = cardIds;
        }

        return GroupIDList[groupIndex];
    }

    /// <summary>
    /// Empties every slot after the first, so slot 0 keeps its card; [a, b, c] becomes [a, "", ""].
    /// The list is edited in place, so player data already holds the cleared IDs before
    /// FormCardGroup is sent.
    /// </summary>
    private void ResetGroup(int groupIndex)
    {
        System.Collections.Generic.List<string> cardIDs = GroupIDList[groupIndex];

        for(int i = 1 ; i < cardIDs.Count ; ++i)
        {
            cardIDs[i] = string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex , cardIDs);

        GroupIDList[groupIndex] = cardIDs;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this); 
    }
}
