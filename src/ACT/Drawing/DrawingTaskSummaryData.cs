/*
 * Accumulates statistics for one drawing from pointer callbacks and reports them as one JSON
 * object. Pause tracking and stroke tracking are kept apart. InitPause and RecordPause measure the
 * gaps between moves. InitRawStats, RecordRawStats and ResetRawStats bracket each stroke to add up
 * its path length, duration and pressure.
 */
using System;
using LightJson;
using RALNOFEN.Utility;
using UnityEngine;

namespace ACT.Drawing
{
    public class DrawingTaskSummaryData
    {
        /// <summary>
        /// Compared against differences of Epoch.Time; a gap between moves at least this long
        /// counts as a pause.
        /// </summary>
        public const double PauseTime = 250;

        private int touches;
        private int lifts;
        private int pauses;
        private double pauseDuration;
        private double lastMoveTime;

        private bool inStroke;
        private Vector2Int lastPoint;
        private double strokeStartTime;
        private double strokeDuration;
        private double distance;
        private int samples;
        private int pressureSamples;
        private double pressureSum;
        private double maxPressure;

        public void InitPause(int x, int y) => lastMoveTime = Epoch.Time;

        public void RecordTouch() => touches++;

        /// <summary>
        /// For example, moves at times 1000 and 1400 make a gap of 400, which adds one pause and
        /// 400 to pauseDuration; a gap of 100 only moves lastMoveTime forward.
        /// </summary>
        public void RecordPause(int x, int y)
        {
            if (Epoch.Time - lastMoveTime >= PauseTime)
            {
                pauses++;
                pauseDuration += Epoch.Time - lastMoveTime;
            }
            lastMoveTime = Epoch.Time;
        }

        public void RecordLift() => lifts++;

        public void InitRawStats(int x, int y)
        {
            inStroke = true;
            lastPoint = new Vector2Int(x, y);
            strokeStartTime = Epoch.Time;
        }

        /// <summary>
        /// Distance is added only while a stroke is open, measured from the previous point. Samples
        /// with zero pressure still count in Samples but not in the pressure figures.
        /// </summary>
        public void RecordRawStats(int x, int y, double pressure)
        {
            var point = new Vector2Int(x, y);
            if (inStroke)
            {
                distance += Vector2Int.Distance(lastPoint, point);
            }
            lastPoint = point;
            samples++;

            if (pressure > 0)
            {
                pressureSamples++;
                pressureSum += pressure;
                maxPressure = Math.Max(maxPressure, pressure);
            }
        }

        /// <summary>
        /// Adds the stroke's elapsed time once; a second call before the next InitRawStats adds
        /// nothing.
        /// </summary>
        public void ResetRawStats()
        {
            if (inStroke)
            {
                strokeDuration += Epoch.Time - strokeStartTime;
            }
            inStroke = false;
        }

        /// <summary>
        /// MeanPressure averages only the positive-pressure samples and is 0 when there were none.
        /// </summary>
        public virtual JsonObject Summary => new JsonObject
        {
            ["Touches"] = touches,
            ["Lifts"] = lifts,
            ["Pauses"] = pauses,
            ["PauseTime"] = pauseDuration,
            ["Samples"] = samples,
            ["Distance"] = distance,
            ["StrokeTime"] = strokeDuration,
            ["MeanPressure"] = pressureSamples > 0 ? pressureSum / pressureSamples : 0,
            ["MaxPressure"] = maxPressure
        };
    }
}
