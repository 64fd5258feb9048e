using GLib;

/// <summary>
/// Writes the fields of a message into a new JSON object, which is sent as the request body.
/// A message that writes nothing gives "{}".
/// </summary>
public class GUtJsSerializeWrite : GUtJsSerializer
{
    public GUtJsSerializeWrite()
    {
        m_JasonData = new JSONObject(JSONObject.Type.OBJECT);
    }

    public override bool WriteMode
    {
        get { return true; }
    }

    public override bool Serialize(string key, ref int value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }

    public override bool Serialize(string key, ref long value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }

    public override bool Serialize(string key, ref float value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }

    public override bool Serialize(string key, ref bool value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }

    /// <summary>
    /// A null string is written as JSON null.
    /// </summary>
    public override bool Serialize(string key, ref string value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }

    /// <summary>
    /// The object is added as it is (not copied); a null object is written as JSON null.
    /// </summary>
    public override bool Serialize(string key, ref JSONObject value)
    {
        m_JasonData.AddField(key, value);
        return true;
    }
}
