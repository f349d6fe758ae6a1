// Stand-in for LitJson (the LitJSON library): only the members the game calls, handing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public class JsonData : IDictionary
    {
        private enum Kind
        {
            None,
            Object,
            Array,
            String,
            Int,
            Long,
            Double,
            Boolean
        }

        private Kind kind;
        private object value;
        private OrderedDictionary properties;
        private List<JsonData> items;

        public JsonData()
        {
        }

        private JsonData(Kind kind, object value)
        {
            this.kind = kind;
            this.value = value;
        }

        public bool IsObject
        {
            get { return kind == Kind.Object; }
        }

        /// <summary>
        /// On an uninitialized instance, Count turns it into an empty array and gives 0 here,
        /// whereas LitJSON throws InvalidOperationException because the instance has to be
        /// initialized first.
        /// </summary>
        public int Count
        {
            get
            {
                if (kind == Kind.Object)
                {
                    return properties.Count;
                }
                return List().Count;
            }
        }

        public JsonData this[string name]
        {
            get
            {
                OrderedDictionary dictionary = Object();
                if (!dictionary.Contains(name))
                {
                    throw new KeyNotFoundException("The given key '" + name + "' was not present in the JsonData object.");
                }
                return (JsonData)dictionary[name];
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (kind == Kind.Object)
                {
                    return (JsonData)properties[index];
                }
                return List()[index];
            }
        }

        public int Add(object value)
        {
            List<JsonData> list = List();
            list.Add(ToJsonData(value));
            return list.Count - 1;
        }

        public void Clear()
        {
            if (kind == Kind.Object)
            {
                properties.Clear();
            }
            else if (kind == Kind.Array)
            {
                items.Clear();
            }
        }

        public string ToJson()
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
            {
                WriteTo(writer, this);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public override string ToString()
        {
            switch (kind)
            {
                case Kind.Object:
                    return "JsonData object";
                case Kind.Array:
                    return "JsonData array";
                case Kind.String:
                    return (string)value;
                case Kind.Int:
                    return ((int)value).ToString(CultureInfo.InvariantCulture);
                case Kind.Long:
                    return ((long)value).ToString(CultureInfo.InvariantCulture);
                case Kind.Double:
                    return ((double)value).ToString(CultureInfo.InvariantCulture);
                case Kind.Boolean:
                    return ((bool)value).ToString();
                default:
                    return "Uninitialized JsonData";
            }
        }

        internal static JsonData FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    OrderedDictionary dictionary = obj.Object();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = new JsonData();
                    List<JsonData> list = array.List();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JsonData(Kind.String, element.GetString());
                case JsonValueKind.Number:
                    // Like LitJSON: int if it fits, else long, else double.
                    string raw = element.GetRawText();
                    int intValue;
                    long longValue;
                    if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
                    {
                        if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                        {
                            return new JsonData(Kind.Int, intValue);
                        }
                        if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
                        {
                            return new JsonData(Kind.Long, longValue);
                        }
                    }
                    return new JsonData(Kind.Double, element.GetDouble());
                case JsonValueKind.True:
                    return new JsonData(Kind.Boolean, true);
                case JsonValueKind.False:
                    return new JsonData(Kind.Boolean, false);
                default:
                    return null;
            }
        }

        private static void WriteTo(Utf8JsonWriter writer, JsonData data)
        {
            if (data == null)
            {
                writer.WriteNullValue();
                return;
            }
            switch (data.kind)
            {
                case Kind.Object:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in data.properties)
                    {
                        writer.WritePropertyName((string)entry.Key);
                        WriteTo(writer, (JsonData)entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case Kind.Array:
                    writer.WriteStartArray();
                    foreach (JsonData item in data.items)
                    {
                        WriteTo(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case Kind.String:
                    writer.WriteStringValue((string)data.value);
                    break;
                case Kind.Int:
                    writer.WriteNumberValue((int)data.value);
                    break;
                case Kind.Long:
                    writer.WriteNumberValue((long)data.value);
                    break;
                case Kind.Double:
                    writer.WriteNumberValue((double)data.value);
                    break;
                case Kind.Boolean:
                    writer.WriteBooleanValue((bool)data.value);
                    break;
            }
        }

        private static JsonData ToJsonData(object value)
        {
            if (value == null || value is JsonData)
            {
                return (JsonData)value;
            }
            if (value is string)
            {
                return new JsonData(Kind.String, value);
            }
            if (value is int)
            {
                return new JsonData(Kind.Int, value);
            }
            if (value is long)
            {
                return new JsonData(Kind.Long, value);
            }
            if (value is double)
            {
                return new JsonData(Kind.Double, value);
            }
            if (value is bool)
            {
                return new JsonData(Kind.Boolean, value);
            }
            throw new ArgumentException("Unable to wrap " + value.GetType() + " with JsonData");
        }

        // An uninitialized JsonData becomes an object or an array on first use, like LitJSON.
        private OrderedDictionary Object()
        {
            if (kind == Kind.None)
            {
                kind = Kind.Object;
                properties = new OrderedDictionary();
            }
            if (kind != Kind.Object)
            {
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
            return properties;
        }

        private List<JsonData> List()
        {
            if (kind == Kind.None)
            {
                kind = Kind.Array;
                items = new List<JsonData>();
            }
            if (kind != Kind.Array)
            {
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
            return items;
        }

        private ICollection Collection()
        {
            if (kind == Kind.Object)
            {
                return properties;
            }
            return List();
        }

        object IDictionary.this[object key]
        {
            get { return Object()[key]; }
            // A key that is not a string fails here with InvalidCastException from the cast,
            // whereas LitJSON checks the key first and throws ArgumentException.
            set { Object()[(string)key] = ToJsonData(value); }
        }

        ICollection IDictionary.Keys
        {
            get { return Object().Keys; }
        }

        ICollection IDictionary.Values
        {
            get { return Object().Values; }
        }

        bool IDictionary.IsFixedSize
        {
            get { return false; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        void IDictionary.Add(object key, object value)
        {
            Object().Add((string)key, ToJsonData(value));
        }

        bool IDictionary.Contains(object key)
        {
            return Object().Contains(key);
        }

        void IDictionary.Remove(object key)
        {
            Object().Remove(key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return Object().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Collection().GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            Collection().CopyTo(array, index);
        }
    }

    public class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
            // Comments and trailing commas are accepted, but single-quoted strings, which
            // LitJSON's reader allows by default, fail to parse with System.Text.Json.
            using (JsonDocument document = JsonDocument.Parse(json, options))
            {
                return JsonData.FromElement(document.RootElement);
            }
        }
    }
}
