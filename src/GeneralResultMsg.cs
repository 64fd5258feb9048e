/// <summary>
/// Wraps a JSON object, taken either from a web service result or passed in directly, and exposes
/// typed reads by label. Each read passes the caller's default through to the underlying reader.
/// Only the result-based constructor keeps the result; the JSON constructor sets it to null.
/// </summary>
public class GeneralResultMsg : WebMsg
{
    public GeneralResultMsg( WebService.CWebServiceResult rslt, string actionURL ) : base (actionURL)
    {
        _rslt = rslt;
        _reader = new GLib.GUtJsSerializeRead( rslt.jsonObject );
    }

	public GeneralResultMsg (JSONObject jsObj, string actionURL) : base(actionURL)
	{
		_rslt = null;
		_reader = new GLib.GUtJsSerializeRead(jsObj);
	}

    public string GetString(string label, string defaultVal)
    {
        return _reader.ReadString(label, defaultVal);
    }

    public int GetInt(string label, int defaultVal)
    {
        return _reader.ReadInteger(label, defaultVal);
    }

    public long GetLong(string label, long defaultVal)
    {
        return _reader.ReadLong(label, defaultVal);
    }

    public float GetFloat(string label, float defaultVal)
    {
        return _reader.ReadFloat(label, defaultVal);
    }

    private GLib.GUtJsSerializeRead _reader;
    private WebService.CWebServiceResult _rslt;
};
