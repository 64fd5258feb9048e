/// <summary>
/// One AI row: what the monster is after, how often it dodges, the behaviours it picks from (the
/// first whose conditions pass wins, so the unconditional one goes last) and the states that
/// change it during the fight.
/// </summary>
public class AIEntry : GUtEntry
{
    public const int MAX_BEHAVIOR_NUM = 6;
    public const int MAX_STATE_NUM = 4;

    public int m_iAIID;
    /// <summary>
    /// 0 fights, 1 runs away from the PC.
    /// </summary>
    public int m_iPurpose;
    /// <summary>
    /// Percent chance to dodge after being hit.
    /// </summary>
    public int m_iOnHitDodgeRate;
    /// <summary>
    /// Percent chance to dodge after being knocked down.
    /// </summary>
    public int m_iOnFailDodgeRate;
    /// <summary>
    /// ai_behavior ids; 0 is an empty slot.
    /// </summary>
    public int[] m_vBehavior = new int[MAX_BEHAVIOR_NUM];
    /// <summary>
    /// ai_state_change ids; 0 is an empty slot.
    /// </summary>
    public int[] m_vAIStateID = new int[MAX_STATE_NUM];

    /// <summary>
    /// The column order is fixed: id, purpose, hit dodge rate, fall dodge rate, the behaviour ids,
    /// then the state ids.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_iAIID = _ToInt32(sRow, ++c, 0);
        m_iPurpose = _ToInt32(sRow, ++c, 0);
        m_iOnHitDodgeRate = _ToInt32(sRow, ++c, 0);
        m_iOnFailDodgeRate = _ToInt32(sRow, ++c, 0);
        for (int i = 0; i < m_vBehavior.Length; ++i)
        {
            m_vBehavior[i] = _ToInt32(sRow, ++c, 0);
        }
        for (int i = 0; i < m_vAIStateID.Length; ++i)
        {
            m_vAIStateID[i] = _ToInt32(sRow, ++c, 0);
        }
    }
}
