/*
 * Asks "bulletin/getBulletins" for bulletins by language and platform, which default to "TW" and
 * "IOS". Read turns the reply list into Bulletin objects. Each list element must be a string-keyed
 * dictionary, because the foreach cast throws otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class GetBulletinsMsg : WebMsg
    {
        public string m_Language = "TW";
		public string m_Platform = "IOS";
        public List<Bulletin> m_Bulletins;
        public GetBulletinsMsg() : base("bulletin/getBulletins") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("language", ref m_Language);
                serializer.Serialize("platform", ref m_Platform);
            }
            else
            {
            }
            return true;
        }
        
        public override bool UseJsonValue { get { return true; } }
        
        public override bool Read(CJsonValue value)
        {
            List<object> bulletinListObject = value.GetList();
            m_Bulletins = new List<Bulletin>(bulletinListObject.Count);
            // Every key used below must be present, since dictionary indexing throws on a missing
            // key. String fields use "as", so a non-string value becomes null.
            foreach(Dictionary<string,object> bulletinObj in bulletinListObject)
            {
                Bulletin tBulletin = new Bulletin();
                tBulletin.m_Content =bulletinObj["message"] as string;
                tBulletin.m_HyperLink = bulletinObj["url"] as string;
                tBulletin.m_PictureURL = bulletinObj["pic"] as string;
                tBulletin.m_ButtonText = bulletinObj["button_text"] as string;
                // kind is converted to int and cast to Bulletin.Kind. StartTime and EndTime are
                // converted to long for m_StartUnixTime and m_EndUnixTime.
                tBulletin.m_Kind = (Bulletin.Kind)System.Convert.ToInt32(bulletinObj["kind"]);
				tBulletin.m_StartUnixTime=System.Convert.ToInt64(bulletinObj["StartTime"]);
				tBulletin.m_EndUnixTime=System.Convert.ToInt64(bulletinObj["EndTime"]);
                m_Bulletins.Add(tBulletin);
            }
            return true;
        }
    }
}
