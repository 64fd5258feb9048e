/*
 * Sends an invitee ID to contact/invite and reads back an InviteResult. Failed is passed to
 * MsgHelper.ReadEnum as the fallback value.
 */
using GLib;

namespace Game
{
    public class InviteFriendMsg : WebMsg
    {
        public InviteFriendMsg()
            : base("contact/invite")
        {
        }

        public string InviteeID
        {
            set { m_InviteeID = value; }
        }

        override public bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("invitee", ref m_InviteeID);
            }
            else
            {
                m_Result = MsgHelper.ReadEnum<InviteResult>(serializer, "result", InviteResult.Failed);
            }

            return (true);
        }

        private string m_InviteeID = string.Empty;
        /// <summary>
        /// A public field that holds Failed until a response is read.
        /// </summary>
        public InviteResult m_Result = InviteResult.Failed;
    }
}
