/*
 * Accumulates trail making counts and timings as the caller reports touches and circle hits, then
 * adds them to the drawing summary and writes them as a stage log. Timing depends on call order.
 * RecordEnteredCorrectCircle sets the latest hit time, FirstCorrectCircle then anchors the run to
 * that time and clears the gap count, and FinalCorrectCircle freezes the completion time. All
 * times are read from Epoch.Time.
 */
using ACT.Drawing;
using LightJson;
using RALNOFEN.Utility;

namespace ACT.TrailMaking
{
    public class TrailMakingTaskSummaryData : DrawingTaskSummaryData
    {
        /// <summary>
        /// Taken when the object is created and passed to both stage logs as the task start time.
        /// </summary>
        private readonly double startTime = Epoch.Time;

        private int correct;
        private int errors;
        private int helps;
        private int resets;
        private int insideCircleSamples;
        private double betweenCirclesDistance;

        private double firstCorrectTime;
        private double latestCorrectTime;
        private double finalCorrectTime;
        private int intervals;
        private int letters;

        /// <summary>
        /// Set on each correct-circle entry and cleared on exit, so a second exit without a new
        /// entry adds no time.
        /// </summary>
        private bool insideCorrectCircle;
        private double insideCorrectCircleTime;

        /// <summary>
        /// Zero before the first correct circle. After the final one the span is fixed; until then
        /// it keeps growing with the clock. Example: first at 100 and final at 160 gives 60, no
        /// matter when it is read.
        /// </summary>
        public double TimeSinceFirstCorrectCircle =>
            firstCorrectTime == 0 ? 0 : (finalCorrectTime > 0 ? finalCorrectTime : Epoch.Time) - firstCorrectTime;

        public double TimeSinceLatestCorrectCircle => latestCorrectTime == 0 ? 0 : Epoch.Time - latestCorrectTime;

        /// <summary>
        /// Mean gap over the gaps counted since the first circle. Example: first at 100 and latest
        /// at 130, after 3 later hits, gives 10.
        /// </summary>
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
            // The first hit has no earlier one to measure a gap from, so only later hits each add
            // one gap.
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

        public void RecordExitedCorrectCircle(int x, int y)
        {
            if (insideCorrectCircle)
            {
                // Adds the time since the latest correct entry, which this exit closes.
                insideCorrectCircleTime += Epoch.Time - latestCorrectTime;
                insideCorrectCircle = false;
            }
        }

        public void IncrementCorrect() => correct++;

        public void IncrementError() => errors++;

        public void IncrementHelp() => helps++;

        public void IncrementReset() => resets++;

        public void FirstCorrectCircle()
        {
            // Uses the time set by the entry just recorded, so this must follow
            // RecordEnteredCorrectCircle. It also clears the gap count and finish time, so the run
            // is counted afresh from here.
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
                // A run counts as completed only once FinalCorrectCircle has been called.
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

        public void SaveIntermediateSummary()
        {
            // Writes the summary so far under its own stage name, without the stage settings. Each
            // call makes a new file.
            LogManager.LogStage("TrailMakingIntermediateSummary", startTime, new JsonObject { ["Summary"] = Summary });
        }
    }
}
