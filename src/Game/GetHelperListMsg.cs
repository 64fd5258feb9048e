/*
 * Fetches the helper list from contact/helperList without sending any fields. On read it builds a
 * fresh ContactCollectionPack from the whole response; ContactInfoListPack is null until then.
 */
using GLib;

namespace Game
{
    public class GetHelperListMsg : WebMsg
    {
        private ContactCollectionPack m_Pack;

        public GetHelperListMsg()
            : base("contact/helperList")
        {
        }

        public ContactCollectionPack ContactInfoListPack
        {
            get { return m_Pack; }
        }

        override public bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                m_Pack = new ContactCollectionPack();
                m_Pack.SerializeFromJSON(serializer.JasonData);
            }

            return (true);
        }
    }
}
