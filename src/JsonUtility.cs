using System;
using System.Collections.Generic;
using System.Text;

namespace BJFramework
{
    /// <summary>
    /// Reads and writes JSON text as JsonValue, and copies JSON arrays to and from lists.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Parses a reply or config string; empty or malformed text gives a null value.
        /// </summary>
        public static JsonValue ToObject(string text)
        {
            if (string.IsNullOrEmpty(text))
                return JsonValue.Null();
            try
            {
                return JsonValue.Parse(text);
            }
            catch (FormatException e)
            {
                BJDebug.LogError("JsonUtility.ToObject: " + e.Message);
                return JsonValue.Null();
            }
        }

        /// <summary>
        /// Reads a value stored as text (a config cell, a value from the web view): JSON when it
        /// parses, else the text itself as a string value; empty text gives a null value.
        /// </summary>
        public static JsonValue ToObjectFromJS(string text)
        {
            if (string.IsNullOrEmpty(text))
                return JsonValue.Null();
            try
            {
                return JsonValue.Parse(text);
            }
            catch (FormatException)
            {
                return JsonValue.From(text);
            }
        }

        public static string ToString(JsonValue json)
        {
            return json == null ? "null" : json.ToString();
        }

        /// <summary>
        /// Serialises with every character past ASCII escaped as \uXXXX.
        /// </summary>
        public static string ToStringForJS(JsonValue json)
        {
            if (json == null)
                return "null";
            StringBuilder sb = new StringBuilder();
            json.Write(sb, true);
            return sb.ToString();
        }

        /// <summary>
        /// Turns the escapes of a JavaScript string (\n, \", \uXXXX...) into their characters.
        /// </summary>
        public static string UnEscapeJavascriptString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (pos < text.Length)
            {
                char c = text[pos++];
                if (c == '\\')
                    pos = JsonValue.Unescape(text, pos, sb);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static bool IsNull(JsonValue json)
        {
            return json == null || json.IsNull();
        }

        public static int GetInt(JsonValue json, string key, int defaultValue)
        {
            return IsNull(json) || !json.HasKey(key) ? defaultValue : json.Get(key).GetInt();
        }

        public static float GetFloat(JsonValue json, string key, float defaultValue)
        {
            return IsNull(json) || !json.HasKey(key) ? defaultValue : json.Get(key).GetFloat();
        }

        public static bool GetBoolean(JsonValue json, string key, bool defaultValue)
        {
            return IsNull(json) || !json.HasKey(key) ? defaultValue : json.Get(key).GetBoolean();
        }

        public static void CopyJsonToIntList(JsonValue json, List<int> list)
        {
            for (int i = 0; json != null && i < json.GetLength(); i++)
                list.Add(json.Get(i).GetInt());
        }

        public static void CopyJsonToStrList(JsonValue json, List<string> list)
        {
            for (int i = 0; json != null && i < json.GetLength(); i++)
                list.Add(json.Get(i).GetString());
        }

        public static JsonValue CreateJsonByIntList(List<int> list)
        {
            JsonValue json = JsonValue.Array();
            foreach (int value in list)
                json.Add(value);
            return json;
        }
    }
}
