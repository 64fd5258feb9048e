using System.Collections.Generic;

/// <summary>
/// Table/Tutorial: the guided dialogue of the training rounds, keyed by the round's AVG id. A
/// script is one row a line, in the order they are shown; its rows share the key.
/// </summary>
public class TutorialTable : GUtTable
{
    public Dictionary<int, TutorialEntry> m_mapEntry = new Dictionary<int, TutorialEntry>();

    public TutorialTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// A key seen before returns its entry again, so the row adds the next line to that script.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        TutorialEntry e;
        if (!m_mapEntry.TryGetValue(iKey, out e))
        {
            e = new TutorialEntry();
            m_mapEntry.Add(iKey, e);
        }
        return e;
    }

    public Dictionary<int, TutorialEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
