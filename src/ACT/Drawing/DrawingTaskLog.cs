using ACT.Utility;
using LightJson;

namespace ACT.Drawing
{
    /// <summary>
    /// The per-event log of a copy or freehand drawing stage.
    /// </summary>
    public class DrawingTaskLog : TaskEventLog
    {
        public DrawingTaskLog() : base("DrawingEvents")
        {
        }

        public void LogStart(JsonObject stageSerialized)
        {
            LogFirst(new JsonObject { ["StageInfo"] = stageSerialized });
        }

        public void LogClear() => LogEvent("Clear");

        public void LogSubmit() => LogEvent("Submit");
    }
}
