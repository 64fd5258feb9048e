/*
 * Represents one mail with sender, receiver, title, content, send and read timestamps and a single
 * attachment. For system mail, UpdateText treats the stored content as a format string and fills
 * in the attachment's card name or amount, replacing m_Content with the result. Timestamps are
 * stored raw and converted to local time only when read.
 */
using System;
using GLib;
using Game;

namespace Game
{
    public class Mail
    {
        public class Attachment
        {
            public int m_Type;
            public int m_ID;
            public int m_Amount;
        }

        public Mail()
        {
            // Created eagerly so IsAttached and UpdateText can read m_Attachment without a null
            // check.
            m_Attachment = new Attachment();
        }

        public int MailID { get { return m_MailID; } set { m_MailID = value; } }

        private bool Validate()
        {
            return MailID > 0;
        }

        public string Sender { get { return m_Sender; } set { m_Sender = value; } }
        public string Receiver { get { return m_Receiver; } set { m_Receiver = value; } }
        public string Title { get { return m_Title; } set { m_Title = value; } }
        public string Content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>
        /// A read timestamp of 0 or less counts as unread.
        /// </summary>
        public bool IsReaded { get { return m_ReadTime > 0; } }
        /// <summary>
        /// An unset timestamp (0 or less) returns the current local time, so callers cannot tell an
        /// unset time from the moment of the call.
        /// </summary>
        public DateTime SendTime { get { return m_SendTime > 0 ? GUtTime.TimeStampToLocalTime( m_SendTime ) : System.DateTime.Now; } }
        private string TitleFormat { get { return CommonData.Instance.TranslatedString( 0 ); } }
        public DateTime ReadTime { get { return m_ReadTime > 0 ? GUtTime.TimeStampToLocalTime( m_ReadTime ) : System.DateTime.Now; } }

        /// <summary>
        /// An attachment type of 0 or less means the mail carries no attachment.
        /// </summary>
        public bool IsAttached { get { return m_Attachment.m_Type > 0; } }
        public bool AttachmentGot { get { return m_AttachmentGot; } set { m_AttachmentGot = value; } }
        public void UpdateText()
        {
            // 系統信件
            if( m_SenderID < 0 )
            {
                // The raw attachment type is cast to AttachmentKind to choose how many arguments
                // the format receives.
                AttachmentKind kind = (AttachmentKind)m_Attachment.m_Type;
                string strSource = MainUIGeneral.FormatString( m_Content );
                
                switch( kind )
                {
                    // A card attachment fills two placeholders: the card name, or the numeric ID
                    // when no card info is found, then the amount.
                    case AttachmentKind.Card:
                        CardInfo cardData = CommonData.Instance.FindCardInfo( m_Attachment.m_ID );
                        string strName = ( cardData != null ) ? cardData.Name : m_Attachment.m_ID.ToString();
                        m_Content = string.Format( strSource, strName, m_Attachment.m_Amount );
                        break;
                    case AttachmentKind.SilverCoin:
                    case AttachmentKind.GoldCoin:
                    case AttachmentKind.FriendshipValue:
                    case AttachmentKind.HonorValue:
                    case AttachmentKind.SpiritPower:
                        // These kinds fill only placeholder 0, with the amount.
                        m_Content = string.Format( strSource, m_Attachment.m_Amount );
                        break;
                    // Any other kind leaves m_Content as it was.
                    default:
                        break;
                }
            }
        }

        public int m_MailID;
        public string m_Sender = String.Empty;
        public int m_SenderID;
        public string m_Receiver = String.Empty;
        public string m_Title = String.Empty;
        public string m_Content = String.Empty;
        public long m_SendTime;
        public long m_ReadTime;
        public Attachment m_Attachment;
        public bool m_AttachmentGot;
    }
}
