/*
 * Asks to enter a PVP level, sending the event, level, card group and gladiator ids, and rebuilds
 * the level from the reply. The read branch takes vitality, its update time and the card group id,
 * then builds an Instance with MsgHelper.SerializeLevel from the "instance" object. If that level
 * names a gladiator and the reply has a "helper" object, a ContactInfo is built from it and given
 * the level's gladiator card. m_Result and the level's code are set only when a level was built.
 */
using GLib;
using Game;

namespace Game
{
    public class EnterPVPLevelMsg : WebMsg
    {
		public string m_EventID = string.Empty;
		public int m_LevelID;
		public string m_GladiatorID = string.Empty;
		public int m_CardGroupID;
        public Instance m_Level;
		public EnterLevelResult m_Result;
		public long m_LastVitalityUpdateTime ;
		public int m_Vitality ;
		
        public EnterPVPLevelMsg() : base("pvp/enterPVPLevel") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
				serializer.Serialize("eventID",ref m_EventID);
                serializer.Serialize("levelID", ref m_LevelID);
				serializer.Serialize("cardGroupID", ref m_CardGroupID);
                serializer.Serialize("gladiatorID", ref m_GladiatorID);
            }
            else
            { 
				serializer.Serialize("vitality", ref m_Vitality);
                serializer.Serialize("updatetime", ref m_LastVitalityUpdateTime);	
				serializer.Serialize("cardGroupID", ref m_CardGroupID);
				JSONObject tWorldData = new JSONObject();
                serializer.Serialize("instance", ref tWorldData);
                if (false == tWorldData.IsNull())
                {					
					GUtJsSerializeRead tReadSerializer = new GUtJsSerializeRead(tWorldData);
                    m_Level = MsgHelper.SerializeLevel(tReadSerializer);
                    if(null != m_Level)
                    {
                        JSONObject tHelperData = new JSONObject();
                        // Short-circuiting means "helper" is read only when the level has a
                        // gladiator id. The ContactInfo is built only if that read returns true
                        // and the object is not null.
                        if (false == string.IsNullOrEmpty(m_Level.m_GladiatorID) &&
							serializer.Serialize("helper", ref tHelperData) && false == tHelperData.IsNull())
                            {
                                m_Level.m_Gladiator = new ContactInfo();
                                m_Level.m_Gladiator.SerializeFromJSON(tHelperData);
                                m_Level.m_Gladiator.CardInfo = m_Level.m_GladiatorCard;
                            }
                            m_Result = EnterLevelResult.OK;
							string tCode = string.Empty;
							serializer.Serialize("code",ref tCode);
                            // The raw "code" string goes through
                            // RijndaelManagedEncryption.GetEncryptStringByID before it is stored
                            // on the level.
                            m_Level.m_Code = RijndaelManagedEncryption.GetEncryptStringByID(tCode) ;
                    }
                }
                else
                {
                    // A null "instance" leaves m_Level null and m_Result at whatever it held
                    // before.
                    m_Level = null;
                }
            }
            return true;
        }

    }
}
