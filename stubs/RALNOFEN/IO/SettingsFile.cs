// Stand-in for the helper library: device settings kept in <data folder>/Settings.json.
using System.IO;
using LightJson;

namespace RALNOFEN.IO
{
    internal static class SettingsFile
    {
        private static string FilePath => DataManagement.PathForDataFile("", "Settings.json");

        public static bool GetBool(string key)
        {
            return File.Exists(FilePath) && JsonValue.Parse(File.ReadAllText(FilePath))[key].AsBoolean;
        }

        public static void SetBool(string key, bool value)
        {
            JsonObject settings = File.Exists(FilePath)
                ? JsonValue.Parse(File.ReadAllText(FilePath)).AsJsonObject
                : new JsonObject();
            settings[key] = value;
            File.WriteAllText(FilePath, settings.ToString(true));
        }
    }
}
