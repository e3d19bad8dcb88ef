using System;
using LightJson;
using RALNOFEN.Utility;
using UnityEngine;

namespace ACT.Drawing
{
    /// <summary>
    /// Statistics of one drawing: touches, lifts, pauses (the pen held still for PauseTime ms or
    /// more) and the raw pointer samples of the strokes with their pressure.
    /// </summary>
    public class DrawingTaskSummaryData
    {
        public const double PauseTime = 250;

        private int touches = 0;
        private int lifts = 0;
        private int pauses = 0;
        private double pauseDuration = 0;
        private double lastMoveTime = 0;

        private bool inStroke = false;
        private Vector2Int lastPoint;
        private double strokeStartTime = 0;
        private double strokeDuration = 0;
        private double distance = 0;
        private int samples = 0;
        private int pressureSamples = 0;
        private double pressureSum = 0;
        private double maxPressure = 0;

        public void InitPause(int x, int y) => lastMoveTime = Epoch.Time;

        public void RecordTouch() => touches++;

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

        public void RecordRawStats(int x, int y, double pressure)
        {
            var point = new Vector2Int(x, y);
            if (inStroke)
            {
                distance += Vector2Int.Distance(lastPoint, point);
            }
            lastPoint = point;
            samples++;

            // Mouse input has no pressure
            if (pressure > 0)
            {
                pressureSamples++;
                pressureSum += pressure;
                maxPressure = Math.Max(maxPressure, pressure);
            }
        }

        public void ResetRawStats()
        {
            if (inStroke)
            {
                strokeDuration += Epoch.Time - strokeStartTime;
            }
            inStroke = false;
        }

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
