// Stand-in for the JSON library: JSON objects and arrays.
using System.Collections;
using System.Collections.Generic;
using LightJson.Serialization;

namespace LightJson
{
    public sealed class JsonObject : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        private readonly Dictionary<string, JsonValue> properties = new Dictionary<string, JsonValue>();

        public JsonValue this[string key]
        {
            get => properties.TryGetValue(key, out JsonValue value) ? value : JsonValue.Null;
            set => properties[key] = value;
        }

        public bool ContainsKey(string key) => properties.ContainsKey(key);
        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() => properties.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => JsonWriter.Serialize(this, false);
        public string ToString(bool pretty) => JsonWriter.Serialize(this, pretty);
    }

    public sealed class JsonArray : IEnumerable<JsonValue>
    {
        private readonly List<JsonValue> items = new List<JsonValue>();

        public int Count => items.Count;
        public JsonValue this[int index] => index >= 0 && index < items.Count ? items[index] : JsonValue.Null;

        public JsonArray Add(JsonValue value)
        {
            items.Add(value);
            return this;
        }

        public void Clear() => items.Clear();
        public IEnumerator<JsonValue> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => JsonWriter.Serialize(this, false);
        public string ToString(bool pretty) => JsonWriter.Serialize(this, pretty);
    }
}
