/*
 * Data holders for PVP events and rewards, plus a record that fills its event ID, type and reward
 * index list from a JSON object.
 */
using GLib;

using System;
using System.Collections.Generic;

using Game;

public class PVPEvent
{
    public string m_EventID = string.Empty;
    public DateTimeOffset m_StartTime;
    public DateTimeOffset m_EndTime;
    public List<int> m_RankRewardGroups;
    public List<int> m_TopRewardGroups;
    public Dictionary<int, List<PVPReward>> m_RewardGroups;

    public PVPEvent()
    {
        m_RankRewardGroups = new List<int>();
        m_TopRewardGroups = new List<int>();
        m_RewardGroups = new Dictionary<int, List<PVPReward>>();
    }

}

public class PVPReward
{
    public int m_GroupID;
    public AttachmentKind attchmentKind;
    public int attchmentID;
    public int attchmentAmount;
}
public class PVPRewardRecord
{
    public string m_EventID = string.Empty;
    public int m_Type;
    public List<int> m_RecordIndex;
    public bool SerializeFromJSON(JSONObject _data)
    {
        // False is returned only for null input; otherwise the method returns true.
        if (_data == null) return false;
        GLib.GUtJsSerializeRead sr = new GLib.GUtJsSerializeRead(_data);
        sr.Serialize("eventID", ref m_EventID);
        sr.Serialize("type", ref m_Type);
        // The list is recreated on every call, so indexes from an earlier call are discarded
        // rather than merged.
        this.m_RecordIndex = new List<int>();
        JSONObject recordList = new JSONObject();
        sr.Serialize("rewardIndexs", ref recordList);
        // Each element's numeric value is converted to an int and added in JSON order.
        foreach (var jo in recordList.list)
        {
            this.m_RecordIndex.Add(System.Convert.ToInt32(jo.n));
        }
        return true;
    }
}
