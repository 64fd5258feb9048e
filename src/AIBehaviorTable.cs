/*
 * Keeps AIBehaviorEntry objects keyed by behavior ID. _MakeEntry creates and registers one for
 * each new key and returns null for a key already present.
 */
using System.Collections.Generic;

public class AIBehaviorTable : GUtTable
{
    public Dictionary<int, AIBehaviorEntry> m_mapEntry = new Dictionary<int, AIBehaviorEntry>();
    /// <summary>
    /// Has no conditions, so all its checks pass.
    /// </summary>
    public AIBehaviorEntry m_pNullAI = new AIBehaviorEntry(); // when AI is OFF, use this.

    public AIBehaviorTable(string fn)
        : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        AIBehaviorEntry e = new AIBehaviorEntry();
        m_mapEntry.Add(iKey, e);
        return e;
    }

    public Dictionary<int, AIBehaviorEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
