/*
 * Lets the player edit the members of one card group through a CardSelector page. Start takes the
 * non-null cards of the group at CurrentGroup as the starting selection, opens the selector once,
 * and marks the cards of every group as in use. While the player picks, one of two enable-list
 * callbacks, chosen by arena, disables cards that would break the type or leadership limits.
 * Confirming writes the picks into the group ID list from GameApp.Instance.SelfData and records
 * the group index in Main.Instance.GroupChangeIDs. It then leaves the page, which ends by raising
 * OnEditGroupLeaveFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class EditGroupManager : MonoBehaviour {
	/// <summary>
	/// Resolved in the field initializer, so CommonData.Instance must already exist when Unity
	/// constructs this component; the same title is used in both selector modes.
	/// </summary>
	private string msPageTitleStr = CommonData.Instance.TranslatedString(5000162);
    private List<Card> cardSelect;
	
	private GameObject _currentMSCardPage;

    private CardSelector _MSCardSelector;
    public bool arena = false;
    /// <summary>
    /// Index into CardGroup and CardGroupsID; it must be set before Start runs, because Start reads
    /// the group at this index and throws if it is out of range.
    /// </summary>
    private int _currentGroup = 0;
    /// <summary>
    /// Total slot count of a group's ID list; ChangeGroupMember treats slots below MaxGeneral as
    /// general slots and slots from MaxGeneral up to this value as equipment slots.
    /// </summary>
    public int MaxSelect
    {
        get
        {
            return Common.MaxCardGroupMemberNum;
        }
    }
    /// <summary>
    /// The pool the enable-list callbacks test, so only cards in this list can ever be disabled.
    /// </summary>
    public List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }
    /// <summary>
    /// Per-group card ID lists, indexed like CardGroup; ChangeGroupMember replaces an entry of this
    /// list.
    /// </summary>
    public List<List<string>> CardGroupsID
    {
        get
        {
            return GameApp.Instance.SelfData.AllCardGroupList;
        }
    }
    /// <summary>
    /// Per-group Card lists in which null entries mark empty slots; every reader here skips them.
    /// </summary>
    public List<List<Card>> CardGroup
    {
        get
        {
            return GameApp.Instance.SelfData.AllCardGroupDataList;
        }
    }
    public int CurrentGroup
    {
        get
        {
            return _currentGroup;
        }
        set
        {
            _currentGroup = value;
        }
    }
    public int MainGeneralIndex
    {
        get
        {
            // The first spot is always the General
            return 0;
        }
    }
    public int MaxGeneral
    {
        get
        {
            return Common.MaxGeneralCardNum;
        }
    }
    public int MaxEquipment
    {
        get
        {
            return Common.MaxEquipmentCardNum;
        }
    }
    /// <summary>
    /// Yields every group index, so ShowMSCardPage counts the cards of all groups, including the
    /// one being edited, as in use. With three groups it returns [0, 1, 2].
    /// </summary>
    public List<int> InsertGroup
    {
        get
        {
            List<int> group = new List<int>();
            for (int j = 0; j < CardGroupsID.Count; j++)
            {
                group.Add(j);
            }
            return group;
        }
    }
    private void Start()
    {
        List<Card> currentGroup = CardGroup[CurrentGroup];
        cardSelect = new List<Card>();
        for (int i = 0; i < currentGroup.Count; i++)
        {
            // Dropping null slots gives the selector only real cards as its starting selection.
            if (currentGroup[i] != null)
            {
                cardSelect.Add(currentGroup[i]);
            }
        }
        ShowMSCardPage(cardSelect, InsertGroup);
    }
	
	private void ShowMSCardPage(List<Card> cardSelect, List<int> groupInsert)
	{
		// The selector is built at most once; a call while one exists does nothing, and
		// LeaveEditGroupFinish clears the field so a later call builds a new one.
		if (this._MSCardSelector == null)
		{
			List<Card> cardsInUsing = new List<Card>();

			foreach (int groupIndex in groupInsert)
			{
				for (int j = 0; j < CardGroup[groupIndex].Count; j++)
				{
					if (CardGroup[groupIndex][j] != null)
					{
						cardsInUsing.Add(CardGroup[groupIndex][j]);
					}
				}
			}
            CardSelector.MultiProperties prop = new CardSelector.MultiProperties();
            // Arena mode differs only in leaving OnCardSelect unset, so no leadership label is
            // updated, and in using GetArenaCardEnableList, which ignores card cost.
            if (arena)
            {
                prop.titleStr = msPageTitleStr;
                prop.OnBackFN = new CardSelector.CardSelectorEvent(OnMSCardPageBack);
                prop.cardsOnSelect = cardSelect;
                prop.cardsInUsing = cardsInUsing;
                prop.OnCardSelect = null;
                prop.OnCardSelectOK = new CardSelector.CardSelectOK(OnCardSelectOK);
                prop.GetEnableListFN = new CardSelector.CardEnableEvent(this.GetArenaCardEnableList);
            }
            else
            {
                prop.titleStr = msPageTitleStr;
                prop.OnBackFN = new CardSelector.CardSelectorEvent(OnMSCardPageBack);
                prop.cardsOnSelect = cardSelect;
                prop.cardsInUsing = cardsInUsing;
                prop.OnCardSelect = new CardSelector.MultiCardSelect(OnCardSelect);
                prop.OnCardSelectOK = new CardSelector.CardSelectOK(OnCardSelectOK);
                prop.GetEnableListFN = new CardSelector.CardEnableEvent(this.GetCardEnableList);
            }
			
			this._MSCardSelector = CardSelector.Show(base.gameObject, Vector3.zero, prop);
		}
	}
	
	/// <summary>
	/// Centred one-button message box with translated text, shown when the confirmed selection
	/// holds no General card.
	/// </summary>
	private void ShowNoMainGereralChoose()
	{
		UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
        messageInfo.title = string.Empty;
		messageInfo.infomation = CommonData.Instance.TranslatedString(5000163);
        messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
        messageInfo.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(
            messageInfo,
            this.GetComponent<UIPanel>(),
            new System.Action[1]);
	}
	
	private void LeaveMSPage()
	{
        // With a selector, LeaveEditGroupFinish is passed to its LeaveFunction as the callback;
        // without one the finish step runs at once with no page animation.
        if (this._MSCardSelector != null)
        {
            this._MSCardSelector.LeaveFunction(LeaveEditGroupFinish);
		}
		else
			this.LeaveEditGroupFinish(null);
	}
	
	/// <summary>
	/// Returns only the cards to disable, keyed by card ID; cards absent from the result stay
	/// enabled, and the enableCardList argument is not read. Selected cards are never disabled, so
	/// they can still be removed. Arena allows one General: with one General and MaxEquipment
	/// equipment selected, every unselected General and Equipment card is disabled and other types
	/// stay enabled.
	/// </summary>
	private Dictionary<string, CardEnable> GetArenaCardEnableList(List<Card> cardsSelect, Dictionary<string, CardEnable> enableCardList)
	{
        Dictionary<string, CardEnable> disableList = new Dictionary<string, CardEnable>();

        int generalCount = 0;
        int equipCount = 0;

        // A null selection leaves both counts at zero and is also handled inside the FindAll
        // predicate.
        if (cardsSelect != null)
        {
            for (int i = 0; i < cardsSelect.Count; i++)
            {
                if (cardsSelect[i].Info.Type == CardType.General)
                {
                    generalCount++;
                }
                if (cardsSelect[i].Info.Type == CardType.Equipment)
                {
                    equipCount++;
                }
            }
        }

		List<Card> disableCards = CardList.FindAll(
            delegate(Card card)
            {
				if (cardsSelect != null && cardsSelect.Contains(card))
				{
					return false;
				}
                if (card.Info.Type == CardType.General && generalCount >= 1)
                {
                    return true;
                }
                if (card.Info.Type == CardType.Equipment && equipCount >= MaxEquipment)
                {
                    return true;
                }
                return false;
            }
            );

        foreach (Card card in disableCards)
        {
			//default is enable
            disableList[card.ID] = CardEnable.Disable;
        }

        return disableList;
	}
	
	/// <summary>
	/// Same rules as the arena version, but it allows up to MaxGeneral generals and also disables
	/// any unselected card whose Cost exceeds the leadership left. Example: MaxLeadingValue 20 and
	/// selected costs 6 and 9 leave 5, so an unselected card costing 6 is disabled while one
	/// costing 5 stays enabled.
	/// </summary>
	private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardsSelect, Dictionary<string, CardEnable> enableCardList)
	{
        Dictionary<string, CardEnable> disableList = new Dictionary<string, CardEnable>();

        int generalCount = 0;
        int equipCount = 0;

        if (cardsSelect != null)
        {
            for (int i = 0; i < cardsSelect.Count; i++)
            {
                if (cardsSelect[i].Info.Type == CardType.General)
                {
                    generalCount++;
                }
                if (cardsSelect[i].Info.Type == CardType.Equipment)
                {
                    equipCount++;
                }
            }
        }

        // Can drop below zero when the selection costs more than the maximum, and then every
        // unselected card with a cost of zero or more is disabled.
        int currentLeading = GameApp.Instance.SelfData.MaxLeadingValue;

        if (cardsSelect != null)
        {
            // Sums over the cardsSelect argument, so the remaining leadership reflects the
            // current selection.
            for (int i = 0; i < cardsSelect.Count; i++)
            {
                currentLeading -= cardsSelect[i].Info.Cost;
            }
        }

        List<Card> disableCards = CardList.FindAll(
            delegate(Card card)
            {
				if (cardsSelect != null && cardsSelect.Contains(card))
				{
					return false;
				}
                if (card.Info.Type == CardType.General && generalCount >= MaxGeneral)
                {
                    return true;
                }
                if (card.Info.Type == CardType.Equipment && equipCount >= MaxEquipment)
                {
                    return true;
                }
                else if (card.Info.Cost > currentLeading)
                {
                    return true;
                }
                return false;
            }
            );

        foreach (Card card in disableCards)
        {
			//default is enable
            disableList[card.ID] = CardEnable.Disable;
        }

        return disableList;
	}
	
	
	/// <summary>
	/// Works on a copy of the group's ID list, blanks slots, then writes selected General IDs in
	/// order from slot 0 and Equipment IDs from slot MaxGeneral. Cards of other types are not
	/// placed. The copy needs at least MaxSelect entries. Example: MaxGeneral 3, MaxSelect 8 and
	/// selection [G1, E1, G2] give [G1, G2, "", E1, "", "", "", ""].
	/// </summary>
	private List<string> ChangeGroupMember(int groupIndex, List<Card> cardSelect)
	{
        List<string> cardGroup = new List<string>();

        cardGroup.AddRange(CardGroupsID[groupIndex]);

        bool generalSelect = true;
        bool equipSelect = true;
		
        for (int i = 0; i < cardSelect.Count; i++)
        {
            if (cardSelect[i].Info.Type == CardType.General)
            {
                generalSelect = true;
            }
            if (cardSelect[i].Info.Type == CardType.Equipment)
            {
                equipSelect = true;
            }
        }

        // 删掉原卡组中该类型的卡组所有成员
        if (generalSelect)
        {
            for (int j = 0; j < MaxGeneral; j++)
            {
                cardGroup[j] = string.Empty;
            }
        }
        if (equipSelect)
        {
            for (int q = MaxGeneral; q < MaxSelect; q++)
            {
                cardGroup[q] = string.Empty;
            }
        }

        // 按次序加入选中的卡组成员
        int general = 0;
        // Generals beyond MaxGeneral would run into the equipment section, and equipment beyond
        // MaxSelect minus MaxGeneral would index past the blanked range; GetCardEnableList keeps
        // the selection within those limits.
        int equip = MaxGeneral;
        for (int w = 0; w < cardSelect.Count; w++)
        {
            if (cardSelect[w].Info.Type == CardType.General)
            {
                cardGroup[general] = cardSelect[w].ID;
                general++;
            }
            if (cardSelect[w].Info.Type == CardType.Equipment)
            {
                cardGroup[equip] = cardSelect[w].ID;
                equip++;
            }
        }

        // Writes into the list returned by SelfData.AllCardGroupList; the Card lists in CardGroup
        // are not updated here.
        CardGroupsID[groupIndex] = cardGroup;
		
		return CardGroupsID[groupIndex];
	}
	
	
	private void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
	{
		GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
	}
	
	private void OnMSCardPageBack(CardSelector cs)
	{
		this.LeaveMSPage();
	}
	
    /// <summary>
    /// Shows used leadership against the maximum inside the translated format; for example, costs 4
    /// and 7 with a maximum of 20 give "11/20". The rightLabel argument is not touched.
    /// </summary>
    private void OnCardSelect(List<Card> cards, UILabel leftLabel, UILabel rightLabel)
	{
        string format = MainUIGeneral.FormatString(5000217);
        int maxLeadingValue = GameApp.Instance.SelfData.MaxLeadingValue;
        int usedLeadingValue = 0;
        foreach (Card c in cards)
        {
            usedLeadingValue += c.Info.Cost;
        }
        string numberString = usedLeadingValue.ToString() + "/" + maxLeadingValue.ToString();
        leftLabel.text = string.Format(format, numberString);
	}
	
	/// <summary>
	/// An empty selection, or one without a General, shows the message box and keeps the page open.
	/// Otherwise it saves the group, marks it as changed and leaves.
	/// </summary>
	private void OnCardSelectOK(List<Card> cards, CardSelector cs)
	{
        // 配置中如果没有大将则提示
        if (cards.Count <= 0)
        {
            this.ShowNoMainGereralChoose();
            return;
        }
        bool selectGeneral = false;
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].Info.Type == CardType.General)
            {
                selectGeneral = true;
                break;
            }
        }

        if (!selectGeneral)
        {
            this.ShowNoMainGereralChoose();
            return;
        }
        ChangeGroupMember(CurrentGroup, cards);
        // The Contains check keeps each group index in the list at most once across repeated
        // edits.
        if (!Main.Instance.GroupChangeIDs.Contains(CurrentGroup))
        {
            Main.Instance.GroupChangeIDs.Add(CurrentGroup);
        }
        this.LeaveMSPage();
	}
	
	private void OnDisableCardSelect(GameObject item)
	{
		return;
	}
    public delegate void CallBackDelegate();
    public CallBackDelegate OnEditGroupLeaveFinish;
    /// <summary>
    /// Last step of leaving: drops the selector reference so ShowMSCardPage can build a new one,
    /// then notifies the owner.
    /// </summary>
    private void LeaveEditGroupFinish(UIPageAnimation uiPageAnim)
    {
        this._MSCardSelector.CancelDestroy();
        this._MSCardSelector = null;
        if (OnEditGroupLeaveFinish != null)
        {
            OnEditGroupLeaveFinish();
        }
    }
    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {
    }
	
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	public void OnAndroidBackClick()
    {
    }
}
