using System;
using System.Collections.Generic;
using System.IO;
using LightJson;
using LightJson.Serialization;
using RALNOFEN.IO;
using RALNOFEN.Parameters;
using RALNOFEN.Web;

namespace Serialization
{
    /// <summary>
    /// Parameter groups stored as JSON files in one folder of the data folder, one file per name,
    /// and known by name once read. Files downloaded from the server carry "Standard": true, which
    /// locks them against saves that are not forced.
    /// </summary>
    internal class GroupStore<T> where T : class, IPropertyGroup
    {
        private const string StandardKey = "Standard";
        private readonly string folder;
        private readonly Func<T, string> getName;
        private Dictionary<string, JsonObject> stored;
        private string storedRoot;

        public GroupStore(string folder, Func<T, string> getName)
        {
            this.folder = folder;
            this.getName = getName;
        }

        public static string FileName(string name) => FilePath.SanitizeForFilename(name, '_', "Unnamed") + ".json";

        /// <summary>
        /// The stored JSON by name, read from the folder on first use (and when the data folder
        /// changes) and by DeserializeAll.
        /// </summary>
        public Dictionary<string, JsonObject> Stored
        {
            get
            {
                if (stored == null || storedRoot != DataManagement.DataRoot)
                {
                    DeserializeAll();
                }
                return stored;
            }
        }

        public void DeserializeAll()
        {
            stored = new Dictionary<string, JsonObject>();
            storedRoot = DataManagement.DataRoot;
            foreach (string path in Directory.GetFiles(DataManagement.PathForDataFile(folder, ""), "*.json"))
            {
                JsonObject json = JsonReader.Parse(File.ReadAllText(path)).AsJsonObject;
                stored[getName(PropertyGroups.Deserialize<T>(json))] = json;
            }
        }

        /// <summary>
        /// A fresh copy of the stored group, or null when there is none.
        /// </summary>
        public T Get(string name) => name != null && Stored.TryGetValue(name, out JsonObject json) ? PropertyGroups.Deserialize<T>(json) : null;

        public SaveDataResult Save(T group, bool force)
        {
            string name = getName(group);
            Stored.TryGetValue(name, out JsonObject old);
            bool standard = old != null && old[StandardKey].AsBoolean;
            if (old != null && !force)
            {
                return standard ? SaveDataResult.OverwriteLocked : SaveDataResult.OverwriteQuery;
            }

            JsonObject json = PropertyGroups.Serialize(group);
            if (standard)
            {
                json[StandardKey] = true;
            }
            File.WriteAllText(DataManagement.PathForDataFile(folder, FileName(name)), json.ToString(true));
            stored[name] = json;
            return old == null ? SaveDataResult.SavedNew : SaveDataResult.Overwritten;
        }

        /// <summary>
        /// True when the group differs from the stored one, or none is stored.
        /// </summary>
        public bool HasUnsavedChanges(T group)
        {
            T old = Get(getName(group));
            return old == null || PropertyGroups.Serialize(old).ToString() != PropertyGroups.Serialize(group).ToString();
        }

        /// <summary>
        /// Copies the named files from the server's folder, marked standard, then reports success,
        /// or an error naming the files the server lacks. DeserializeAll makes them known.
        /// </summary>
        public void Download(IEnumerable<string> fileNames, Action onSuccess, Action<int, string> onError)
        {
            List<string> missing = new List<string>();
            foreach (string fileName in fileNames)
            {
                string source = Path.Combine(ServerFolder.Path, folder, fileName);
                if (!File.Exists(source))
                {
                    missing.Add(fileName);
                    continue;
                }
                JsonObject json = JsonReader.Parse(File.ReadAllText(source)).AsJsonObject;
                json[StandardKey] = true;
                File.WriteAllText(DataManagement.PathForDataFile(folder, fileName), json.ToString(true));
            }

            if (missing.Count > 0)
            {
                onError(404, "Not found on the server: " + string.Join(", ", missing));
            }
            else
            {
                onSuccess();
            }
        }
    }
}
