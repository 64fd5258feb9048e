/*
 * Fetches today's PVP events from "pvp/getTodayPVPEvent". Each reply entry becomes a PVPEvent with
 * start and end times, rank and top reward group ids, and reward groups. "rewardDatas" maps group
 * keys given as numeric strings to lists of rewards. Each list is stored in m_RewardGroups under
 * its key converted to int.
 */
using System.Collections.Generic;
using GLib;
using System;

namespace Game
{
		public class GetPVPEventMsg : WebMsg {
		public List<PVPEvent> m_Events;
		
		public GetPVPEventMsg() : base("pvp/getTodayPVPEvent") {
			// Starting with an empty list lets callers read m_Events before any reply arrives.
			m_Events = new List<PVPEvent>(0);
		}
        
        public override bool UseJsonValue { get { return true; } }
        public override bool Read(CJsonValue value)
        {
			List<object> tEventListObject = value.GetList();
			m_Events=new List<PVPEvent>(tEventListObject.Count);
			foreach(Dictionary<string,object> tEventObj in tEventListObject)
			{
					PVPEvent tEvent = new PVPEvent();
					tEvent.m_EventID = tEventObj["eventID"] as string;
					// The TryParse results are ignored. A missing or unparsable time leaves the
					// field at default(DateTimeOffset).
					DateTimeOffset.TryParse(tEventObj["start_time"] as string , out tEvent.m_StartTime);
					DateTimeOffset.TryParse(tEventObj["end_time"] as string , out tEvent.m_EndTime);			    
					// Each id in the two group lists goes through Convert.ToInt32. Both keys must
					// hold lists, because ConvertAll is called on the "as" result.
					tEvent.m_RankRewardGroups =(tEventObj["rankRewardGroups"] as List<object>).ConvertAll<int>(x => {return Convert.ToInt32(x);});
					tEvent.m_TopRewardGroups =(tEventObj["topRewardGroups"] as List<object>).ConvertAll<int>(x => {return Convert.ToInt32(x);});
					Dictionary< string , object > tRewardGroup = tEventObj["rewardDatas"] as Dictionary< string , object >;
					foreach(string tGroupKey in tRewardGroup.Keys)
					{
						List<object> tGroups = tRewardGroup[tGroupKey] as List<object>;
						List<PVPReward> tRewards = new List<PVPReward>();
						foreach(Dictionary<string,object> tGroup in tGroups)
						{
							PVPReward tReward = new PVPReward();
							tReward.m_GroupID=Convert.ToInt32(tGroup["GroupID"]);
							tReward.attchmentKind=(AttachmentKind)Convert.ToInt32(tGroup["AttachmentType"]);
							tReward.attchmentID=Convert.ToInt32(tGroup["AttachmentID"]);
							tReward.attchmentAmount=Convert.ToInt32(tGroup["AttachmentAmount"]);
							tRewards.Add(tReward);
						}	
						// Assigning by index overwrites any existing group with the same id. For
						// example, key "3" sets m_RewardGroups[3].
						tEvent.m_RewardGroups[Convert.ToInt32(tGroupKey)] = tRewards;
					}
					m_Events.Add(tEvent);
			}
        	return true;
    	}
	}

}
