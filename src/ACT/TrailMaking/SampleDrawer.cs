using System;
using System.Collections.Generic;
using System.Linq;
using RALNOFEN.Drawing;
using RALNOFEN.Utility;
using UnityEngine;

namespace ACT.TrailMaking
{
    /// <summary>
    /// The demonstration pen: draws the trail through the first demoNodeCount circles (all for 0),
    /// one line every timeBetweenNodes ms, reporting each point through OnPointChanged. With
    /// demonstrateError it goes half way, to the nearest wrong circle and back, then on.
    /// </summary>
    public class SampleDrawer
    {
        private readonly DrawingImageClient client;
        private readonly double timeBetweenNodes;
        private readonly List<Vector2Int> points = new List<Vector2Int>();
        // For each line, the index after its last point
        private readonly List<int> lineEnds = new List<int>();
        private double startTime = 0;
        private int drawnCount = 0;

        public Action<int, int> OnPointChanged { get; set; }

        public SampleDrawer(DrawingImageClient client, CircleGrid grid, double timeBetweenNodes, int demoNodeCount, bool demonstrateError)
        {
            this.client = client;
            this.timeBetweenNodes = timeBetweenNodes;

            Circle[] circles = grid.Circles;
            int nodeCount = demoNodeCount > 0 ? Math.Min(demoNodeCount, circles.Length) : circles.Length;
            List<int> nodes = Enumerable.Range(0, nodeCount).ToList();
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
                // Each line starts where the last one ended
                int skip = i == 1 ? 0 : 1;
                BezierCurves.PlotLine(start.x, start.y, end.x, end.y, (x, y) =>
                {
                    if (skip-- <= 0)
                    {
                        points.Add(new Vector2Int(x, y));
                    }
                });
                lineEnds.Add(points.Count);
            }
        }

        private Vector2Int ToPixels(Vector2 position)
        {
            return new Vector2Int(Mathf.RoundToInt(position.x * client.ImageWidth), Mathf.RoundToInt(position.y * client.ImageHeight));
        }

        /// <returns>false once the whole demonstration is drawn</returns>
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

        // Starts again from the first node on the next Update
        public void Reset()
        {
            startTime = 0;
            drawnCount = 0;
        }
    }
}
