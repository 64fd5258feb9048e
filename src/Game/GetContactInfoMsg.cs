/*
 * Requests one contact from contact/getInfo. The write pass sends the type and param values. The
 * read pass fills IsFound and, when a contactinfo object is present, a new ContactInfo.
 */
using System;
using GLib;

namespace Game
{
    public class GetContactInfoMsg : WebMsg
    {
        private bool m_Found = false;
        private ContactInfo m_ContactInfo = null;
        /// <summary>
        /// -1 is sent as the type unless Type is set.
        /// </summary>
        private int m_Type = -1;
        private string m_Parameter = string.Empty;

        public GetContactInfoMsg()
            : base("contact/getInfo")
        {
        }

        public int Type
        {
            set { m_Type = value; }
        }

        public string Parameter
        {
            set { m_Parameter = value; }
        }

        public bool IsFound
        {
            get { return m_Found; }
        }

        public ContactInfo ContactInfo
        {
            get { return m_ContactInfo; }
        }

        override public bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("type", ref m_Type);
                serializer.Serialize("param", ref m_Parameter);
            }
            else
            {
                m_Found = false;
                serializer.Serialize("found", ref m_Found);

                JSONObject jsObj = new JSONObject(JSONObject.Type.OBJECT);
                // ContactInfo is rebuilt only when the serializer reports contactinfo as read.
                // Otherwise it keeps its earlier value, which is null on a fresh message.
                if (serializer.Serialize("contactinfo", ref jsObj))
                {
                    m_ContactInfo = new ContactInfo();
                    m_ContactInfo.SerializeFromJSON(jsObj);
                }
            }

            return (true);
        }
    }
}
