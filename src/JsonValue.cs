/*
 * Holds a JSON tree as one class whose kind_ decides which fields are read: text_ for strings and
 * numbers, bool_ for booleans, keys_ with map_ for objects, and list_ for arrays. Parse builds
 * values recursively through ParseValue, ParseString and Unescape, and Write turns them back into
 * text through WriteString. C# values enter through From, which picks the kind from the runtime
 * type. Numbers keep their text and are converted only when a Get method reads them, and Add can
 * change a value's kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// One JSON value: object (keys kept in insertion order), array, string, number, bool or null.
    /// A missing key or index reads as a null value, and every Get* on a null value answers the
    /// type's default.
    /// </summary>
    public class JsonValue
    {
        private enum Kind { Null, Object, Array, String, Number, Boolean }

        /// <summary>
        /// Fields that belong to other kinds are ignored, even when they still hold data from an
        /// earlier kind.
        /// </summary>
        private Kind kind_;
        /// <summary>
        /// Number text is kept as written or parsed, so no precision is lost until a reader
        /// converts it.
        /// </summary>
        private string text_;
        private bool bool_;
        /// <summary>
        /// Keys are kept in insertion order, and map_ holds the same keys; Add changes both
        /// together, so GetLength and Write see one set.
        /// </summary>
        private List<string> keys_;
        private Dictionary<string, JsonValue> map_;
        private List<JsonValue> list_;

        /// <summary>
        /// An empty object.
        /// </summary>
        public JsonValue() : this(Kind.Object)
        {
        }

        private JsonValue(Kind kind)
        {
            kind_ = kind;
            if (kind == Kind.Object)
            {
                keys_ = new List<string>();
                map_ = new Dictionary<string, JsonValue>();
            }
            else if (kind == Kind.Array)
            {
                list_ = new List<JsonValue>();
            }
        }

        public static JsonValue Object()
        {
            return new JsonValue(Kind.Object);
        }

        public static JsonValue Array()
        {
            return new JsonValue(Kind.Array);
        }

        internal static JsonValue Null()
        {
            return new JsonValue(Kind.Null);
        }

        /// <summary>
        /// Wraps a C# value: JsonValue as is, string, bool, enum or number; anything else as its text.
        /// </summary>
        internal static JsonValue From(object value)
        {
            if (value == null)
                return Null();
            // An existing JsonValue is returned as the same instance, so adding it under two
            // parents shares it, and a later change shows in both.
            JsonValue json = value as JsonValue;
            if (json != null)
                return json;
            if (value is string)
                return new JsonValue(Kind.String) { text_ = (string)value };
            if (value is bool)
                return new JsonValue(Kind.Boolean) { bool_ = (bool)value };
            // Enums are stored as their number, so a member declared as 3 is written as 3 and not
            // as its name.
            if (value is Enum)
                return new JsonValue(Kind.Number) { text_ = Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture) };
            if (value is float)
                return new JsonValue(Kind.Number) { text_ = ((float)value).ToString("R", CultureInfo.InvariantCulture) };
            if (value is double)
                return new JsonValue(Kind.Number) { text_ = ((double)value).ToString("R", CultureInfo.InvariantCulture) };
            // Type codes SByte to Decimal cover the integer types and decimal, since float and
            // double are handled above. Char falls below this range, so 'A' ends up as the string
            // "A".
            if (value is IConvertible && Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
                return new JsonValue(Kind.Number) { text_ = Convert.ToString(value, CultureInfo.InvariantCulture) };
            return new JsonValue(Kind.String) { text_ = value.ToString() };
        }

        public JsonValue this[string key]
        {
            get { return Get(key); }
        }

        public JsonValue this[int index]
        {
            get { return Get(index); }
        }

        public JsonValue Get(string key)
        {
            JsonValue value;
            // Each miss returns a new, detached null value. For example, json.Get("a").Add("b", 1)
            // with "a" missing leaves json unchanged.
            if (kind_ == Kind.Object && key != null && map_.TryGetValue(key, out value))
                return value;
            return Null();
        }

        public JsonValue Get(int index)
        {
            if (kind_ == Kind.Array && index >= 0 && index < list_.Count)
                return list_[index];
            return Null();
        }

        /// <summary>
        /// Sets a key; an existing key keeps its place and takes the new value. An array keeps its
        /// elements and takes no key (a batch's command list); any other value becomes an empty object first.
        /// </summary>
        public void Add(string key, object value)
        {
            if (kind_ == Kind.Array)
                return;
            if (kind_ != Kind.Object)
            {
                kind_ = Kind.Object;
                keys_ = new List<string>();
                map_ = new Dictionary<string, JsonValue>();
            }
            // A repeated key replaces the value in map_ without adding a second entry to keys_. A
            // null key makes the dictionary throw ArgumentNullException.
            if (!map_.ContainsKey(key))
                keys_.Add(key);
            map_[key] = From(value);
        }

        /// <summary>
        /// Appends and returns this array; a value that is not an array becomes an empty array
        /// first.
        /// </summary>
        public JsonValue Add(object value)
        {
            // An object loses its keys here: {"a":1}.Add(5) leaves [5], because keys_ and map_ are
            // no longer read.
            if (kind_ != Kind.Array)
            {
                kind_ = Kind.Array;
                list_ = new List<JsonValue>();
            }
            list_.Add(From(value));
            return this;
        }

        public bool IsNull()
        {
            return kind_ == Kind.Null;
        }

        public bool IsArray()
        {
            return kind_ == Kind.Array;
        }

        public bool HasKey(string key)
        {
            return kind_ == Kind.Object && map_.ContainsKey(key);
        }

        public string[] GetKeys()
        {
            return kind_ == Kind.Object ? keys_.ToArray() : new string[0];
        }

        /// <summary>
        /// The element count of an array or the key count of an object; 0 otherwise.
        /// </summary>
        public int GetLength()
        {
            if (kind_ == Kind.Array)
                return list_.Count;
            if (kind_ == Kind.Object)
                return keys_.Count;
            return 0;
        }

        public string GetString()
        {
            switch (kind_)
            {
                // A missing value gives null here but an empty string from ToString; objects and
                // arrays give their JSON text.
                case Kind.Null: return null;
                case Kind.String:
                case Kind.Number: return text_;
                case Kind.Boolean: return bool_ ? "true" : "false";
                default: return ToString();
            }
        }

        public double GetDouble()
        {
            if (kind_ == Kind.Boolean)
                return bool_ ? 1 : 0;
            double value;
            // Strings holding numbers are read too, e.g. "3.5" gives 3.5. Unreadable text,
            // objects, arrays and null give 0.
            if ((kind_ == Kind.Number || kind_ == Kind.String) && double.TryParse(text_, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return 0;
        }

        public long GetLong()
        {
            long value;
            // Integer text is parsed exactly first, so large ids keep every digit. Text like "2.9"
            // fails here and goes through GetDouble, and the cast truncates toward zero, giving 2
            // (or -2 for "-2.9").
            if ((kind_ == Kind.Number || kind_ == Kind.String) && long.TryParse(text_, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return (long)GetDouble();
        }

        public int GetInt()
        {
            // In an unchecked context a long beyond the int range keeps only its low 32 bits, e.g.
            // 4294967297 becomes 1.
            return (int)GetLong();
        }

        public float GetFloat()
        {
            return (float)GetDouble();
        }

        /// <summary>
        /// An object {x, y, z} as a Vector3.
        /// </summary>
        public UnityEngine.Vector3 GetVector3()
        {
            // On a value that is not an object, every Get returns null, so the result is the zero
            // vector; a missing axis reads as 0.
            return new UnityEngine.Vector3(Get("x").GetFloat(), Get("y").GetFloat(), Get("z").GetFloat());
        }

        public bool GetBoolean()
        {
            if (kind_ == Kind.Boolean)
                return bool_;
            // "true" counts in any letter case, e.g. "TRUE". Other strings go through GetDouble,
            // so "1" is true while "false", "yes" and null are false.
            if (kind_ == Kind.String && string.Equals(text_, "true", StringComparison.OrdinalIgnoreCase))
                return true;
            return GetDouble() != 0;
        }

        /// <summary>
        /// The JSON text; empty for a missing value, which callers test with IsNullOrEmpty.
        /// </summary>
        public override string ToString()
        {
            // Write gives "null" for this kind, but here empty text is returned. A null nested in
            // an array or object is still written as null.
            if (kind_ == Kind.Null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            Write(sb, false);
            return sb.ToString();
        }

        /// <summary>
        /// Serialises; asciiOnly writes every character past 0x7E as \uXXXX.
        /// </summary>
        internal void Write(StringBuilder sb, bool asciiOnly)
        {
            switch (kind_)
            {
                case Kind.Null: sb.Append("null"); break;
                case Kind.Boolean: sb.Append(bool_ ? "true" : "false"); break;
                // Number text is written back unchanged, so a parsed 1.50 or 1e3 keeps its
                // spelling.
                case Kind.Number: sb.Append(text_); break;
                case Kind.String: WriteString(sb, text_, asciiOnly); break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < list_.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        list_[i].Write(sb, asciiOnly);
                    }
                    sb.Append(']');
                    break;
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < keys_.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteString(sb, keys_[i], asciiOnly);
                        sb.Append(':');
                        map_[keys_[i]].Write(sb, asciiOnly);
                    }
                    sb.Append('}');
                    break;
            }
        }

        private static void WriteString(StringBuilder sb, string s, bool asciiOnly)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20 || (asciiOnly && c > 0x7E))
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// Parses JSON text; throws FormatException on malformed text.
        /// </summary>
        internal static JsonValue Parse(string text)
        {
            int pos = 0;
            // Whitespace may follow the value, but any other trailing text throws; for example, "1
            // 2" fails at position 2. Empty text throws in ParseValue.
            JsonValue value = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length)
                throw new FormatException("JSON: unexpected text at " + pos);
            return value;
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        private static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c)
                throw new FormatException("JSON: '" + c + "' expected at " + pos);
            pos++;
        }

        private static JsonValue ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw new FormatException("JSON: value expected at " + pos);
            char c = s[pos];
            if (c == '{')
            {
                JsonValue obj = Object();
                pos++;
                SkipSpace(s, ref pos);
                // {} returns at once. Otherwise a key must follow, so a trailing comma as in
                // {"a":1,} throws in ParseString.
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    // A duplicate key keeps its first place and takes the last value, e.g.
                    // {"a":1,"b":2,"a":3} reads as {"a":3,"b":2}.
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                JsonValue arr = Array();
                pos++;
                SkipSpace(s, ref pos);
                // [] returns at once. In [1,] the value after the comma starts at ']', which the
                // number scan below rejects.
                if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
                while (true)
                {
                    arr.list_.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"')
                return new JsonValue(Kind.String) { text_ = ParseString(s, ref pos) };
            // Literals are matched by prefix. Text right after them, as in truex, is caught by the
            // caller's comma, bracket or end-of-text check.
            if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0) { pos += 4; return From(true); }
            if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0) { pos += 5; return From(false); }
            if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0) { pos += 4; return Null(); }
            int start = pos;
            // The scan takes the longest run of number characters. An unquoted word such as abc
            // yields an empty run, which fails to parse and throws.
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
                pos++;
            double check;
            string number = s.Substring(start, pos - start);
            // Any run that double.TryParse accepts in the invariant culture is kept, e.g. .5 or
            // +1, and stored as its original text.
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out check))
                throw new FormatException("JSON: bad value at " + start);
            return new JsonValue(Kind.Number) { text_ = number };
        }

        private static string ParseString(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '"')
                throw new FormatException("JSON: string expected at " + pos);
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length)
                    throw new FormatException("JSON: unterminated string");
                // Characters other than a quote or backslash are copied as they are, control
                // characters included.
                char c = s[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                pos = Unescape(s, pos, sb);
            }
        }

        /// <summary>
        /// Reads the escape whose letter is at pos (just past the backslash) into sb; returns the
        /// position after it. An unknown escape keeps its letter.
        /// </summary>
        internal static int Unescape(string s, int pos, StringBuilder sb)
        {
            if (pos >= s.Length)
            {
                // A backslash at the very end is kept as is; ParseString then throws for the
                // missing closing quote.
                sb.Append('\\');
                return pos;
            }
            char e = s[pos++];
            switch (e)
            {
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    int code;
                    if (pos + 4 <= s.Length && int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        sb.Append((char)code);
                        pos += 4;
                    }
                    else
                        sb.Append('u');
                    break;
                // A quote, backslash or slash lands here and comes out as itself, as does any
                // unknown letter, e.g. \q gives q.
                default: sb.Append(e); break;
            }
            return pos;
        }
    }
}
