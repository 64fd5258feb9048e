// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// Request decoding and reply writing (shared/protocol.md §1): a request is a form with "params"
// (the JSON text) or "byte_data" (hex of 18 header bytes and then the JSON's UTF-8 bytes) and
// "qid"; status/publicInfo is a GET with a query. A reply is a JSON object with "errorcode", or for
// some actions a bare JSON array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// One decoded request: the action, the form fields and the JSON parameters.
    /// </summary>
    public sealed class Request
    {
        public string Action;
        public string Qid = string.Empty;
        public string Host = string.Empty;
        public string Token = string.Empty;
        /// <summary>
        /// Set by a login: sent back as the TOKEN header and the session cookie.
        /// </summary>
        public string NewToken;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public JsonObject Params = new JsonObject();

        /// <summary>
        /// Reads the form (a POST body or a GET query) and decodes its parameters.
        /// </summary>
        public static Request Decode(string action, string formText)
        {
            Request request = new Request();
            request.Action = action;
            foreach (string pair in formText.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                request.Form[key] = value;
            }
            string text;
            if (request.Form.TryGetValue("params", out text))
            {
                request.Params = _ParseObject(text);
            }
            else if (request.Form.TryGetValue("byte_data", out text))
            {
                request.Params = _ParseObject(DecodeByteData(text));
            }
            else
            {
                // A GET: the query's own fields are the parameters.
                foreach (KeyValuePair<string, string> field in request.Form)
                {
                    request.Params[field.Key] = field.Value;
                }
            }
            request.Form.TryGetValue("qid", out request.Qid);
            return request;
        }

        /// <summary>
        /// Unhex, drop the 18 header bytes (random index, MD5 of the body), then UTF-8. The client's
        /// XOR keys are all zeros, so the body is the JSON as it is.
        /// </summary>
        public static string DecodeByteData(string hex)
        {
            if (hex == null || hex.Length < 36 || hex.Length % 2 != 0)
            {
                return string.Empty;
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return Encoding.UTF8.GetString(bytes, 18, bytes.Length - 18);
        }

        private static JsonObject _ParseObject(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
            {
                return new JsonObject();
            }
            try
            {
                JsonObject obj = JsonNode.Parse(text) as JsonObject;
                return obj != null ? obj : new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        public bool Has(string key)
        {
            return Params[key] != null;
        }

        public int Int(string key, int def)
        {
            return Wire.ToInt(Params[key], def);
        }

        public long Long(string key, long def)
        {
            return Wire.ToLong(Params[key], def);
        }

        public bool Bool(string key, bool def)
        {
            return Wire.ToBool(Params[key], def);
        }

        public string Str(string key, string def)
        {
            return Wire.ToStr(Params[key], def);
        }

        public List<string> StrList(string key)
        {
            return Wire.ToStrList(Params[key]);
        }
    }

    /// <summary>
    /// Value conversions and the parts every reply shares.
    /// </summary>
    public static class Wire
    {
        public static JsonObject Ok()
        {
            JsonObject reply = new JsonObject();
            reply["errorcode"] = ErrorCode.OK;
            return reply;
        }

        public static JsonObject Fail(int code)
        {
            JsonObject reply = new JsonObject();
            reply["errorcode"] = code;
            return reply;
        }

        /// <summary>
        /// Text as the client's GUtJsSerializeRead.HexUTF8Decode reads it: upper-case hex of UTF-8.
        /// </summary>
        public static string Hex(string text)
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

        /// <summary>
        /// How far the server's clock is ahead of this machine's (moved by whoever runs the server).
        /// </summary>
        public static TimeSpan ClockShift = TimeSpan.Zero;

        /// <summary>
        /// The server's now: this machine's clock moved by ClockShift.
        /// </summary>
        public static DateTimeOffset UtcNow()
        {
            return DateTimeOffset.UtcNow + ClockShift;
        }

        /// <summary>
        /// Unix seconds of now.
        /// </summary>
        public static long Now()
        {
            return UtcNow().ToUnixTimeSeconds();
        }

        /// <summary>
        /// A time as the client parses it with DateTimeOffset.TryParse.
        /// </summary>
        public static string Iso(DateTimeOffset time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        public static DateTimeOffset Today()
        {
            return new DateTimeOffset(UtcNow().UtcDateTime.Date, TimeSpan.Zero);
        }

        public static long Day(long unixSeconds)
        {
            return unixSeconds / 86400;
        }

        public static int ToInt(JsonNode node, int def)
        {
            long value = ToLong(node, def);
            return value > int.MaxValue || value < int.MinValue ? def : (int)value;
        }

        public static long ToLong(JsonNode node, long def)
        {
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return def;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.Number:
                    long number;
                    if (value.TryGetValue<long>(out number))
                    {
                        return number;
                    }
                    return (long)ToDouble(node, def);
                case JsonValueKind.String:
                    if (long.TryParse(value.GetValue<string>(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        return number;
                    }
                    break;
                case JsonValueKind.True:
                    return 1;
                case JsonValueKind.False:
                    return 0;
            }
            return def;
        }

        public static double ToDouble(JsonNode node, double def)
        {
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return def;
            }
            double number;
            switch (value.GetValueKind())
            {
                case JsonValueKind.Number:
                    if (value.TryGetValue<double>(out number))
                    {
                        return number;
                    }
                    return double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture);
                case JsonValueKind.String:
                    if (double.TryParse(value.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        return number;
                    }
                    break;
            }
            return def;
        }

        public static bool ToBool(JsonNode node, bool def)
        {
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return def;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    return ToDouble(node, 0) != 0;
                case JsonValueKind.String:
                    string text = value.GetValue<string>().Trim().ToLowerInvariant();
                    if (text == "true" || text == "1")
                    {
                        return true;
                    }
                    if (text == "false" || text == "0")
                    {
                        return false;
                    }
                    break;
            }
            return def;
        }

        public static string ToStr(JsonNode node, string def)
        {
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return def;
            }
            if (value.GetValueKind() == JsonValueKind.String)
            {
                return value.GetValue<string>();
            }
            return value.ToJsonString();
        }

        public static List<string> ToStrList(JsonNode node)
        {
            List<string> list = new List<string>();
            JsonArray array = node as JsonArray;
            if (array != null)
            {
                foreach (JsonNode item in array)
                {
                    list.Add(ToStr(item, string.Empty));
                }
            }
            return list;
        }

        public static JsonArray IntArray(List<int> values)
        {
            JsonArray array = new JsonArray();
            foreach (int value in values)
            {
                array.Add(value);
            }
            return array;
        }

        public static JsonArray StrArray(List<string> values)
        {
            JsonArray array = new JsonArray();
            foreach (string value in values)
            {
                array.Add(value);
            }
            return array;
        }
    }
}
