/*
 * Writes drawing-stage events to a TaskEventLog named "DrawingEvents": the serialized stage
 * settings first, through LogFirst, then named Clear and Submit events.
 */
using ACT.Utility;
using LightJson;

namespace ACT.Drawing
{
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
