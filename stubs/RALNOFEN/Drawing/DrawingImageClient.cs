// Stand-in for the helper library: the finger-drawing surface, painting into a Texture2D shown on a RawImage.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALNOFEN.Drawing
{
    /// <summary>
    /// Coordinates are texture pixels. Pointer input comes through FakePointerDown/Drag/Up (the
    /// host's drag command and log playback); each event is reported raw, and a stroke that
    /// OnDragBegin accepts is drawn (or erased) along the path while AllowDrawing is on.
    /// </summary>
    public class DrawingImageClient : MonoBehaviour
    {
        public enum DrawModeEnum
        {
            Draw,
            Erase
        }

        public enum RawDragEventType
        {
            Down,
            Drag,
            Up
        }

        private static readonly Vector2Int defaultTextureSize = new Vector2Int(1080, 1440);

        [SerializeField] private RawImage rawImage = null;

        private Texture2D texture;
        private Vector2Int textureSize = defaultTextureSize;
        private Color drawColor = Color.black;
        private float drawRadius = 4f;
        private float eraseRadius = 16f;
        private bool dragging;
        private Vector2Int lastPoint;

        /// <summary>The image set by SetAsActiveImage, which the host's drag command draws on.</summary>
        public static DrawingImageClient ActiveImage { get; private set; }

        /// <summary>Returns false to refuse the stroke.</summary>
        public Func<int, int, bool> OnDragBegin;
        public Action<int, int> OnDrag;
        public Action<int, int> OnDragEnd;
        /// <summary>Every Down, Drag and Up, even outside strokes; the event data is null here.</summary>
        public Action<RawDragEventType, PointerEventData, int, int> OnRawDragEvent;

        public DrawModeEnum DrawMode { get; set; }

        public bool AllowDrawing { get; set; } = true;

        public Color OverrideColor
        {
            set => drawColor = value;
        }

        /// <summary>A zero size goes back to the default size. The image is cleared.</summary>
        public Vector2Int OverrideDrawingTextureSize
        {
            set
            {
                textureSize = value.x > 0 && value.y > 0 ? value : defaultTextureSize;
                ClearImage();
            }
        }

        public int ImageWidth => textureSize.x;

        public int ImageHeight => textureSize.y;

        private Texture2D Texture
        {
            get
            {
                if (texture == null)
                {
                    ClearImage();
                }

                return texture;
            }
        }

        #region Settings

        public void SetDrawRadius(SizeUnit unit, float radius)
        {
            drawRadius = DrawingMath.ConvertToPixels(unit, radius, Screen.dpi);
        }

        public void SetEraseRadius(SizeUnit unit, float radius)
        {
            eraseRadius = DrawingMath.ConvertToPixels(unit, radius, Screen.dpi);
        }

        public void SetAsActiveImage()
        {
            ActiveImage = this;
        }

        #endregion Settings
        #region Drawing

        /// <summary>Replaces the image with a blank (transparent) one.</summary>
        public void ClearImage()
        {
            texture = new Texture2D(textureSize.x, textureSize.y);
            texture.SetPixels(new Color[textureSize.x * textureSize.y]);
            texture.Apply();
            rawImage.texture = texture;
        }

        /// <summary>Paints a dot of the pen radius, or erases one of the eraser radius in Erase mode.</summary>
        public void DrawOnImage(int x, int y)
        {
            if (DrawMode == DrawModeEnum.Draw)
            {
                Stamp(x, y, drawRadius, drawColor);
            }
            else
            {
                Stamp(x, y, eraseRadius, new Color(0f, 0f, 0f, 0f));
            }
        }

        public void DrawDottedLine(Vector2Int from, Vector2Int to, Color color, float dashSize, float gapSize)
        {
            float dx = to.x - from.x;
            float dy = to.y - from.y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            for (float start = 0f; start < length; start += dashSize + gapSize)
            {
                float end = Math.Min(start + dashSize, length);
                BezierCurves.PlotLine(
                    from.x + Mathf.RoundToInt(dx * start / length), from.y + Mathf.RoundToInt(dy * start / length),
                    from.x + Mathf.RoundToInt(dx * end / length), from.y + Mathf.RoundToInt(dy * end / length),
                    (x, y) => Stamp(x, y, drawRadius, color));
            }

            Texture.Apply();
        }

        private void Stamp(int x, int y, float radius, Color color)
        {
            Texture2D target = Texture;
            int reach = (int)Math.Ceiling(radius);
            for (int py = Math.Max(0, y - reach); py <= Math.Min(target.height - 1, y + reach); py++)
            {
                for (int px = Math.Max(0, x - reach); px <= Math.Min(target.width - 1, x + reach); px++)
                {
                    if ((px - x) * (px - x) + (py - y) * (py - y) <= radius * radius)
                    {
                        target.SetPixel(px, py, color);
                    }
                }
            }
        }

        /// <summary>The smallest rectangle holding every painted pixel, or null when nothing is painted.</summary>
        public Texture2D GetCroppedTexture()
        {
            if (texture == null)
            {
                return null;
            }

            int width = texture.width;
            Color[] pixels = texture.GetPixels();
            int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].a > 0f)
                {
                    minX = Math.Min(minX, i % width);
                    maxX = Math.Max(maxX, i % width);
                    minY = Math.Min(minY, i / width);
                    maxY = Math.Max(maxY, i / width);
                }
            }

            if (maxX < 0)
            {
                return null;
            }

            int croppedWidth = maxX - minX + 1;
            int croppedHeight = maxY - minY + 1;
            Color[] cropped = new Color[croppedWidth * croppedHeight];
            for (int row = 0; row < croppedHeight; row++)
            {
                Array.Copy(pixels, (minY + row) * width + minX, cropped, row * croppedWidth, croppedWidth);
            }

            Texture2D result = new Texture2D(croppedWidth, croppedHeight);
            result.SetPixels(cropped);
            result.Apply();
            return result;
        }

        #endregion Drawing
        #region Pointer

        public void FakePointerDown(Vector2 position)
        {
            Vector2Int point = ToPixel(position);
            OnRawDragEvent?.Invoke(RawDragEventType.Down, null, point.x, point.y);

            lastPoint = point;
            dragging = AllowDrawing && (OnDragBegin == null || OnDragBegin(point.x, point.y));
            if (dragging && AllowDrawing)
            {
                DrawOnImage(point.x, point.y);
                Texture.Apply();
            }
        }

        public void FakePointerDrag(Vector2 from, Vector2 to)
        {
            Vector2Int start = ToPixel(from);
            Vector2Int end = ToPixel(to);
            OnRawDragEvent?.Invoke(RawDragEventType.Drag, null, end.x, end.y);
            if (!dragging)
            {
                return;
            }

            if (AllowDrawing)
            {
                BezierCurves.PlotLine(start.x, start.y, end.x, end.y, DrawOnImage);
                Texture.Apply();
            }

            lastPoint = end;
            OnDrag?.Invoke(end.x, end.y);
        }

        public void FakePointerUp(Vector2 position)
        {
            Vector2Int point = ToPixel(position);
            OnRawDragEvent?.Invoke(RawDragEventType.Up, null, point.x, point.y);
            if (dragging)
            {
                lastPoint = point;
                EndCurrentDrag();
            }
        }

        /// <summary>Ends the stroke in progress (OnDragEnd at its last point); later drags draw nothing until the next down.</summary>
        public void EndCurrentDrag()
        {
            if (dragging)
            {
                dragging = false;
                OnDragEnd?.Invoke(lastPoint.x, lastPoint.y);
            }
        }

        private static Vector2Int ToPixel(Vector2 position)
        {
            return new Vector2Int(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y));
        }

        #endregion Pointer
    }
}
