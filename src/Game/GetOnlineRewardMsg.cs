/*
 * Holds an online event parsed from a dictionary, and a message that claims an online reward by
 * day count. OnlineEvent records the server's seconds_left together with Time.realtimeSinceStartup
 * at parse time, so SecondsLeft counts down locally without another request. GetOnlineRewardMsg
 * sends day_count. Only when the reply's result is true does it build an OnlineEvent from "event",
 * with the same parsing GetOnlineEventMsg uses.
 */
using System.Collections.Generic;
using GLib;
using UnityEngine;

public class OnlineEvent
{
    private string _EventID = string.Empty;
    private Game.Mail.Attachment _RewardInfo;
    private int _RequiredDayCount = -1;
    private float _SecondsLeft;
    private float _Timestamp;

    public OnlineEvent() { }
    public string EventID { get { return _EventID; } }
    public Game.Mail.Attachment RewardInfo { get { return _RewardInfo; } }
    public int RequiredDayCount { get { return _RequiredDayCount; } }
    /// <summary>
    /// Real time elapsed since parsing is subtracted and clamped at zero. For example, seconds_left
    /// 120 parsed at time 50 gives 90 at time 80, and 0 from time 170 on.
    /// </summary>
    public float SecondsLeft { get { return Mathf.Max(0, _SecondsLeft - (Time.realtimeSinceStartup - _Timestamp)); } }
    
    /// <summary>
    /// Every key read here must be present, since dictionary indexing throws on a missing key.
    /// Numbers go through Convert.ToInt32, so seconds_left is whole seconds stored as a float.
    /// </summary>
    public static OnlineEvent DeserializeFromDict(Dictionary<string, object> dict)
    {
        OnlineEvent tOnlineEvent = new OnlineEvent();
        tOnlineEvent._EventID = dict["id"] as string;
        Game.Mail.Attachment tRewardInfo = new Game.Mail.Attachment();
        tRewardInfo.m_Type = System.Convert.ToInt32(dict["reward_type"]);
        tRewardInfo.m_ID = System.Convert.ToInt32(dict["reward_id"]);
        tRewardInfo.m_Amount = System.Convert.ToInt32(dict["reward_amount"]);
        tOnlineEvent._RewardInfo = tRewardInfo;
        tOnlineEvent._SecondsLeft = System.Convert.ToInt32(dict["seconds_left"]);
        // The countdown starts from when the reply was parsed, not from when the request was sent.
        tOnlineEvent._Timestamp = Time.realtimeSinceStartup;
        tOnlineEvent._RequiredDayCount = System.Convert.ToInt32(dict["required_day_count"]);
        return tOnlineEvent;
    }
}

namespace Game
{
    public class GetOnlineRewardMsg : WebMsg
    {
        public string m_Msg = string.Empty;
        public int m_DayCount;
        public OnlineEvent m_OnlineEvent;
        public bool m_Result;
        public GetOnlineRewardMsg() : base("promo/getOnlineReward") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("day_count", ref m_DayCount);
            }
            return true;
        }
        
        public override bool UseJsonValue { get { return true; } }
        
        public override bool Read(CJsonValue value)
        {
            m_Result = value.Get<bool>("result", false);
            m_Msg = value.Get<string>("msg", string.Empty);
            
            // On a false result m_OnlineEvent keeps whatever it held before; m_Result and m_Msg
            // are still updated.
            if (m_Result)
            {
                int dayCount = value.Get<int>("day", -1);
                Debug.Log("Total user online day : " + dayCount);
                Dictionary<string,object> onlineDict = value.Get<Dictionary<string,object> >("event");
                m_OnlineEvent = (null != onlineDict) ? OnlineEvent.DeserializeFromDict(onlineDict) : null;
            }
            return true;
        }
    }
}
