// Stand-in for the helper library: drawing units, line plotting and named textures.
using System;
using UnityEngine;

namespace RALNOFEN.Drawing
{
    public enum SizeUnit
    {
        Centimeters,
        Pixels
    }

    public static class DrawingMath
    {
        public static float ConvertToPixels(SizeUnit unit, float value, float dpi) => unit == SizeUnit.Pixels ? value : value * dpi / 2.54f;
    }

    public static class BezierCurves
    {
        // Every pixel of the straight line, both ends included (Bresenham).
        public static void PlotLine(int x0, int y0, int x1, int y1, Action<int, int> plot)
        {
            int dx = Math.Abs(x1 - x0);
            int dy = -Math.Abs(y1 - y0);
            int stepX = x0 < x1 ? 1 : -1;
            int stepY = y0 < y1 ? 1 : -1;
            int error = dx + dy;
            while (true)
            {
                plot(x0, y0);
                if (x0 == x1 && y0 == y1)
                {
                    return;
                }

                int doubled = 2 * error;
                if (doubled >= dy)
                {
                    error += dy;
                    x0 += stepX;
                }

                if (doubled <= dx)
                {
                    error += dx;
                    y0 += stepY;
                }
            }
        }
    }

    [Serializable]
    public class NamedTexture2D
    {
        public string Name;
        public Texture2D Texture;
    }
}
