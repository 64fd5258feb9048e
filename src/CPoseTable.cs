using System.Collections.Generic;

/// <summary>
/// Table/pose (and Table/pose_obj): the BSC action ("pose") each motion set plays for each take,
/// one row a motion id. The columns after the id follow the take ids, CharAnimation.AnimationState.ETAG
/// for characters and AIState.MODE_* for scene objects; an empty cell is a take the motion lacks.
/// </summary>
public class CPoseTable : GUtTable
{
    private class PoseEntry : GUtEntry
    {
        public string[] m_vPose = new string[0];

        public override void Serialize(string[] sRow)
        {
            m_vPose = new string[sRow.Length - 1];
            for (int i = 1; i < sRow.Length; ++i)
            {
                m_vPose[i - 1] = sRow[i].Trim();
            }
        }
    }

    private Dictionary<int, PoseEntry> m_mapEntry = new Dictionary<int, PoseEntry>();

    public CPoseTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// Returns null on a duplicate key, so only the first row for a motion is kept.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        PoseEntry e = new PoseEntry();
        m_mapEntry.Add(iKey, e);
        return e;
    }

    /// <summary>
    /// The pose the motion plays for the take; empty when the motion or the take is unknown.
    /// </summary>
    public string GetPoseName(int take_id, int motion_id)
    {
        PoseEntry e;
        if (!m_mapEntry.TryGetValue(motion_id, out e) || take_id < 0 || take_id >= e.m_vPose.Length)
        {
            return string.Empty;
        }
        return e.m_vPose[take_id];
    }

    /// <summary>
    /// Every pose of the motion, each once, in take order; empty for an unknown motion.
    /// </summary>
    public List<string> GetPoseList(int motion_id)
    {
        List<string> poses = new List<string>();
        PoseEntry e;
        if (m_mapEntry.TryGetValue(motion_id, out e))
        {
            foreach (string pose in e.m_vPose)
            {
                if (pose.Length > 0 && !poses.Contains(pose))
                {
                    poses.Add(pose);
                }
            }
        }
        return poses;
    }
}
