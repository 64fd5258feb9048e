/*
 * Reads online gift state from "player/getOnlineGift": a list of gifts plus an index, timestamp,
 * period and a newly-got flag. Each gift arrives as an inner list of values. The list is copied
 * into a string array and handed to OnlineGift.Serialize.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
    public class GetOnlineGiftMsg : WebMsg
    {
        public string m_Period = string.Empty;
        public int m_Index = -1;
        public long m_Timestamp;
        public bool m_NewGot;
        public List<OnlineGift> m_GiftList;
        public GetOnlineGiftMsg() : base("player/getOnlineGift") { }

        public override bool Read(CJsonValue value)
        {
            List<object> tReward = value.Get<List<object>>("rewards");
            if(tReward != null)
            {
                m_GiftList = new List<OnlineGift>(tReward.Count);
                // Each element of "rewards" must itself be a list. Inner values that are not
                // strings become null in tInput.
                foreach (List<object> gift in tReward)
                {
                    string[] tInput = new string[gift.Count];
                    for (int i = 0; i < gift.Count; ++i)
                    {
                        tInput[i] = gift[i] as string;
                    }

                    OnlineGift tGift = new OnlineGift();
                    tGift.Serialize(tInput);
                    m_GiftList.Add(tGift);
                }
            }
            else
            {
                // Without "rewards" the list is empty rather than null, so callers can iterate it
                // directly.
                m_GiftList = new List<OnlineGift>(0);
            }

            m_NewGot = value.Get<bool>("newGot",false);
            // Defaults for absent keys are index -1, timestamp 0, period empty and newGot false.
            m_Index = value.Get<int>("index",-1);
            m_Timestamp = value.Get<long>("timestamp", 0L);
            m_Period = value.Get<string>("period",string.Empty);
            return true;
        }

        public override bool UseJsonValue { get { return true; } }
    }
}
