using System.Collections.Generic;

/// <summary>
/// Table/Scene: the render settings of each battle scene, keyed by the scene file name that Level
/// rows name.
/// </summary>
public class SceneRenderTable : GUtTable
{
    public Dictionary<string, SceneRenderEntry> m_mapEntry = new Dictionary<string, SceneRenderEntry>();

    public SceneRenderTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// Returns null on a duplicate key, so only the first row for a scene is kept.
    /// </summary>
    protected override GUtEntry _MakeEntry(string sKey)
    {
        if (m_mapEntry.ContainsKey(sKey))
        {
            return null;
        }
        SceneRenderEntry e = new SceneRenderEntry();
        m_mapEntry.Add(sKey, e);
        return e;
    }

    public Dictionary<string, SceneRenderEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
