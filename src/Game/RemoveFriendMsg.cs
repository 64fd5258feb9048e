/*
 * Asks contact/remove to drop one contact by ID, then reads back that ID and whether the removal
 * succeeded.
 */
using GLib;

namespace Game
{
    public class RemoveFriendMsg : WebMsg
    {
        public RemoveFriendMsg()
            : base("contact/remove")
        {
        }

        public string FriendID
        {
            get { return m_FriendID; }
            set { m_FriendID = value; }
        }

        public bool Success
        {
            get { return m_Success; }
        }

        override public bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("contactid", ref m_FriendID);
            }
            else
            {
                // Both fields are reset before reading, so the request's FriendID and an earlier
                // Success do not carry into the result unless the response supplies them.
                m_FriendID = string.Empty;
                serializer.Serialize("contactid", ref m_FriendID);

                m_Success = false;
                serializer.Serialize("success", ref m_Success);
            }

            return (true);
        }

        private string m_FriendID = string.Empty;
        private bool m_Success = false;
    }
}
