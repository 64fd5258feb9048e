/*
 * Sorts card lists in place by a chosen criterion that is stored in one static field shared by
 * every caller. SortCards passes _CompareCards to List.Sort, and that comparer switches on the
 * stored criterion. For the stat criteria it puts higher values first, then breaks ties by camp
 * and then by card info ID. Because the criterion is static, the one-argument SortCards uses
 * whatever was last set through Type, through the two-argument overload, or by the constructor,
 * which resets it to HP. GachaItemData is a separate plain holder for a gacha entry and its fee
 * tiers.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
using System;

public class CardSorting
{
    /// <summary>
    /// 排序类型
    /// </summary>
    private static SortType m_type;

    /// <summary>
    /// Although this is an instance constructor, it resets the shared static criterion to HP, which
    /// changes the order of later one-argument SortCards calls anywhere.
    /// </summary>
    public CardSorting()
    {
        m_type = SortType.HP;
    }
    /// <summary>
    /// 设置排序类型
    /// </summary>
    public static SortType Type
    {
        // Write-only; the value takes effect on the next one-argument SortCards call.
        set { m_type = value; }
    }

    public static void SortCards(List<Card> cardsList)
    {
        // Sorts the given list in place with the criterion currently in m_type; List.Sort is not
        // stable, so cards the comparer reports as equal may change their relative order.
        cardsList.Sort(_CompareCards);
    }
    public static List<Card> SortCards(List<Card> cardsList , SortType type)
    {
        // Storing the criterion first also makes it persist for later one-argument calls; the
        // returned list is the same instance that was sorted in place.
        m_type = type;
        cardsList.Sort(_CompareCards);
        return cardsList;
    }

    /// <summary>
    /// 按照CardOne和CardTwo的type属性比较结果
    /// </summary>
    /// <returns>-1,0,1</returns>
    private static int _CompareCards( Card cardOne, Card cardTwo )
    {
        // Stays 0 for any SortType value without a case below, so a sort by such a value reports
        // every pair as equal.
        int result = 0;
        switch( m_type )
        {
        case SortType.HP:
            if( cardOne.HealthPoint == cardTwo.HealthPoint )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                // Returning 1 when cardOne is lower places it later, so higher HP comes first; for
                // example, HP 80 against 120 gives 1 and the 120 card sorts ahead. SP, STR, INT,
                // cost and rank below follow the same pattern.
                result = (cardOne.HealthPoint < cardTwo.HealthPoint) ? (1) : (-1);
            }
            break;

        case SortType.SP:
            if( cardOne.SKillPoint == cardTwo.SKillPoint )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                result = (cardOne.SKillPoint < cardTwo.SKillPoint) ? (1) : (-1);
            }

            break;

        case SortType.STR:
            if( cardOne.AttackValue == cardTwo.AttackValue )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                result = (cardOne.AttackValue < cardTwo.AttackValue) ? (1) : (-1);
            }
            break;

        case SortType.INT:
            if( cardOne.IntPoint == cardTwo.IntPoint )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                result = (cardOne.IntPoint < cardTwo.IntPoint) ? (1) : (-1);
            }
            break;

        case SortType.LeadingValue:
            if( cardOne.Info.Cost == cardTwo.Info.Cost )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                result = (cardOne.Info.Cost < cardTwo.Info.Cost) ? (1) : (-1);
            }
            break;

        case SortType.Camp:
            result = CampCompare( cardOne, cardTwo );
            break;

        case SortType.General:
            result = GeneralCompare( cardOne, cardTwo );
            break;

        case SortType.Equipment:
            result = EquipmentCompare( cardOne, cardTwo );
            break;

        case SortType.Rank:
            if( cardOne.Info.Rank == cardTwo.Info.Rank )
            {
                result = CampCompare( cardOne, cardTwo );
            }
            else
            {
                result = (cardOne.Info.Rank < cardTwo.Info.Rank) ? 1 : -1;
            }
            break;

        case SortType.GotTime:
            // Newest acquisition first, with no tiebreak beyond equal times.
            result = GotTimeCompare( cardOne, cardTwo );
            break;

        case SortType.LV:
            // Higher level first; equal levels go to Info.Type ascending and then to info ID,
            // skipping camp.
            result = LevelCompare( cardOne, cardTwo );
            break;
        }

        return result;
    }

    /// <summary>
    /// 按获得时间比较
    /// </summary>
    private static int GotTimeCompare( Card cardOne, Card cardTwo )
    {
        // A later GotDateTime sorts first; equal times return 0 without any further comparison.
        if( cardOne.GotDateTime < cardTwo.GotDateTime )
            return 1;
        else if( cardOne.GotDateTime > cardTwo.GotDateTime )
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// 按稀有度比较
    /// </summary>
    private static int RankCompare( Card cardOne, Card cardTwo )
    {
        // Higher rank first; equal ranks fall through LevelCompare to higher level, then Info.Type
        // ascending, then info ID.
        if( cardOne.Info.Rank < cardTwo.Info.Rank )
            return 1;
        else if( cardOne.Info.Rank > cardTwo.Info.Rank )
            return -1;
        else
            return LevelCompare( cardOne, cardTwo );
    }
    /// <summary>
    /// 按等级比较
    /// </summary>
    private static int LevelCompare( Card cardOne, Card cardTwo )
    {
        if( cardOne.Level < cardTwo.Level )
            return 1;
        else if( cardOne.Level > cardTwo.Level )
            return -1;
        else
            return LVGeneralCompare( cardOne, cardTwo );
    }
    /// <summary>
    /// 按阵营比较
    /// </summary>
    private static int CampCompare( Card cardOne, Card cardTwo )
    {
        int result = 0;
        // A camp of 0 always sorts after any nonzero camp: with camps 2 and 0, cardOne's 2 > 0
        // gives -1, so the camp-2 card leads. The direction flips only when a zero is involved.
        if( cardOne.Info.Camp == 0 || cardTwo.Info.Camp == 0 )
        {
            if( cardOne.Info.Camp > cardTwo.Info.Camp )
                result = -1;
            else if( cardOne.Info.Camp < cardTwo.Info.Camp )
                result = 1;
            else
                result = CardIDCompare( cardOne, cardTwo );
        }
        else
        {
            // Between nonzero camps the order is ascending, for example camp 1 before camp 3;
            // equal camps defer to info ID.
            if( cardOne.Info.Camp > cardTwo.Info.Camp )
                result = 1;
            else if( cardOne.Info.Camp < cardTwo.Info.Camp )
                result = -1;
            else
                result = CardIDCompare( cardOne, cardTwo );
        }
        return result;
    }
    /// <summary>
    /// 按武将类型比较(武将优先于装备)
    /// </summary>
    private static int GeneralCompare( Card cardOne, Card cardTwo )
    {
        // Ascending Info.Type, with equal types ordered by camp.
        if( cardOne.Info.Type < cardTwo.Info.Type )
            return -1;
        else if( cardOne.Info.Type > cardTwo.Info.Type )
            return 1;
        else
            return CampCompare( cardOne, cardTwo );
    }
    /// <summary>
    /// 按武将类型比较(武将优先于装备,二级排序为CardID)
    /// </summary>
    private static int LVGeneralCompare(Card cardOne, Card cardTwo)
    {
        if (cardOne.Info.Type < cardTwo.Info.Type)
            return -1;
        else if (cardOne.Info.Type > cardTwo.Info.Type)
            return 1;
        else
            return CardIDCompare(cardOne, cardTwo);
    }
    /// <summary>
    /// 按武将类型比较(装备优先于武将)
    /// </summary>
    private static int EquipmentCompare( Card cardOne, Card cardTwo )
    {
        // Reverse of GeneralCompare: higher Info.Type first, then camp.
        if( cardOne.Info.Type < cardTwo.Info.Type )
            return 1;
        else if( cardOne.Info.Type > cardTwo.Info.Type )
            return -1;
        else
            return CampCompare( cardOne, cardTwo );
    }
    /// <summary>
    /// CardID比较
    /// </summary>
    private static int CardIDCompare(Card cardOne, Card cardTwo)
    {
        int result = 0;
        // Applies the same zero-last rule as CampCompare to InfoID: an ID of 0 sorts after every
        // nonzero ID, nonzero IDs ascend, and equal IDs return 0, which ends the tiebreak chain.
        if (cardOne.InfoID == 0 || cardTwo.InfoID == 0)
        {
            if (cardOne.InfoID > cardTwo.InfoID)
                result = -1;
            else if (cardOne.InfoID < cardTwo.InfoID)
                result = 1;
            else
                result = 0;
        }
        else
        {
            if (cardOne.InfoID > cardTwo.InfoID)
                result = 1;
            else if (cardOne.InfoID < cardTwo.InfoID)
                result = -1;
            else
                result = 0;
        }
        return result;
    }
}

/// <summary>
/// Plain data for one gacha entry: its ID, its type, a fee type string that defaults to empty, and
/// a list of fee tiers that starts empty rather than null.
/// </summary>
public class GachaItemData
{
    public int gachaID;
    public GachaType type;

    public string feeType = string.Empty;
    public List<FeeData> fees = new List<FeeData>();

    /// <summary>
    /// One fee tier pairing a count with its price; as a struct, a copy read out of fees is
    /// independent of the list element.
    /// </summary>
    public struct FeeData
    {
        public int num;
        public int price;

        public FeeData(int n, int p)
        {
            num = n;
            price = p;
        }
    }
}
