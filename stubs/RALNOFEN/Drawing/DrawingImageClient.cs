// Stand-in for the helper library: the finger-drawing surface, painting into a Texture2D shown on a RawImage.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALNOFEN.Drawing
{
    // Coordinates are texture pixels. Pointer input comes through FakePointerDown/Drag/Up; each event is reported
    // raw, and a stroke that OnDragBegin accepts is drawn (or erased) while AllowDrawing is on.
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

        public static DrawingImageClient ActiveImage { get; private set; }

        public Func<int, int, bool> OnDragBegin;
        public Action<int, int> OnDrag;
        public Action<int, int> OnDragEnd;
        public Action<RawDragEventType, PointerEventData, int, int> OnRawDragEvent;

        public DrawModeEnum DrawMode { get; set; }

        public bool AllowDrawing { get; set; } = true;

        public Color OverrideColor
        {
            set => drawColor = value;
        }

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

        public void SetDrawRadius(SizeUnit unit, float radius) => drawRadius = DrawingMath.ConvertToPixels(unit, radius, Screen.dpi);

        public void SetEraseRadius(SizeUnit unit, float radius) => eraseRadius = DrawingMath.ConvertToPixels(unit, radius, Screen.dpi);

        public void SetAsActiveImage() => ActiveImage = this;

        #endregion Settings
        #region Drawing

        public void ClearImage()
        {
            texture = new Texture2D(textureSize.x, textureSize.y);
            rawImage.texture = texture;
        }

        public void DrawOnImage(int x, int y)
        {
            bool draw = DrawMode == DrawModeEnum.Draw;
            Stamp(x, y, draw ? drawRadius : eraseRadius, draw ? drawColor : default);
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

        // The smallest rectangle holding every painted pixel, or null when nothing is painted.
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
            if (dragging)
            {
                DrawOnImage(point.x, point.y);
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

        public void EndCurrentDrag()
        {
            if (dragging)
            {
                dragging = false;
                OnDragEnd?.Invoke(lastPoint.x, lastPoint.y);
            }
        }

        private static Vector2Int ToPixel(Vector2 position) => new Vector2Int(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y));

        #endregion Pointer
    }
}
