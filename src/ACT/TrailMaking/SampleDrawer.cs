/*
 * Animates a demonstration trail across a circle grid on a drawing image. The constructor picks
 * the sequence of circles, optionally with a detour to a wrong circle and back. It rasterizes all
 * connecting lines into one point list and records where each line ends. Update draws the points
 * that are due, one line per timeBetweenNodes of elapsed time, and reports each point through
 * OnPointChanged. Reset restarts the animation from the first point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALNOFEN.Drawing;
using RALNOFEN.Utility;
using UnityEngine;

namespace ACT.TrailMaking
{
    public class SampleDrawer
    {
        private readonly DrawingImageClient client;
        private readonly double timeBetweenNodes;
        private readonly List<Vector2Int> points = new List<Vector2Int>();
        private readonly List<int> lineEnds = new List<int>();
        private double startTime;
        private int drawnCount;

        public Action<int, int> OnPointChanged { get; set; }

        public SampleDrawer(DrawingImageClient client, CircleGrid grid, double timeBetweenNodes, int demoNodeCount, bool demonstrateError)
        {
            this.client = client;
            this.timeBetweenNodes = timeBetweenNodes;

            Circle[] circles = grid.Circles;
            // A demoNodeCount of 0 or less means all circles; larger values are capped at the
            // circle count.
            int nodeCount = demoNodeCount > 0 ? Math.Min(demoNodeCount, circles.Length) : circles.Length;
            List<int> nodes = Enumerable.Range(0, nodeCount).ToList();
            // "from" is the node just before the midpoint, and "wrong" is the circle nearest to
            // it, excluding itself and the next node. The path goes to wrong and back to from
            // before it continues. For example, 4 nodes give from = 1 and the sequence 0, 1,
            // wrong, 1, 2, 3.
            if (demonstrateError && nodeCount >= 2 && circles.Length >= 3)
            {
                int from = nodeCount / 2 - 1;
                int wrong = Enumerable.Range(0, circles.Length).Where(i => i != from && i != from + 1)
                    .OrderBy(i => (circles[i].position - circles[from].position).magnitude).First();
                nodes.InsertRange(from + 1, new[] { wrong, from });
            }

            for (int i = 1; i < nodes.Count; i++)
            {
                Vector2Int start = ToPixels(circles[nodes[i - 1]].position);
                Vector2Int end = ToPixels(circles[nodes[i]].position);
                // Drops the first plotted point of every line after the first; if PlotLine starts
                // at the start point, this avoids repeating the previous line's end.
                int skip = i == 1 ? 0 : 1;
                BezierCurves.PlotLine(start.x, start.y, end.x, end.y, (x, y) =>
                {
                    if (skip-- <= 0)
                    {
                        points.Add(new Vector2Int(x, y));
                    }
                });
                // lineEnds[k] is the point count after line k, so line k covers points
                // lineEnds[k-1] up to lineEnds[k].
                lineEnds.Add(points.Count);
            }
        }

        private Vector2Int ToPixels(Vector2 position)
        {
            return new Vector2Int(Mathf.RoundToInt(position.x * client.ImageWidth), Mathf.RoundToInt(position.y * client.ImageHeight));
        }

        public bool Update()
        {
            if (startTime == 0)
            {
                startTime = Epoch.Time;
            }

            double lines = timeBetweenNodes > 0 ? (Epoch.Time - startTime) / timeBetweenNodes : lineEnds.Count;
            int line = (int)lines;
            int target = points.Count;
            if (line < lineEnds.Count)
            {
                int lineStart = line == 0 ? 0 : lineEnds[line - 1];
                target = lineStart + (int)((lines - line) * (lineEnds[line] - lineStart));
            }

            for (; drawnCount < target; drawnCount++)
            {
                Vector2Int point = points[drawnCount];
                client.DrawOnImage(point.x, point.y);
                OnPointChanged?.Invoke(point.x, point.y);
            }
            return drawnCount < points.Count;
        }

        /// <summary>
        /// Only restarts the timer and the point counter; earlier drawing stays on the image, and
        /// the points are drawn again from the first one.
        /// </summary>
        public void Reset()
        {
            startTime = 0;
            drawnCount = 0;
        }
    }
}
