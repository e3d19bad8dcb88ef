// Stand-in for the helper library: paths and file writing in the data folder.
using System;
using System.IO;
using System.Linq;
using LightJson;
using UnityEngine;

namespace RALNOFEN.IO
{
    public static class DataManagement
    {
        public static string DataRoot => Application.persistentDataPath;

        public static string PathForDataFile(string dataDir, string fileName, bool create = true)
        {
            string folder = Path.Combine(DataRoot, dataDir);
            if (create)
            {
                Directory.CreateDirectory(folder);
            }
            return Path.Combine(folder, fileName);
        }
    }

    public static class FileWriter
    {
        public static bool WriteJson(string path, Func<JsonObject> build)
        {
            try
            {
                File.WriteAllText(path, build().ToString(true));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to write {path}: {e.Message}");
                return false;
            }
        }
    }

    public static class FilePath
    {
        private const string InvalidCharacters = "\\/:*?\"<>|";

        // A name with nothing usable left gives fallback.
        public static string SanitizeForFilename(string name, char replacement, string fallback)
        {
            string result = new string((name ?? "").Select(c => c < ' ' || InvalidCharacters.IndexOf(c) >= 0 ? replacement : c).ToArray()).Trim();
            return result.Trim('.', ' ', replacement).Length == 0 ? fallback : result;
        }
    }
}
