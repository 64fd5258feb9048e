/*
 * Claims a PVP rank reward by event id and reward index. The whole reply is parsed into a new
 * PVPRewardRecord, exposed as RewardRecord.
 */
using GLib;

namespace Game
{
	public class GetRankRewardMsg : WebMsg {
		
		public string m_EventID = string.Empty;
		public int m_RewardIndex = -1;
		PVPRewardRecord m_RewardRecord;
		public GetRankRewardMsg() : base("pvp/getRankReward") { }
		public PVPRewardRecord RewardRecord{
			get {return m_RewardRecord;}
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
					serializer.Serialize("eventID", ref m_EventID);
					serializer.Serialize("rewardIndex", ref m_RewardIndex);
			}
			else
			{
					m_RewardRecord = new PVPRewardRecord();
					// The reply root itself is passed to SerializeFromJSON.
					m_RewardRecord.SerializeFromJSON(serializer.JasonData);
			}	
			return true;
		}

	}
}
