// Stand-in for the SimpleJson library (namespace SimpleJson: JsonObject, JsonArray, SimpleJson): real JSON reading and writing, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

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
    /// bool and null; writes them (and lists, dictionaries, numbers, plain objects) back. The
    /// reading and writing are System.Text.Json's.
    /// </summary>
    public static class SimpleJson
    {
        private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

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
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    obj = FromElement(document.RootElement);
                }
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static object FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated key keeps the last value.
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonArray arr = new JsonArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        arr.Add(FromElement(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? (object)l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// SimpleJson returns null when it cannot serialize a value. This stub never returns null:
        /// nesting deeper than 256 levels throws a SerializationException instead.
        /// </summary>
        public static string SerializeObject(object json)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, WriterOptions))
                {
                    WriteValue(writer, json, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, int depth)
        {
            if (depth > 256)
            {
                throw new SerializationException("JSON nesting too deep (a cycle?)");
            }
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string || value is char || value is Guid)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is Enum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is double || value is float)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    writer.WriteNullValue();
                }
                else
                {
                    writer.WriteNumberValue(d);
                }
            }
            else if (value is ulong)
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (value is decimal)
            {
                writer.WriteNumberValue((decimal)value);
            }
            else if (value is int || value is long || value is uint || value is short || value is ushort || value is byte || value is sbyte)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                writer.WriteStringValue(((DateTime)value).ToUniversalTime());
            }
            else if (value is IDictionary<string, object>)
            {
                WriteMembers(writer, (IEnumerable<KeyValuePair<string, object>>)value, depth);
            }
            else if (value is IDictionary)
            {
                List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    members.Add(new KeyValuePair<string, object>(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value));
                }
                WriteMembers(writer, members, depth);
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(writer, item, depth + 1);
                }
                writer.WriteEndArray();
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
                WriteMembers(writer, members, depth);
            }
        }

        private static void WriteMembers(Utf8JsonWriter writer, IEnumerable<KeyValuePair<string, object>> members, int depth)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> pair in members)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(writer, pair.Value, depth + 1);
            }
            writer.WriteEndObject();
        }
    }
}
