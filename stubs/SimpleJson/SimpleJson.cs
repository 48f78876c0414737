// Stand-in for the SimpleJson library (namespace SimpleJson: JsonObject, JsonArray, SimpleJson): a real JSON parser and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace SimpleJson
{
    /// <summary>
    /// A JSON object: string keys in insertion order. Reading a missing key throws, as upstream.
    /// </summary>
    public class JsonObject : IDictionary<string, object>
    {
        // Longest piece ToStringParts hands out, so a log line stays readable.
        private const int PartLength = 8000;

        private readonly Dictionary<string, object> _members;

        public JsonObject()
        {
            _members = new Dictionary<string, object>();
        }

        public JsonObject(IEqualityComparer<string> comparer)
        {
            _members = new Dictionary<string, object>(comparer);
        }

        public object this[string key]
        {
            get { return _members[key]; }
            set { _members[key] = value; }
        }

        public ICollection<string> Keys
        {
            get { return _members.Keys; }
        }

        public ICollection<object> Values
        {
            get { return _members.Values; }
        }

        public int Count
        {
            get { return _members.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string key, object value)
        {
            _members.Add(key, value);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            _members.Add(item.Key, item.Value);
        }

        public bool ContainsKey(string key)
        {
            return _members.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _members.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _members.TryGetValue(key, out value);
        }

        /// <summary>
        /// True only when the key is there and its value is a T; otherwise value is default(T).
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            object obj;
            if (_members.TryGetValue(key, out obj) && obj is T)
            {
                value = (T)obj;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Clear()
        {
            _members.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            object value;
            return _members.TryGetValue(item.Key, out value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)_members).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)_members).Remove(item);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        /// <summary>
        /// Compact JSON of this object.
        /// </summary>
        public override string ToString()
        {
            return SimpleJson.SerializeObject(this) ?? string.Empty;
        }

        /// <summary>
        /// The compact JSON cut into pieces of at most PartLength characters, for logging; a short
        /// object gives one piece.
        /// </summary>
        public List<string> ToStringParts()
        {
            string text = ToString();
            List<string> parts = new List<string>();
            for (int i = 0; i < text.Length; i += PartLength)
            {
                parts.Add(text.Substring(i, Math.Min(PartLength, text.Length - i)));
            }
            if (parts.Count == 0)
            {
                parts.Add(text);
            }
            return parts;
        }
    }

    /// <summary>
    /// A JSON array: a list of values.
    /// </summary>
    public class JsonArray : List<object>
    {
        public JsonArray()
        {
        }

        public JsonArray(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Copies any sequence, boxing value-type elements (int[], float[], ...).
        /// </summary>
        public JsonArray(IEnumerable collection)
        {
            foreach (object item in collection)
            {
                Add(item);
            }
        }

        public override string ToString()
        {
            return SimpleJson.SerializeObject(this) ?? string.Empty;
        }
    }

    /// <summary>
    /// Parses JSON into JsonObject, JsonArray, string, long (integers), double (other numbers),
    /// bool and null; writes them (and lists, dictionaries, numbers, plain objects) back.
    /// </summary>
    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            object obj;
            if (TryDeserializeObject(json, out obj))
            {
                return obj;
            }
            throw new SerializationException("Invalid JSON string");
        }

        public static bool TryDeserializeObject(string json, out object obj)
        {
            obj = null;
            if (json == null)
            {
                return true;
            }
            Parser parser = new Parser(json);
            try
            {
                parser.SkipWhitespace();
                obj = parser.ParseValue();
                parser.SkipWhitespace();
                if (parser.Position != json.Length)
                {
                    obj = null;
                    return false;
                }
                return true;
            }
            catch (FormatException)
            {
                obj = null;
                return false;
            }
        }

        public static string SerializeObject(object json)
        {
            StringBuilder builder = new StringBuilder(256);
            SerializeValue(json, builder, 0);
            return builder.ToString();
        }

        private struct Parser
        {
            private readonly string _s;
            private int _i;

            public Parser(string s)
            {
                _s = s;
                _i = 0;
            }

            public int Position
            {
                get { return _i; }
            }

            public void SkipWhitespace()
            {
                while (_i < _s.Length && char.IsWhiteSpace(_s[_i]))
                {
                    _i++;
                }
            }

            private FormatException Error()
            {
                return new FormatException("Invalid JSON at position " + _i);
            }

            public object ParseValue()
            {
                if (_i >= _s.Length)
                {
                    throw Error();
                }
                char c = _s[_i];
                switch (c)
                {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    case '"':
                        return ParseString();
                    case 't':
                        Expect("true");
                        return true;
                    case 'f':
                        Expect("false");
                        return false;
                    case 'n':
                        Expect("null");
                        return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        throw Error();
                }
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(_s, _i, word, 0, word.Length) != 0)
                {
                    throw Error();
                }
                _i += word.Length;
            }

            private JsonObject ParseObject()
            {
                JsonObject obj = new JsonObject();
                _i++; // {
                SkipWhitespace();
                if (_i < _s.Length && _s[_i] == '}')
                {
                    _i++;
                    return obj;
                }
                while (true)
                {
                    SkipWhitespace();
                    if (_i >= _s.Length || _s[_i] != '"')
                    {
                        throw Error();
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    if (_i >= _s.Length || _s[_i] != ':')
                    {
                        throw Error();
                    }
                    _i++;
                    SkipWhitespace();
                    // A repeated key keeps the last value.
                    obj[key] = ParseValue();
                    SkipWhitespace();
                    if (_i >= _s.Length)
                    {
                        throw Error();
                    }
                    if (_s[_i] == ',')
                    {
                        _i++;
                        continue;
                    }
                    if (_s[_i] == '}')
                    {
                        _i++;
                        return obj;
                    }
                    throw Error();
                }
            }

            private JsonArray ParseArray()
            {
                JsonArray arr = new JsonArray();
                _i++; // [
                SkipWhitespace();
                if (_i < _s.Length && _s[_i] == ']')
                {
                    _i++;
                    return arr;
                }
                while (true)
                {
                    SkipWhitespace();
                    arr.Add(ParseValue());
                    SkipWhitespace();
                    if (_i >= _s.Length)
                    {
                        throw Error();
                    }
                    if (_s[_i] == ',')
                    {
                        _i++;
                        continue;
                    }
                    if (_s[_i] == ']')
                    {
                        _i++;
                        return arr;
                    }
                    throw Error();
                }
            }

            private string ParseString()
            {
                _i++; // opening quote
                StringBuilder sb = null;
                int start = _i;
                while (true)
                {
                    if (_i >= _s.Length)
                    {
                        throw Error();
                    }
                    char c = _s[_i];
                    if (c == '"')
                    {
                        string result = sb == null ? _s.Substring(start, _i - start) : sb.Append(_s, start, _i - start).ToString();
                        _i++;
                        return result;
                    }
                    if (c != '\\')
                    {
                        _i++;
                        continue;
                    }
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                    }
                    sb.Append(_s, start, _i - start);
                    _i++;
                    if (_i >= _s.Length)
                    {
                        throw Error();
                    }
                    char e = _s[_i++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Surrogate pairs arrive as two \u escapes and are joined by appending both halves.
                            if (_i + 4 > _s.Length)
                            {
                                throw Error();
                            }
                            int code;
                            if (!int.TryParse(_s.Substring(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error();
                            }
                            sb.Append((char)code);
                            _i += 4;
                            break;
                        default:
                            throw Error();
                    }
                    start = _i;
                }
            }

            private object ParseNumber()
            {
                int start = _i;
                bool isReal = false;
                if (_s[_i] == '-')
                {
                    _i++;
                }
                while (_i < _s.Length)
                {
                    char c = _s[_i];
                    if (c >= '0' && c <= '9')
                    {
                        _i++;
                    }
                    else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                    {
                        isReal = true;
                        _i++;
                    }
                    else
                    {
                        break;
                    }
                }
                string token = _s.Substring(start, _i - start);
                if (!isReal)
                {
                    long l;
                    if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    {
                        return l;
                    }
                }
                double d;
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d;
                }
                throw Error();
            }
        }

        private static void SerializeValue(object value, StringBuilder builder, int depth)
        {
            if (depth > 256)
            {
                throw new SerializationException("JSON nesting too deep (a cycle?)");
            }
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                SerializeString((string)value, builder);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is char)
            {
                SerializeString(value.ToString(), builder);
            }
            else if (value is Enum)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is double || value is float)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    builder.Append("null");
                }
                else
                {
                    builder.Append(d.ToString("r", CultureInfo.InvariantCulture));
                }
            }
            else if (value is int || value is long || value is uint || value is ulong || value is short || value is ushort
                || value is byte || value is sbyte || value is decimal)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary<string, object>)
            {
                SerializeObjectMembers((IEnumerable<KeyValuePair<string, object>>)value, builder, depth);
            }
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
                foreach (DictionaryEntry entry in dict)
                {
                    members.Add(new KeyValuePair<string, object>(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value));
                }
                SerializeObjectMembers(members, builder, depth);
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    SerializeValue(item, builder, depth + 1);
                    first = false;
                }
                builder.Append(']');
            }
            else if (value is DateTime)
            {
                SerializeString(((DateTime)value).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture), builder);
            }
            else if (value is Guid)
            {
                SerializeString(((Guid)value).ToString("D"), builder);
            }
            else
            {
                // A plain object: its public instance fields and readable properties.
                List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
                Type type = value.GetType();
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    members.Add(new KeyValuePair<string, object>(field.Name, field.GetValue(value)));
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        members.Add(new KeyValuePair<string, object>(property.Name, property.GetValue(value, null)));
                    }
                }
                SerializeObjectMembers(members, builder, depth);
            }
        }

        private static void SerializeObjectMembers(IEnumerable<KeyValuePair<string, object>> members, StringBuilder builder, int depth)
        {
            builder.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, object> pair in members)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                SerializeString(pair.Key, builder);
                builder.Append(':');
                SerializeValue(pair.Value, builder, depth + 1);
                first = false;
            }
            builder.Append('}');
        }

        private static void SerializeString(string s, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
