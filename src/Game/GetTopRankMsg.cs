/*
 * Fetches PVP rankings from "pvp/getTopRank". It reads the player's own record plus top and
 * threshold records, which are merged into one list sorted by Rank. One JSONObject is reused for
 * all three reply keys.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
	public class GetTopRankMsg : WebMsg {
		List< GladiatorInfo > m_TopInfoList;
		GladiatorInfo m_PlayerInfo;
		public GetTopRankMsg() : base("pvp/getTopRank") { }
		public List< GladiatorInfo>TopInfoList{
			get {return m_TopInfoList;}
		}
		public GladiatorInfo PlayerInfo{
			get {return m_PlayerInfo;}
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
			}
			else
			{		
				JSONObject tRecord = new JSONObject();
				serializer.Serialize("playerRecord",ref tRecord);
				m_PlayerInfo=new GladiatorInfo();
				m_PlayerInfo.SerializeFromJSON(tRecord);
				m_TopInfoList=new List< GladiatorInfo> ();
				serializer.Serialize("topRecord",ref tRecord);
				 foreach (JSONObject record in tRecord.list)
				    {
							GladiatorInfo tInfo = new GladiatorInfo();
							tInfo.SerializeFromJSON(record);
							m_TopInfoList.Add(tInfo);
				    }
				// Threshold records go into the same list as the top records, so the sort below
				// interleaves them.
				serializer.Serialize("thresholdRecord",ref tRecord);
				 foreach (JSONObject record in tRecord.list)
				    {
							GladiatorInfo tInfo = new GladiatorInfo();
							tInfo.SerializeFromJSON(record);
							m_TopInfoList.Add(tInfo);
				    }
					
				   // Sorts ascending by Rank; for example, ranks 5, 1, 3 end up as 1, 3, 5.
				   m_TopInfoList.Sort((GladiatorInfo a , GladiatorInfo b)=>{return a.Rank - b.Rank;});
			}	
			return true;
		}

	}
}
