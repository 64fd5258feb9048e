using System.Collections.Generic;

/// <summary>
/// Table/ai_state_change: the states that change a monster during the fight (buffs, a switch of
/// AI, summons, shields), keyed by the state id that AITable rows name.
/// </summary>
public class AIStateTable : GUtTable
{
    public Dictionary<int, AIStateEntry> m_mapEntry = new Dictionary<int, AIStateEntry>();

    public AIStateTable(string fn)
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
        AIStateEntry e = new AIStateEntry();
        m_mapEntry.Add(iKey, e);
        return e;
    }

    public Dictionary<int, AIStateEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
