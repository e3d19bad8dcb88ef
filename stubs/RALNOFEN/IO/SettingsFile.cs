// Stand-in for the helper library: device settings kept in <data folder>/Settings.json.
using System.IO;
using LightJson;

namespace RALNOFEN.IO
{
    internal static class SettingsFile
    {
        private static string FilePath => DataManagement.PathForDataFile("", "Settings.json");

        private static JsonObject Read() => File.Exists(FilePath) ? JsonValue.Parse(File.ReadAllText(FilePath)).AsJsonObject : new JsonObject();

        public static bool GetBool(string key) => Read()[key].AsBoolean;

        public static void SetBool(string key, bool value)
        {
            JsonObject settings = Read();
            settings[key] = value;
            File.WriteAllText(FilePath, settings.ToString(true));
        }
    }
}
