using ACT.Drawing;
using LightJson;
using RALNOFEN.Utility;

namespace ACT.TrailMaking
{
    /// <summary>
    /// The drawing statistics of a trail making task plus its circles (times in ms). A restart keeps
    /// the counts; the timing starts again at the new first circle.
    /// </summary>
    public class TrailMakingTaskSummaryData : DrawingTaskSummaryData
    {
        private readonly double startTime = Epoch.Time;

        private int correct = 0;
        private int errors = 0;
        private int helps = 0;
        private int resets = 0;
        private int insideCircleSamples = 0;
        private double betweenCirclesDistance = 0;

        private double firstCorrectTime = 0;
        private double latestCorrectTime = 0;
        private double finalCorrectTime = 0;
        private int intervals = 0;
        private int letters = 0;

        private bool insideCorrectCircle = false;
        private double insideCorrectCircleTime = 0;

        public double TimeSinceFirstCorrectCircle =>
            firstCorrectTime == 0 ? 0 : (finalCorrectTime > 0 ? finalCorrectTime : Epoch.Time) - firstCorrectTime;

        public double TimeSinceLatestCorrectCircle => latestCorrectTime == 0 ? 0 : Epoch.Time - latestCorrectTime;

        public double AverageTimeBetweenCorrectCircles =>
            intervals == 0 ? 0 : (latestCorrectTime - firstCorrectTime) / intervals;

        public void RecordRawStats(int x, int y, double pressure, bool isInsideACircle)
        {
            RecordRawStats(x, y, pressure);
            if (isInsideACircle)
            {
                insideCircleSamples++;
            }
        }

        public void AppendBetweenCirclesDistanceTraveled(float pixels) => betweenCirclesDistance += pixels;

        public void RecordEnteredCorrectCircle(int x, int y, bool isLetter)
        {
            if (latestCorrectTime > 0)
            {
                intervals++;
            }
            if (isLetter)
            {
                letters++;
            }
            latestCorrectTime = Epoch.Time;
            insideCorrectCircle = true;
        }

        // Called for every point drawn outside the circles: only the first after an entry counts.
        public void RecordExitedCorrectCircle(int x, int y)
        {
            if (insideCorrectCircle)
            {
                insideCorrectCircleTime += Epoch.Time - latestCorrectTime;
                insideCorrectCircle = false;
            }
        }

        public void IncrementCorrect() => correct++;

        public void IncrementError() => errors++;

        public void IncrementHelp() => helps++;

        public void IncrementReset() => resets++;

        // Called right after the first circle's entry
        public void FirstCorrectCircle()
        {
            firstCorrectTime = latestCorrectTime;
            finalCorrectTime = 0;
            intervals = 0;
        }

        public void FinalCorrectCircle() => finalCorrectTime = Epoch.Time;

        public override JsonObject Summary
        {
            get
            {
                JsonObject summary = base.Summary;
                summary["Correct"] = correct;
                summary["CorrectLetters"] = letters;
                summary["Errors"] = errors;
                summary["Helps"] = helps;
                summary["Resets"] = resets;
                summary["Completed"] = finalCorrectTime > 0;
                summary["CompletionTime"] = TimeSinceFirstCorrectCircle;
                summary["MeanTimeBetweenCircles"] = AverageTimeBetweenCorrectCircles;
                summary["TimeInCorrectCircles"] = insideCorrectCircleTime;
                summary["BetweenCirclesDistance"] = betweenCirclesDistance;
                summary["InsideCircleSamples"] = insideCircleSamples;
                return summary;
            }
        }

        public void Log(JsonObject stageSerialized)
        {
            LogManager.LogStage("TrailMakingTask", startTime,
                new JsonObject { ["StageInfo"] = stageSerialized, ["Summary"] = Summary });
        }

        // The summary so far, when the task stops on errors but may still be finished
        public void SaveIntermediateSummary()
        {
            LogManager.LogStage("TrailMakingIntermediateSummary", startTime, new JsonObject { ["Summary"] = Summary });
        }
    }
}
