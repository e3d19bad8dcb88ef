/*
 * Collects a task's events in memory as JSON objects, each stamped with the time, and writes them
 * as one file on CloseFile. LogFirst names the file and adds the opening entry. Subclasses add
 * named events, and the pointer helpers here log down, drag and up positions. CloseFile always
 * empties the list, so the same log can be used for the next run.
 */
using System.IO;
using LightJson;
using RALNOFEN.Utility;

namespace ACT.Utility
{
    public abstract class TaskEventLog
    {
        private readonly string filePrefix;
        private JsonArray data = new JsonArray();
        private string filePath;

        protected TaskEventLog(string filePrefix) => this.filePrefix = filePrefix;

        protected void LogFirst(JsonObject first)
        {
            filePath = LogManager.GetBinaryFileWritePath(0, filePrefix, ".json");
            first["t"] = Epoch.Time;
            data.Add(first);
        }

        protected void LogEvent(string eventName, JsonObject values = null)
        {
            // The caller's object is stamped and stored as it is.
            JsonObject entry = values ?? new JsonObject();
            entry["t"] = Epoch.Time;
            entry["Event"] = eventName;
            data.Add(entry);
        }

        private void LogPoint(string eventName, int x, int y)
        {
            LogEvent(eventName, new JsonObject { ["x"] = x, ["y"] = y });
        }

        public void LogDown(int x, int y) => LogPoint("Down", x, y);

        public void LogDrag(int x, int y, double pressure)
        {
            LogEvent("Drag", new JsonObject { ["x"] = x, ["y"] = y, ["pressure"] = pressure });
        }

        public void LogUp(int x, int y) => LogPoint("Up", x, y);

        public void LogEnd() => LogEvent("End");

        public void CloseFile(bool save)
        {
            // Nothing is written when discarding, when LogFirst has not set a path, or when no
            // entries exist.
            if (save && filePath != null && data.Count > 0)
            {
                File.WriteAllText(filePath, new JsonObject { ["data"] = data }.ToString());
            }
            filePath = null;
            data = new JsonArray();
        }
    }
}
