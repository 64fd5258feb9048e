using System.Collections.Generic;

/// <summary>
/// Table/ai: one AI per monster kind, keyed by the AI id that EnemyTable rows name.
/// </summary>
public class AITable : GUtTable
{
    public Dictionary<int, AIEntry> m_mapEntry = new Dictionary<int, AIEntry>();

    public AITable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// Returns null on a duplicate key, so only the first row for an id is kept.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        AIEntry e = new AIEntry();
        m_mapEntry.Add(iKey, e);
        return e;
    }

    public Dictionary<int, AIEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
