using System.Collections.Generic;

/// <summary>
/// Table/AVG: the story scenes shown before a round, keyed by the round's AVG id. A scene is one
/// row a line of dialogue, in the order they are shown; its rows share the key.
/// </summary>
public class AVGTable : GUtTable
{
    public Dictionary<int, AVGEntry> m_mapEntry = new Dictionary<int, AVGEntry>();

    public AVGTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// A key seen before returns its entry again, so the row adds the next line to that scene.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        AVGEntry e;
        if (!m_mapEntry.TryGetValue(iKey, out e))
        {
            e = new AVGEntry();
            m_mapEntry.Add(iKey, e);
        }
        return e;
    }

    public Dictionary<int, AVGEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
