// Stand-in for the helper library's scripting runtime: a store of named values shared by the stages.
using System;
using System.Collections.Generic;
using System.Globalization;
using LightJson;

namespace RALNOFEN.Scripting
{
    public class GlobalRuntimeContext
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IEnumerable<string> Names => values.Keys;

        /// <summary>
        /// Null when the name was never set.
        /// </summary>
        public object GetValue(string name)
        {
            values.TryGetValue(name, out object value);
            return value;
        }

        public void SetValue(string name, object value)
        {
            values[name] = value;
        }

        public bool HasValue(string name)
        {
            return values.ContainsKey(name);
        }

        public JsonObject Serialize()
        {
            JsonObject json = new JsonObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                json[pair.Key] = ToJson(pair.Value);
            }
            return json;
        }

        private static JsonValue ToJson(object value)
        {
            switch (value)
            {
                case null: return JsonValue.Null;
                case JsonValue json: return json;
                case string text: return text;
                case bool flag: return flag;
                default:
                    return value is IConvertible
                        ? (JsonValue)Convert.ToDouble(value, CultureInfo.InvariantCulture)
                        : (JsonValue)value.ToString();
            }
        }
    }
}
