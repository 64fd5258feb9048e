// GUtTable: a data table read from a text asset (Resources/Table/<name>.txt), row by row.
//
// Table text format:
//   - UTF-8 text, one row a line; LF or CRLF line ends; blank lines are skipped.
//   - The first non-blank line is the header: the column names, separated by tabs. It is not a data
//     row; its number of cells is m_iColumn.
//   - Every further non-blank line is one data row: its cells separated by single tabs, in the order the
//     table's code reads them. Cells are taken exactly as written (no quotes, no escapes, no trimming);
//     column 0 is the key of tables that make their entries by key.
//   - An empty cell reads as the column's default in the _To*/ReadInt32 helpers; a row may be shorter
//     than the header when its last cells are numeric (missing cells read as defaults too).
//   Example (Table/LevelMapping.txt, columns GroupID and MappingID):
//     GroupID<TAB>MappingID
//     1001<TAB>101
//
// Each data row goes to OnEntryUpdate when a table sets it; otherwise the table's _MakeEntry is called
// with the row's key (column 0) and the entry it returns, if any, reads the row through Serialize.
// Tables that override ParseText read their own format instead (DataVersionTable: the whole text is one
// number; GameSettings: CRLF-ended lines of a quoted key, a comma and a JSON value).
using System.Globalization;

/// <summary>
/// Handles one data row (all its cells, key included); returning false stops reading the table.
/// </summary>
public delegate bool FnUpdateEntry(string[] row);

/// <summary>
/// A table read from text, one data row at a time; see the format at the top of this file.
/// </summary>
public class GUtTable
{
    private string m_FileName;
    private FnUpdateEntry m_OnEntryUpdate;

    /// <summary>
    /// Number of columns named in the header row of the text read last.
    /// </summary>
    public int m_iColumn;

    public GUtTable(string fileName)
    {
        m_FileName = fileName;
    }

    /// <summary>
    /// The Resources path the table is loaded from, e.g. "Table/CardData".
    /// </summary>
    public string FileName
    {
        get { return m_FileName; }
        set { m_FileName = value; }
    }

    /// <summary>
    /// When set, every data row is handed to this callback instead of _MakeEntry.
    /// </summary>
    public FnUpdateEntry OnEntryUpdate
    {
        get { return m_OnEntryUpdate; }
        set { m_OnEntryUpdate = value; }
    }

    /// <summary>
    /// Reads the header and every data row of the text. replace_comma reads a comma-separated text
    /// instead: each comma separates cells as a tab does. Returns false for empty text or when
    /// OnEntryUpdate refuses a row (the rows after it are not read).
    /// </summary>
    public virtual bool ParseText(string text, bool replace_comma = false)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        if (text[0] == '\uFEFF')
        {
            text = text.Substring(1);
        }

        string[] lines = text.Split('\n');
        bool headerRead = false;
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (line.EndsWith("\r"))
            {
                line = line.Substring(0, line.Length - 1);
            }
            if (line.Trim().Length == 0)
            {
                continue;
            }
            if (replace_comma)
            {
                line = line.Replace(',', '\t');
            }
            string[] row = line.Split('\t');
            if (!headerRead)
            {
                m_iColumn = row.Length;
                headerRead = true;
                continue;
            }
            if (!_UpdateEntry(row))
            {
                return false;
            }
        }
        return true;
    }

    private bool _UpdateEntry(string[] row)
    {
        if (m_OnEntryUpdate != null)
        {
            return m_OnEntryUpdate(row);
        }
        GUtEntry entry = _MakeEntry(row[0]);
        if (entry != null)
        {
            entry.Serialize(row);
        }
        return true;
    }

    /// <summary>
    /// Makes the entry for a row whose key is the string sKey, or returns null to skip the row (e.g. a
    /// repeated key). By default the key is read as an integer and passed to _MakeEntry(int); a key
    /// that is not an integer skips the row.
    /// </summary>
    protected virtual GUtEntry _MakeEntry(string sKey)
    {
        int key;
        if (!int.TryParse(sKey, NumberStyles.Integer, CultureInfo.InvariantCulture, out key))
        {
            return null;
        }
        return _MakeEntry(key);
    }

    /// <summary>
    /// Makes the entry for a row whose key is iKey, or returns null to skip the row. By default no
    /// entry is made.
    /// </summary>
    protected virtual GUtEntry _MakeEntry(int iKey)
    {
        return null;
    }

    /// <summary>
    /// The cell as an integer, or defaultValue when it is empty or not an integer.
    /// </summary>
    public static int ReadInt32(string text, int defaultValue)
    {
        int value;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }
}
