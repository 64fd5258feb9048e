/*
 * Fetches the current online event from "promo/getOnlineEvent" with an empty request. Read builds
 * an OnlineEvent from the reply's "event" dictionary.
 */
using System.Collections.Generic;
using GLib;
using UnityEngine;

namespace Game
{
    public class GetOnlineEventMsg : WebMsg
    {
        public OnlineEvent m_OnlineEvent;
        public GetOnlineEventMsg() : base("promo/getOnlineEvent") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            return true;
        }
        public override bool UseJsonValue { get { return true; } }
        public override bool Read(CJsonValue value)
        {
            // The "day" count, -1 if absent, is only logged and not stored.
            int dayCount = value.Get<int>("day", -1);
            Debug.Log("Total user online day : " + dayCount);
            Dictionary<string,object> onlineDict = value.Get<Dictionary<string,object> >("event");
            // A reply without "event" leaves m_OnlineEvent null.
            m_OnlineEvent = (null != onlineDict) ? OnlineEvent.DeserializeFromDict(onlineDict) : null;
            return true;
        }
    }
}
