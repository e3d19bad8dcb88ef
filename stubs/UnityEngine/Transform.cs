// Stand-in for the engine: the transform hierarchy and rectangle layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Children in sibling order; positions add up parents' offsets (no rotation or scale).</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;

        internal Transform()
        {
        }

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public Vector3 localScale { get; set; } = Vector3.one;

        public virtual Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>Appends as the last child.</summary>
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

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        private void ChildrenChanged() => GetComponent<UI.VerticalLayoutGroup>()?.Rebuild();
    }

    /// <summary>
    /// Size from the anchors and the parent's size (the screen for a root canvas); the anchored position is
    /// measured from the anchor point, as in the engine.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_AnchoredPosition;

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }

        /// <summary>Centred on the pivot, which is always the middle.</summary>
        public Rect rect => new Rect(-Size.x / 2f, -Size.y / 2f, Size.x, Size.y);

        private Vector2 Size => parent == null && GetComponent<Canvas>() != null ? ScreenSize :
            m_SizeDelta + (m_AnchorMax - m_AnchorMin) * ParentSize;

        private Vector2 ParentSize => parent is RectTransform rectParent ? rectParent.Size : ScreenSize;

        private static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);

        private Vector2 AnchorPoint => (0.5f * (m_AnchorMin + m_AnchorMax) - new Vector2(0.5f, 0.5f)) * ParentSize;

        public override Vector3 localPosition
        {
            get => AnchorPoint + m_AnchoredPosition;
            set => m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorPoint;
        }

        internal float height
        {
            set => m_SizeDelta.y = value - (m_AnchorMax.y - m_AnchorMin.y) * ParentSize.y;
        }
    }
}
