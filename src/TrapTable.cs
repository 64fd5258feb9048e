using System.Collections.Generic;

/// <summary>
/// Table/Trap: the traps a round keeps dropping on the field, keyed by the round's trap id.
/// </summary>
public class TrapTable : GUtTable
{
    public Dictionary<int, TrapEntry> m_mapEntry = new Dictionary<int, TrapEntry>();

    public TrapTable(string fn)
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
        TrapEntry e = new TrapEntry();
        m_mapEntry.Add(iKey, e);
        return e;
    }

    public Dictionary<int, TrapEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
