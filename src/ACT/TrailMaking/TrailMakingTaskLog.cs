/*
 * Records one trail making run as a list of timestamped events. LogStart must come first: it sets
 * the output file path, and without it CloseFile writes nothing. Circle entries and exits carry
 * the label and pixel position, and the four outcome markers carry only their name and time.
 */
using ACT.Utility;
using LightJson;

namespace ACT.TrailMaking
{
    public class TrailMakingTaskLog : TaskEventLog
    {
        public TrailMakingTaskLog() : base("TrailMakingEvents")
        {
        }

        public void LogStart(JsonObject stageSerialized, JsonObject circleInfo)
        {
            LogFirst(new JsonObject { ["StageInfo"] = stageSerialized, ["CircleInfo"] = circleInfo });
        }

        public void LogEnterCircle(string label, int x, int y, bool isCorrect)
        {
            LogEvent("EnterCircle", new JsonObject { ["label"] = label, ["x"] = x, ["y"] = y, ["correct"] = isCorrect });
        }

        public void LogExitCircle(string label, int x, int y)
        {
            LogEvent("ExitCircle", new JsonObject { ["label"] = label, ["x"] = x, ["y"] = y });
        }

        public void LogErrorHelp() => LogEvent("ErrorHelp");

        public void LogRestart() => LogEvent("Restart");

        public void LogTimeUp() => LogEvent("TimeUp");

        public void LogTooManyErrors() => LogEvent("TooManyErrors");
    }
}
