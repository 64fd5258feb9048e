/*
 * Answers an invitation through contact/reply. The write pass sends accept and the inviter ID; the
 * read pass fills Result, InviterID and Accept from the response, with Failed as the fallback
 * result.
 */
using GLib;

namespace Game
{
    public class ReplyInvitationMsg : WebMsg
    {
        public ReplyInvitationMsg()
            : base("contact/reply")
        {
        }

        public string InviterID
        {
            get { return m_InviterID; }
            set { m_InviterID = value; }
        }

        public ReplyResult Result
        {
            get { return m_Result; }
        }

        public bool Accept
        {
            get { return m_Accept; }
            set { m_Accept = value; }
        }

        override public bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("accept", ref m_Accept);
                serializer.Serialize("inviter", ref m_InviterID);
            }
            else
            {
                m_Result = MsgHelper.ReadEnum<ReplyResult>(serializer, "result", ReplyResult.Failed);

                // The inviter is sent as a string but read back as an integer and stored as its
                // text, so an ID of 17 comes back as "17".
                int inviterID = 0;
                serializer.Serialize("inviter", ref inviterID);
                m_InviterID = inviterID.ToString();

                m_Accept = false;
                serializer.Serialize("accept", ref m_Accept);
            }

            return (true);
        }

        private string m_InviterID = string.Empty;
        private bool m_Accept = false;

        /// <summary>
        /// Holds ReplyResult's zero value until a response is read.
        /// </summary>
        private ReplyResult m_Result;
    }
}
