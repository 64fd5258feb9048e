/// <summary>
/// Reads the whole table text as one integer version, falling back to 0 when unparsable, and always
/// reports success.
/// </summary>
public class DataVersionTable : GUtTable
{
    public int Version;

    public DataVersionTable(string fn)
        : base(fn)
    {
    }

    public override bool ParseText(string data, bool replace_comma = false)
    {
        if (!int.TryParse(data, out Version))
        {
            Version = 0;
        }
        return true;
    }
}
