/*
 * Reports a finished PVP level to "pvp/leavePVPLevel" with win and cheat flags. It then reads the
 * outcome: validity, level, win, honor points, rank score, event id, rank, event state, a reward
 * record, mail count and a raw "detail" object. m_Win is both sent and then overwritten by the
 * reply's "pvpResult".
 */
using GLib;
using Game;

namespace Game
{
    public class LeavePVPLevelMsg : WebMsg
    {   
		public string m_EventID = string.Empty;
		public LeaveLevelResult m_Result = LeaveLevelResult.Unknown;
		public bool m_Win;
		public bool m_Cheat;
		public int m_HonorPoint;
		public int m_Score;
		public int m_LevelID;
		public int m_Rank;
		public JSONObject m_Attributes;		
		public bool m_IsEventAvailable;
		public PVPRewardRecord m_RewardRecord;
		public int m_MailCount;
        public LeavePVPLevelMsg() : base("pvp/leavePVPLevel") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("win", ref m_Win);
                serializer.Serialize("cheat", ref m_Cheat);
            }
            else
            {
					bool tResult = false;
					serializer.Serialize("result",ref tResult);
					// Only the boolean "result" chooses between OK and Invalid. Unknown lasts only
					// until a reply is read.
					m_Result = tResult ? LeaveLevelResult.OK : LeaveLevelResult.Invalid;
					// Zeroed first, so the value is 0 if the serializer leaves it untouched.
					m_LevelID = 0;
					serializer.Serialize("levelID",ref m_LevelID);
					serializer.Serialize("pvpResult",ref m_Win);
					serializer.Serialize("honorPoint",ref m_HonorPoint);
					serializer.Serialize("rankScore",ref m_Score);
					serializer.Serialize("eventID",ref m_EventID);
					serializer.Serialize("rank",ref m_Rank);
					serializer.Serialize("eventState",ref m_IsEventAvailable);
					JSONObject tRewardRecord = new JSONObject();
					serializer.Serialize("record",ref tRewardRecord);
					m_RewardRecord=new PVPRewardRecord();
					// m_RewardRecord is assigned a new object on every read, whatever "record"
					// contains.
					m_RewardRecord.SerializeFromJSON(tRewardRecord);
					serializer.Serialize("mailCount",ref m_MailCount);
					m_Attributes = new JSONObject();
                    // "detail" is kept as a raw JSONObject for callers to interpret.
                    serializer.Serialize("detail", ref m_Attributes);
            }
            return true;
        }    
    }
}
