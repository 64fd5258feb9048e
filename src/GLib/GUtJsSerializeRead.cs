using System.Globalization;
using System.Text;

namespace GLib
{
    /// <summary>
    /// Reads the fields of a reply (a JSON object) into a message. A field is read only when the key
    /// is present with a value of a fitting kind: numbers, and strings holding a number, for the
    /// numeric types; true/false, a number (non-zero is true) or "true"/"false"/"1"/"0" for bool; a
    /// string, number or bool for string; any value, null included, for JSONObject.
    /// </summary>
    public class GUtJsSerializeRead : GUtJsSerializer
    {
        public GUtJsSerializeRead()
        {
        }

        public GUtJsSerializeRead(JSONObject data)
        {
            m_JasonData = data;
        }

        public override bool WriteMode
        {
            get { return false; }
        }

        /// <summary>
        /// The value of key in JasonData, or null when JasonData is not an object or lacks the key.
        /// </summary>
        private JSONObject _GetField(string key)
        {
            if (m_JasonData == null)
            {
                return null;
            }
            return m_JasonData.GetField(key);
        }

        public override bool Serialize(string key, ref int value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            switch (field.type)
            {
                case JSONObject.Type.NUMBER:
                    value = (int)field.n;
                    return true;
                case JSONObject.Type.BOOL:
                    value = field.b ? 1 : 0;
                    return true;
                case JSONObject.Type.STRING:
                    int parsed;
                    if (int.TryParse(field.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                    {
                        value = parsed;
                        return true;
                    }
                    return false;
            }
            return false;
        }

        public override bool Serialize(string key, ref long value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            switch (field.type)
            {
                case JSONObject.Type.NUMBER:
                    value = (long)field.n;
                    return true;
                case JSONObject.Type.STRING:
                    long parsed;
                    if (long.TryParse(field.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                    {
                        value = parsed;
                        return true;
                    }
                    return false;
            }
            return false;
        }

        public override bool Serialize(string key, ref float value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            switch (field.type)
            {
                case JSONObject.Type.NUMBER:
                    value = (float)field.n;
                    return true;
                case JSONObject.Type.STRING:
                    float parsed;
                    if (float.TryParse(field.str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    {
                        value = parsed;
                        return true;
                    }
                    return false;
            }
            return false;
        }

        public override bool Serialize(string key, ref bool value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            switch (field.type)
            {
                case JSONObject.Type.BOOL:
                    value = field.b;
                    return true;
                case JSONObject.Type.NUMBER:
                    value = field.n != 0;
                    return true;
                case JSONObject.Type.STRING:
                    string text = field.str == null ? string.Empty : field.str.Trim().ToLowerInvariant();
                    if (text == "true" || text == "1")
                    {
                        value = true;
                        return true;
                    }
                    if (text == "false" || text == "0")
                    {
                        value = false;
                        return true;
                    }
                    return false;
            }
            return false;
        }

        public override bool Serialize(string key, ref string value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            switch (field.type)
            {
                case JSONObject.Type.STRING:
                    value = field.str;
                    return true;
                case JSONObject.Type.NUMBER:
                case JSONObject.Type.BOOL:
                    value = field.print();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the field's own node (not a copy), also when its value is null.
        /// </summary>
        public override bool Serialize(string key, ref JSONObject value)
        {
            JSONObject field = _GetField(key);
            if (field == null)
            {
                return false;
            }
            value = field;
            return true;
        }

        public int ReadInteger(string key, int defaultValue)
        {
            int value = defaultValue;
            Serialize(key, ref value);
            return value;
        }

        public long ReadLong(string key, long defaultValue)
        {
            long value = defaultValue;
            Serialize(key, ref value);
            return value;
        }

        public float ReadFloat(string key, float defaultValue)
        {
            float value = defaultValue;
            Serialize(key, ref value);
            return value;
        }

        public string ReadString(string key, string defaultValue)
        {
            string value = defaultValue;
            Serialize(key, ref value);
            return value;
        }

        /// <summary>
        /// Decodes a string sent as the hex digits of its UTF-8 bytes, two digits a byte, e.g.
        /// "E5BCB5" gives "張"; upper and lower case digits are both read.
        /// Null or empty gives an empty string; text that is not such hex (odd length, other
        /// characters) is given back unchanged.
        /// </summary>
        public static string HexUTF8Decode(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return string.Empty;
            }
            if (hex.Length % 2 != 0)
            {
                return hex;
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int high = _HexDigit(hex[i * 2]);
                int low = _HexDigit(hex[i * 2 + 1]);
                if (high < 0 || low < 0)
                {
                    return hex;
                }
                bytes[i] = (byte)(high * 16 + low);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Encodes a string as the upper-case hex digits of its UTF-8 bytes, e.g. "Ab" gives "4162".
        /// Null gives an empty string.
        /// </summary>
        public static string UTF8HexEncode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            StringBuilder builder = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        private static int _HexDigit(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            return -1;
        }
    }
}
