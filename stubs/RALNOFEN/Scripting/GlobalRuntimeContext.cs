// Stand-in for the helper library's scripting runtime: a store of named values shared by the stages.
using System.Collections.Generic;
using LightJson;
using RALNOFEN.Parameters;

namespace RALNOFEN.Scripting
{
    public class GlobalRuntimeContext
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IEnumerable<string> Names => values.Keys;

        public object GetValue(string name) => values.GetValueOrDefault(name);

        public void SetValue(string name, object value)
        {
            values[name] = value;
        }

        public bool HasValue(string name) => values.ContainsKey(name);

        public JsonObject Serialize()
        {
            JsonObject json = new JsonObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                json[pair.Key] = PropertyGroups.ToJson(pair.Value);
            }
            return json;
        }
    }
}
