/*
 * Holds the circle layouts for the trail-making stages. Four built-in grids are stored as text: a
 * label, the space-separated circle labels, and the portrait x and y coordinates in pairs.
 * GetCircleGridByLabel parses one of them into Circle values. FixCircleGridOrientation transposes
 * the layout on landscape screens, and Rescaled with ModifyCircles lets callers map positions into
 * a box.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace ACT.TrailMaking
{
    public struct Circle
    {
        public string label;
        public Vector2 position;

        public Circle(string label, Vector2 position)
        {
            this.label = label;
            this.position = position;
        }

        /// <summary>
        /// Maps each coordinate into 0..1 relative to the given box and clamps it; for example, x
        /// 0.5 with minX 0.25 and width 0.5 gives 0.5, and points outside the box are pinned to 0
        /// or 1.
        /// </summary>
        public Circle Rescaled(float minX, float width, float minY, float height)
        {
            return new Circle(label, new Vector2(
                Mathf.Clamp01((position.x - minX) / width),
                Mathf.Clamp01((position.y - minY) / height)));
        }
    }

    public class CircleGrid
    {
        public const string SampleA = "Sample A";
        public const string PartA = "Part A";
        public const string SampleB = "Sample B";
        public const string PartB = "Part B";

        // Label, circle labels, then x and y of each circle in portrait
        private static readonly string[][] grids =
        {
            new[] { SampleA, "1 2 3 4 5 6 7 8",
                "0.19 0.79 0.45 0.69 0.26 0.43 0.10 0.27 0.28 0.27 0.32 0.10 0.62 0.24 0.87 0.43" },
            new[] { PartA, "1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16 17 18 19 20 21 22 23 24 25",
                "0.63 0.88 0.39 0.91 0.49 0.71 0.72 0.48 0.73 0.61 0.90 0.87 0.66 0.72 0.56 0.46 0.46 0.56 " +
                "0.34 0.32 0.30 0.58 0.11 0.70 0.19 0.84 0.30 0.75 0.13 0.57 0.09 0.42 0.20 0.22 0.29 0.10 " +
                "0.61 0.24 0.63 0.10 0.86 0.33 0.86 0.12 0.67 0.35 0.89 0.46 0.90 0.63" },
            new[] { SampleB, "1 A 2 B 3 C 4 D",
                "0.28 0.54 0.09 0.78 0.41 0.75 0.57 0.84 0.80 0.91 0.67 0.70 0.78 0.45 0.80 0.22" },
            new[] { PartB, "1 A 2 B 3 C 4 D 5 E 6 F 7 G 8 H 9 I 10 J 11 K 12 L 13",
                "0.65 0.82 0.49 0.66 0.74 0.43 0.83 0.66 0.88 0.80 0.80 0.92 0.46 0.92 0.33 0.77 0.16 0.71 " +
                "0.23 0.47 0.45 0.24 0.71 0.18 0.68 0.31 0.46 0.38 0.26 0.29 0.27 0.09 0.10 0.14 0.10 0.36 " +
                "0.08 0.53 0.36 0.57 0.69 0.60 0.90 0.48 0.91 0.23 0.90 0.10 0.53 0.08" }
        };

        public string Label { get; }
        public bool IsSample { get; }
        public Circle[] Circles { get; private set; }

        public CircleGrid(string label, Circle[] circles)
        {
            Label = label;
            // Any label beginning with "Sample" marks a sample grid, which includes both sample
            // constants.
            IsSample = label.StartsWith("Sample");
            Circles = circles;
        }

        /// <summary>
        /// Builds a new array rather than changing the old one, so an array obtained earlier keeps
        /// the old positions.
        /// </summary>
        public void ModifyCircles(Func<Circle, Circle> modifier) => Circles = Circles.Select(modifier).ToArray();

        /// <summary>
        /// Returns null for an unknown or null label, but only a non-null unknown label is logged.
        /// </summary>
        public static CircleGrid GetCircleGridByLabel(string label)
        {
            string[] grid = grids.FirstOrDefault(x => x[0] == label);
            if (grid == null)
            {
                if (label != null)
                {
                    Debug.LogError($"Unknown circle grid: {label}");
                }
                return null;
            }
            float[] xy = grid[2].Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            // Circle i reads xy[2i] and xy[2i+1], so each coordinate string must hold two numbers
            // per label; the third label, for example, reads entries 4 and 5.
            return new CircleGrid(label, grid[1].Split(' ').Select((name, i) => new Circle(name, new Vector2(xy[2 * i], xy[2 * i + 1]))).ToArray());
        }

        /// <summary>
        /// A screen wider than tall swaps each circle's x and y, so (0.2, 0.8) becomes (0.8, 0.2);
        /// a square screen counts as portrait. In that case the same grid is returned unchanged,
        /// otherwise a new one.
        /// </summary>
        public static CircleGrid FixCircleGridOrientation(CircleGrid grid)
        {
            if (grid == null || Screen.height >= Screen.width)
            {
                return grid;
            }
            return new CircleGrid(grid.Label, grid.Circles.Select(c => new Circle(c.label, new Vector2(c.position.y, c.position.x))).ToArray());
        }
    }
}
