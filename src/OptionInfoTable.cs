/*
 * Builds a string-to-string option dictionary from a table, with _ParseInfo set as the per-row
 * callback in the constructor.
 */
using System.Collections.Generic;

public class OptionInfoTable : GUtTable
{
    public OptionInfoTable(string fileName) : base(fileName)
    {
        OnEntryUpdate = _ParseInfo;
    }

    private bool _ParseInfo(string[] row)
    {
        // Rows with an empty first column are skipped, and a repeated key overwrites the earlier
        // value.
        if (!string.IsNullOrEmpty(row[0]))
        {
            m_Data[row[0]] = row[1];
        }

        return true;
    }

    public Dictionary<string, string> Data
    {
        get
        {
            return m_Data;
        }
    }

    private Dictionary<string, string> m_Data = new Dictionary<string, string>();
}
