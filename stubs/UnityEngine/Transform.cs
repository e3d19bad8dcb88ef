// Stand-in for the engine: the transform hierarchy and rectangle layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Positions add up parents' offsets (no rotation or scale).
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Iterates a snapshot of the children, so reparenting inside a foreach does not disturb
        /// it; Unity's enumerator reads the live child list.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public Vector3 localScale { get; set; } = Vector3.one;

        public virtual Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Transform oldParent = parentTransform;
            oldParent?.children.Remove(this);
            parentTransform = null;
            if (newParent != null)
            {
                AttachTo(newParent);
            }

            if (worldPositionStays)
            {
                position = world;
            }

            oldParent?.ChildrenChanged();
            newParent?.ChildrenChanged();
            EngineLoop.Refresh(gameObject);
        }

        internal void AttachTo(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(Math.Clamp(index, 0, parentTransform.children.Count), this);
                parentTransform.ChildrenChanged();
            }
        }

        /// <summary>
        /// Layout reruns at once on each child change here, while Unity marks the layout dirty and
        /// rebuilds it later in the frame.
        /// </summary>
        private void ChildrenChanged() => GetComponent<UI.VerticalLayoutGroup>()?.Rebuild();
    }

    // Size from the anchors and the parent's size (the screen for a root canvas); the pivot is always the middle.
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        public Rect rect => new Rect(-Size.x / 2f, -Size.y / 2f, Size.x, Size.y);

        private Vector2 Size => parent == null && GetComponent<Canvas>() != null ? ScreenSize :
            sizeDelta + (anchorMax - anchorMin) * ParentSize;

        private Vector2 ParentSize => parent is RectTransform rectParent ? rectParent.Size : ScreenSize;

        private static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);

        private Vector2 AnchorPoint => (0.5f * (anchorMin + anchorMax) - new Vector2(0.5f, 0.5f)) * ParentSize;

        public override Vector3 localPosition
        {
            get => AnchorPoint + anchoredPosition;
            // The z of the value is dropped in this stub; Unity's RectTransform keeps it.
            set => anchoredPosition = new Vector2(value.x, value.y) - AnchorPoint;
        }

        internal float height
        {
            set => sizeDelta = new Vector2(sizeDelta.x, value - (anchorMax.y - anchorMin.y) * ParentSize.y);
        }
    }
}
