/*
 * Reads PVP history from "pvp/getEventRecord". Score records become GladiatorInfo keyed by
 * EventID, and reward records become PVPRewardRecord keyed by m_EventID. Both dictionaries are
 * rebuilt on every read and exposed through get-only properties.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
	public class GetPVPEventRecordMsg : WebMsg {
		Dictionary< string , GladiatorInfo> m_RecordInfos;
		Dictionary< string , PVPRewardRecord> m_RewardRecords;
		public GetPVPEventRecordMsg() : base("pvp/getEventRecord") {}
		
		public Dictionary< string , GladiatorInfo>	RecordInfos{
			get {return m_RecordInfos;}
		}
		public Dictionary< string , PVPRewardRecord> RewardRecords{
			get {return m_RewardRecords;}
		}
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
			}
			else
			{		
				
				m_RecordInfos=new Dictionary< string , GladiatorInfo> ();
				JSONObject tScoreRecord = new JSONObject();
				serializer.Serialize("ScoreRecord",ref tScoreRecord);		
                 foreach (JSONObject record in tScoreRecord.list)
                    {
						GladiatorInfo tRecord = new GladiatorInfo();
						tRecord.SerializeFromJSON(record);
						// Indexer assignment means a later record with the same event id replaces
						// an earlier one.
						m_RecordInfos[tRecord.EventID] = tRecord ;
                    }
				
				m_RewardRecords=new Dictionary< string , PVPRewardRecord> ();
				// A fresh JSONObject is used for the second array, so nothing from "ScoreRecord"
				// carries over.
				tScoreRecord=new JSONObject();
				serializer.Serialize("RewardRecord",ref tScoreRecord);		
                 foreach (JSONObject record in tScoreRecord.list)
                    {
						PVPRewardRecord tRecord = new PVPRewardRecord();
						tRecord.SerializeFromJSON(record);
						// Reward records are keyed by m_EventID after SerializeFromJSON has filled
						// it.
						m_RewardRecords[tRecord.m_EventID] = tRecord ;
                    }
			}	
			return true;
		}

	}
}
