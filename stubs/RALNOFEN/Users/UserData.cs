// Stand-in for the helper library: one user's values, kept in <data folder>/Users/<name>.json.
using System.IO;
using LightJson;

namespace RALNOFEN.Users
{
    public class UserData
    {
        private JsonObject data = new JsonObject();

        public string UserName { get; }

        public string FilePath => Path.Combine(PlayerData.UsersFolder, UserName + ".json");

        public UserData(string userName)
        {
            UserName = userName;
        }

        public void Deserialize()
        {
            data = File.Exists(FilePath) ? JsonValue.Parse(File.ReadAllText(FilePath)).AsJsonObject : new JsonObject();
        }

        public void Serialize() => File.WriteAllText(FilePath, data.ToString(true));

        public void SetJsonValue(string key, JsonValue value) => data[key] = value;

        public string GetString(string key, string defaultValue = "") =>
            data[key].IsString ? data[key].AsString : defaultValue;

        public bool GetBool(string key, bool defaultValue = false) =>
            data[key].IsBoolean ? data[key].AsBoolean : defaultValue;

        public int GetInt(string key, int defaultValue = 0) =>
            data[key].IsNumber ? data[key].AsInteger : defaultValue;

        public void SetBool(string key, bool value) => data[key] = value;
    }
}
