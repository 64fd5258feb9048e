/*
 * Requests named settings from "player/getSettings" by sending the m_Keys names as an array under
 * "keys", then reads each setting in Read. Flags, PVPTopRange and FeedCard are replaced only when
 * their key is in the reply, so absent keys keep values from an earlier read. NightNotification is
 * reset to -1 on every read, and FBFeedContent falls back to empty.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class GetSettings : WebMsg
    {
        /// <summary>
        /// Each name here is one Read looks for. A new setting needs an entry here and a branch in
        /// Read.
        /// </summary>
        public string[] m_Keys = new string[]{ "Flags", "NightNotification", "FBFeedContent", "PVPTopRange","FeedCard" };	
        public HashSet<string> m_Flags = new HashSet<string>();
        public int m_NightNotificationStartTime = -1;
        public int m_NightNotificationEndTime = -1;
		public string m_FBFeedContent = string.Empty;
		public Dictionary<string, Dictionary<string,object> > m_FeedCard = new Dictionary<string, Dictionary<string, object> >();
		public List<int> m_PVPTopRange = new List<int>();
        public GetSettings() : base("player/getSettings") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject tKeyListJson = new JSONObject(JSONObject.Type.ARRAY);
                foreach (string key in m_Keys)
                {
                    tKeyListJson.AddField(key);
                }
                serializer.Serialize("keys", ref tKeyListJson);
            }
            else
            {
                
            }
            return true;
        }

        public override bool UseJsonValue { get { return true; } }
        
        public override bool Read(CJsonValue value)
        {
            List<object> flagsObj = value.Get<List<object>>("Flags");
            if (flagsObj != null)
            {
                m_Flags.Clear();
                foreach (object key in flagsObj)
                {
                    // Non-string entries are added as null, since they pass through "as string".
                    m_Flags.Add(key as string);
                }
            }

            m_NightNotificationStartTime = -1;
            m_NightNotificationEndTime = -1;
            List<object> nightNotification = value.Get<List<object>>("NightNotification");
            // Only the first two entries are used, as start and end; for example, [22, 7] gives
            // start 22 and end 7. A list with fewer than two entries leaves both at -1.
            if (nightNotification != null && nightNotification.Count > 1)
            {
                m_NightNotificationStartTime = System.Convert.ToInt32(nightNotification[0]);
                m_NightNotificationEndTime = System.Convert.ToInt32(nightNotification[1]);
            }
			
			m_FBFeedContent = value.Get<string>("FBFeedContent", string.Empty);
			List<object> PVPTopRange  = value.Get<List<object>>("PVPTopRange"); 
			if(PVPTopRange != null){
				m_PVPTopRange.Clear();
				foreach(object range in PVPTopRange)
				{
					// Each range value goes through Convert.ToInt32, so numeric strings and
					// doubles are accepted too.
					m_PVPTopRange.Add(System.Convert.ToInt32(range));
				}
			}
			
			Dictionary<string, object> FbFeedCardObj = value.Get<Dictionary<string, object>>("FeedCard");
			if(FbFeedCardObj != null)
			{
				m_FeedCard.Clear();
				foreach(string type in FbFeedCardObj.Keys)
				{
					// Each FeedCard value must be a dictionary, because the cast throws otherwise.
					// The inner dictionaries are stored as they are, not copied.
					m_FeedCard[type] = ((Dictionary<string, object>) FbFeedCardObj[type]);	
				}
			}
            return true;
        }
    }
}
