// GUtConfiguration: the settings text of Resources/Config/Config.txt.
//
// Config format (UTF-8 text, one setting a line, LF or CRLF line ends):
//   Key = value        a setting; the key ends at the first '=', key and value are trimmed. Keys and
//                      block names are matched without regard to case. A later line with the same key
//                      (in the same block) replaces the earlier one.
//   [Name]             starts the block Name: the settings after it, up to the next [..] line, belong
//                      to that block. Settings before the first block are the global ones.
//   # text, // text    comment lines; blank lines are skipped.
// After SelectBlock(name) a key is looked up in that block first, then in the global settings.
// GetParams gives a value's words: the value split at spaces, tabs and commas.
// Example:
//   Mode = Local
//   Flags = GuestLogin
//   [Local]
//   GameUrl = http://127.0.0.1:8080/
//   Debug = true
//   Flags = DevLogin, PortalLogin
using System;
using System.Collections.Generic;

/// <summary>
/// Global settings plus named blocks of settings, one of which can be selected; see the format at
/// the top of this file.
/// </summary>
public class GUtConfiguration
{
    private static readonly char[] s_ParamSeparators = new char[] { ' ', '\t', ',' };

    private Dictionary<string, Dictionary<string, string>> m_Blocks =
        new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string> m_Global = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string> m_Selected;

    public GUtConfiguration()
    {
    }

    /// <summary>
    /// Adds the settings of a config text to those read before.
    /// </summary>
    public void AppendString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        Dictionary<string, string> current = m_Global;
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length > 0 && line[0] == '\uFEFF')
            {
                line = line.Substring(1).Trim();
            }
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
            {
                continue;
            }
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                string name = line.Substring(1, line.Length - 2).Trim();
                if (!m_Blocks.TryGetValue(name, out current))
                {
                    current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    m_Blocks.Add(name, current);
                }
                continue;
            }
            int separator = line.IndexOf('=');
            if (separator <= 0)
            {
                UnityEngine.Debug.LogWarning("GUtConfiguration: line without 'Key = value' skipped: " + line);
                continue;
            }
            string key = line.Substring(0, separator).Trim();
            current[key] = line.Substring(separator + 1).Trim();
        }
    }

    /// <summary>
    /// Makes the block name the first place keys are looked up in. An empty name, or a name no
    /// block has, leaves only the global settings.
    /// </summary>
    public void SelectBlock(string name)
    {
        m_Selected = null;
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        if (!m_Blocks.TryGetValue(name, out m_Selected))
        {
            UnityEngine.Debug.LogWarning("GUtConfiguration: no block [" + name + "]");
        }
    }

    private bool _TryGetValue(string key, out string value)
    {
        if (m_Selected != null && m_Selected.TryGetValue(key, out value))
        {
            return true;
        }
        return m_Global.TryGetValue(key, out value);
    }

    /// <summary>
    /// The value of key, or defaultValue when no setting has the key.
    /// </summary>
    public string GetExt(string key, string defaultValue)
    {
        string value;
        return _TryGetValue(key, out value) ? value : defaultValue;
    }

    /// <summary>
    /// The value of key as a switch: true/yes/on/1 or false/no/off/0 (any case); defaultValue when
    /// no setting has the key or the value is none of those.
    /// </summary>
    public bool GetExt(string key, bool defaultValue)
    {
        string value;
        if (!_TryGetValue(key, out value))
        {
            return defaultValue;
        }
        switch (value.ToLowerInvariant())
        {
            case "true":
            case "yes":
            case "on":
            case "1":
                return true;
            case "false":
            case "no":
            case "off":
            case "0":
                return false;
        }
        return defaultValue;
    }

    /// <summary>
    /// The words of key's value (split at spaces, tabs and commas); an empty list when no setting
    /// has the key.
    /// </summary>
    public List<string> GetParams(string key)
    {
        List<string> result = new List<string>();
        string value;
        if (_TryGetValue(key, out value))
        {
            string[] words = value.Split(s_ParamSeparators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                result.Add(words[i]);
            }
        }
        return result;
    }
}
