using System.Globalization;

/// <summary>
/// One entry (row) of a GUtTable; subclasses read their columns in Serialize with the _To* helpers.
/// </summary>
public class GUtEntry
{
    /// <summary>
    /// Reads the entry's fields from a data row (all its cells, key included).
    /// </summary>
    public virtual void Serialize(string[] row)
    {
    }

    /// <summary>
    /// Cell index as an integer; defaultValue when the cell is missing, empty or not an integer.
    /// </summary>
    protected int _ToInt32(string[] row, int index, int defaultValue)
    {
        if (row == null || index < 0 || index >= row.Length)
        {
            return defaultValue;
        }
        return GUtTable.ReadInt32(row[index], defaultValue);
    }

    /// <summary>
    /// Cell index as an integer; 0 when the cell is missing, empty or not an integer.
    /// </summary>
    protected int _ToInt32(string[] row, int index)
    {
        return _ToInt32(row, index, 0);
    }

    /// <summary>
    /// Cell index as an unsigned integer; defaultValue when the cell is missing, empty or not one.
    /// </summary>
    protected uint _ToUInt32(string[] row, int index, uint defaultValue)
    {
        uint value;
        if (row == null || index < 0 || index >= row.Length
            || !uint.TryParse(row[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return defaultValue;
        }
        return value;
    }

    /// <summary>
    /// Cell index as a number with '.' as decimal point (e.g. "0.25"); defaultValue when the cell is
    /// missing, empty or not a number.
    /// </summary>
    protected float _ToFloat(string[] row, int index, float defaultValue)
    {
        float value;
        if (row == null || index < 0 || index >= row.Length
            || !float.TryParse(row[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return defaultValue;
        }
        return value;
    }
}
