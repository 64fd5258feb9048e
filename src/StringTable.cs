using System.Collections.Generic;

/// <summary>
/// A table of texts by id (Table/UIContent, Tip, AVGText…). Columns: ID, Text. A repeated id
/// keeps its first text.
/// </summary>
public class StringTable : GUtTable
{
    public StringTable(string fn) : base(fn)
    {
        OnEntryUpdate = this._ParseRow;
    }

    private bool _ParseRow(string[] row)
    {
        int id = GUtTable.ReadInt32(row[0], 0);
        if (!m_Data.ContainsKey(id))
        {
            m_Data.Add(id, row.Length > 1 ? row[1] : string.Empty);
        }
        return true;
    }

    public Dictionary<int, string> Data
    {
        get { return m_Data; }
    }

    /// <summary>
    /// An empty string for an id the table does not hold.
    /// </summary>
    public string GetString(int id)
    {
        string text = null;
        return m_Data.TryGetValue(id, out text) ? text : string.Empty;
    }

    private Dictionary<int, string> m_Data = new Dictionary<int, string>();
}
