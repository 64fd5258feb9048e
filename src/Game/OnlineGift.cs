/*
 * Loads per-day online gifts from a table. OnlineGiftTable's _MakeEntry creates each OnlineGift
 * and appends it to Data in creation order. Each entry's Serialize reads one row into a day and a
 * single Attachment. The Attachment's fields are set only for the kinds handled in Serialize, and
 * only when their values are positive; otherwise GiftInfo keeps the values it was constructed
 * with.
 */
using static Game.Mail;

using System.Collections.Generic;

namespace Game
{
    public class OnlineGift : GUtEntry
    {
        public OnlineGift( )
        {
            m_GiftInfo = new Attachment( );
        }

        public int Day
        {
            get
            {
                return m_Day;
            }

            set
            {
                m_Day = value;
            }
        }

        public Attachment GiftInfo
        {
            get
            {
                return m_GiftInfo;
            }

            set
            {
                m_GiftInfo = value;
            }
        }

        public override void Serialize( string[ ] row )
        {
            // Starting at -1 makes each pre-increment read columns 0, 1, 2 and 3 in turn: day,
            // kind, ID and amount.
            int index = -1;

            // iDay is parsed and stored as the gift's Day.
            int iDay = _ToInt32(row, ++index, 0);
            m_Day = iDay;
            AttachmentKind iSort = (AttachmentKind)_ToInt32(row, ++index, 0);
            int iSortID = _ToInt32(row, ++index, 0);
            int iSortAmount = _ToInt32(row, ++index, 0);

            // Card needs both a positive ID and a positive amount, so a row with kind Card, ID 0
            // and amount 5 leaves GiftInfo unchanged. The currency-like kinds check only the
            // amount and never set m_ID. Any kind not listed here is ignored.
            switch (iSort)
            {
                case AttachmentKind.Card:
                    {
                        if (iSortID > 0 && iSortAmount > 0)
                        {
                            m_GiftInfo.m_Type = (int)iSort;
                            m_GiftInfo.m_ID = iSortID;
                            m_GiftInfo.m_Amount = iSortAmount;
                        }
                        break;
                    }
                case AttachmentKind.FriendshipValue:		// friendpoint
                case AttachmentKind.SilverCoin:		// coins
                case AttachmentKind.GoldCoin:
                case AttachmentKind.HonorValue:		// honorpoint
                case AttachmentKind.SpiritPower:
                    {
                        if (iSortAmount > 0)
                        {
                            m_GiftInfo.m_Type = (int)iSort;
                            m_GiftInfo.m_Amount = iSortAmount;
                        }
                        break;
                    }
            }
        }

        private int m_Day;
        private Attachment m_GiftInfo;
    }


    public class OnlineGiftTable : GUtTable
    {
        private List<OnlineGift> m_Data = new List<OnlineGift>( );

        public OnlineGiftTable( string fn )
            : base( fn )
        {
        }


        protected override GUtEntry _MakeEntry( int iKey )
        {
            OnlineGift newData = new OnlineGift( );
            // iKey is not used, and Data keeps every entry created, including ones whose
            // attachment was never filled.
            m_Data.Add( newData );
            return newData;
        }

        public List<OnlineGift> Data
        {
            get
            {
                return m_Data;
            }
        }
    }
}
