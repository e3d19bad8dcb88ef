/*
 * Caches each stored group's JSON under its name, read from every .json file in one folder under
 * the data root and reloaded whenever that root changes. Get deserializes a fresh object from the
 * cached JSON on every call, so callers never share an instance with the cache. Save checks the
 * cache to choose between writing and refusing, then writes the file and updates the cache
 * together. Download only writes files, so the cache sees them after the next reload.
 */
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
    // One JSON file per name in a data folder; downloaded files carry "Standard": true, which locks
    // them against unforced saves.
    internal class GroupStore<T> where T : class, IPropertyGroup
    {
        private const string StandardKey = "Standard";
        private readonly string folder;
        private readonly Func<T, string> getName;
        /// <summary>
        /// Null until the first read; together with storedRoot it tells Stored when to reload.
        /// </summary>
        private Dictionary<string, JsonObject> stored;
        private string storedRoot;

        public GroupStore(string folder, Func<T, string> getName)
        {
            this.folder = folder;
            this.getName = getName;
        }

        /// <summary>
        /// The file name depends only on the group's name, so a save under an existing name writes
        /// over that name's file.
        /// </summary>
        public static string FileName(string name) => FilePath.SanitizeForFilename(name, '_', "Unnamed") + ".json";

        // Read on first use, when the data folder changes, and by DeserializeAll.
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
            // Keys come from each file's deserialized name, not from its file name; if two files
            // hold the same name, the one listed later replaces the earlier in the cache.
            stored = new Dictionary<string, JsonObject>();
            storedRoot = DataManagement.DataRoot;
            foreach (string path in Directory.GetFiles(DataManagement.PathForDataFile(folder, ""), "*.json"))
            {
                JsonObject json = Read(path);
                stored[getName(PropertyGroups.Deserialize<T>(json))] = json;
            }
        }

        private static JsonObject Read(string path) => JsonReader.Parse(File.ReadAllText(path)).AsJsonObject;

        private void Write(string fileName, JsonObject json) =>
            File.WriteAllText(DataManagement.PathForDataFile(folder, fileName), json.ToString(true));

        public T Get(string name) => name != null && Stored.TryGetValue(name, out JsonObject json) ? PropertyGroups.Deserialize<T>(json) : null;

        public SaveDataResult Save(T group, bool force)
        {
            string name = getName(group);
            // Reading Stored here also loads the cache when needed, so the later stored[name]
            // assignment has a dictionary.
            Stored.TryGetValue(name, out JsonObject old);
            bool standard = old != null && old[StandardKey].AsBoolean;
            if (old != null && !force)
            {
                // Cases: no entry is written and gives SavedNew; an entry without force writes
                // nothing and gives OverwriteLocked if standard, else OverwriteQuery; an entry
                // with force is written and gives Overwritten.
                return standard ? SaveDataResult.OverwriteLocked : SaveDataResult.OverwriteQuery;
            }

            JsonObject json = PropertyGroups.Serialize(group);
            // Re-adds the mark so that a forced save over a standard item stays locked against
            // later unforced saves.
            if (standard)
            {
                json[StandardKey] = true;
            }
            Write(FileName(name), json);
            stored[name] = json;
            return old == null ? SaveDataResult.SavedNew : SaveDataResult.Overwritten;
        }

        public bool HasUnsavedChanges(T group)
        {
            T old = Get(getName(group));
            // Both sides go through Serialize before their compact text is compared, so the stored
            // copy is compared in the same form as the edited one; a name not yet stored always
            // counts as unsaved.
            return old == null || PropertyGroups.Serialize(old).ToString() != PropertyGroups.Serialize(group).ToString();
        }

        // Copies the named files from the server, marked standard; DeserializeAll makes them known.
        public void Download(IEnumerable<string> fileNames, Action onSuccess, Action<int, string> onError)
        {
            List<string> missing = new List<string>();
            foreach (string fileName in fileNames)
            {
                // The given name is used unchanged as the file name on both sides, so callers pass
                // already sanitized names, as the GetSanitized…Filename methods produce.
                string source = Path.Combine(ServerFolder.Path, folder, fileName);
                if (!File.Exists(source))
                {
                    missing.Add(fileName);
                    continue;
                }
                JsonObject json = Read(source);
                json[StandardKey] = true;
                // This writes over any local file of that name without the lock check that Save
                // applies.
                Write(fileName, json);
            }

            if (missing.Count > 0)
            {
                // Files that were found have already been written when this error is reported, so
                // a partial download leaves them on disk.
                onError(404, "Not found on the server: " + string.Join(", ", missing));
            }
            else
            {
                onSuccess();
            }
        }
    }
}
