using UnityEngine;

/// <summary>
/// One scene's time of day, weather and place (skills may depend on them) and its fog and ambient
/// light.
/// </summary>
public class SceneRenderEntry : GUtEntry
{
    public string _sSceneName;
    /// <summary>
    /// InfoDefine.DayAndNight; any other value than DayTime keeps the dark mask on.
    /// </summary>
    public int _iDayOrNight;
    public int _iCondition;
    public int _iLocation;
    /// <summary>
    /// Above 0 turns the fog on.
    /// </summary>
    public int _iFog;
    /// <summary>
    /// FogMode: 1 linear, 2 exponential, 3 exponential squared.
    /// </summary>
    public int _iFogMode;
    public Color _cFogColor = Color.gray;
    public float _fFogDensity;
    public float _fFogStart;
    public float _fFogEnd;
    public Color _cAmbientLight = Color.gray;

    /// <summary>
    /// The column order is fixed: scene file, day or night, condition, location, fog on, fog
    /// mode, fog colour, fog density, fog start, fog end, ambient light. Colours are written
    /// "R;G;B" with 0 to 255 a channel.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        _sSceneName = sRow[++c];
        _iDayOrNight = _ToInt32(sRow, ++c, 0);
        _iCondition = _ToInt32(sRow, ++c, 0);
        _iLocation = _ToInt32(sRow, ++c, 0);
        _iFog = _ToInt32(sRow, ++c, 0);
        _iFogMode = _ToInt32(sRow, ++c, (int)FogMode.Linear);
        _cFogColor = _ToColor(sRow, ++c, _cFogColor);
        _fFogDensity = _ToFloat(sRow, ++c, 0f);
        _fFogStart = _ToFloat(sRow, ++c, 0f);
        _fFogEnd = _ToFloat(sRow, ++c, 0f);
        _cAmbientLight = _ToColor(sRow, ++c, _cAmbientLight);
    }

    private Color _ToColor(string[] sRow, int index, Color defaultValue)
    {
        if (index >= sRow.Length)
        {
            return defaultValue;
        }
        string[] rgb = sRow[index].Split(';');
        if (rgb.Length != 3)
        {
            return defaultValue;
        }
        return new Color(GUtTable.ReadInt32(rgb[0], 0) / 255f, GUtTable.ReadInt32(rgb[1], 0) / 255f, GUtTable.ReadInt32(rgb[2], 0) / 255f, 1f);
    }
}
