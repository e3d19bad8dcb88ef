/*
 * Fades drawn paths and UI images from one colour to another over time. Each FadingElement blends
 * its start and end colours linearly by elapsed Epoch.Time and passes the result to Apply.
 * FadingManager updates every element on each Update and drops those whose fade has finished,
 * after their end colour has been applied once. ApplyFasterFadeTime shortens fades that would
 * otherwise run longer.
 */
using System.Collections.Generic;
using RALNOFEN.Drawing;
using RALNOFEN.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ACT.TrailMaking
{
    public abstract class FadingElement
    {
        private Color start;
        private readonly Color end;
        /// <summary>
        /// The fade clock starts when the element is constructed, not at its first Update.
        /// </summary>
        private double startTime = Epoch.Time;
        private double fadeTime;

        protected FadingElement(Color start, Color end, long fadeTimeMs)
        {
            this.start = start;
            this.end = end;
            fadeTime = fadeTimeMs;
        }

        /// <summary>
        /// Fraction of the fade completed, from 0 to 1; for example, 250 of 1000 elapsed gives
        /// 0.25. A fade time of zero or less counts as finished at once.
        /// </summary>
        private float Progress => fadeTime > 0 ? Mathf.Clamp01((float)((Epoch.Time - startTime) / fadeTime)) : 1f;

        private Color Current
        {
            get
            {
                float t = Progress;
                return new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t,
                    start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t);
            }
        }

        protected abstract void Apply(Color color);

        /// <summary>
        /// Returns false on the update that applies the end colour, which is what lets
        /// FadingManager remove the element.
        /// </summary>
        public bool Update()
        {
            Apply(Current);
            return Progress < 1f;
        }

        /// <summary>
        /// Only shortens a fade. If more than fadeTimeMs remains, it restarts from the current
        /// colour with the new length, so there is no jump. For example, 800 left and 300 requested
        /// gives a new 300 fade from the present colour; 200 left is kept as is.
        /// </summary>
        public void ApplyFasterFadeTime(long fadeTimeMs)
        {
            if (startTime + fadeTime - Epoch.Time > fadeTimeMs)
            {
                start = Current;
                startTime = Epoch.Time;
                fadeTime = fadeTimeMs;
            }
        }
    }

    public class FadingPath : FadingElement
    {
        private readonly DrawingImageClient client;
        private readonly List<Vector2Int> path;

        public FadingPath(DrawingImageClient client, List<Vector2Int> path, Color start, Color end, long fadeTimeMs)
            : base(start, end, fadeTimeMs)
        {
            this.client = client;
            this.path = path;
        }

        protected override void Apply(Color color)
        {
            // Redraws every segment of the path in the new colour on each update.
            for (int i = 1; i < path.Count; i++)
            {
                client.DrawDottedLine(path[i - 1], path[i], color, float.MaxValue, 0);
            }
        }
    }

    public class FadingImage : FadingElement
    {
        private readonly Image image;

        public FadingImage(Image image, Color start, Color end, long fadeTimeMs)
            : base(start, end, fadeTimeMs)
        {
            this.image = image;
        }

        protected override void Apply(Color color) => image.color = color;
    }

    public class FadingManager
    {
        private readonly List<FadingElement> elements = new List<FadingElement>();

        public void Add(FadingElement element) => elements.Add(element);

        /// <summary>
        /// RemoveAll calls Update on each element as its test, so drawing and pruning happen in one
        /// pass.
        /// </summary>
        public void Update() => elements.RemoveAll(element => !element.Update());

        public void ApplyFasterFadeTime(long fadeTimeMs) => elements.ForEach(element => element.ApplyFasterFadeTime(fadeTimeMs));

        public void Clear() => elements.Clear();
    }
}
