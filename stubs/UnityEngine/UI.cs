// Stand-in for the engine: the canvas and UI components.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>Lays out every VerticalLayoutGroup and places every ScrollRect's content at once.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (UI.VerticalLayoutGroup group in EngineLoop.All<UI.VerticalLayoutGroup>())
            {
                group.Rebuild();
            }

            foreach (UI.ScrollRect scrollRect in EngineLoop.All<UI.ScrollRect>())
            {
                scrollRect.Apply();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>Whoever clicks for the user checks this first.</summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        /// <summary>Listeners belong to this instance; an instantiated copy starts with none.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveListener(Action call) => listeners.Remove(call);
            public void RemoveAllListeners() => listeners.Clear();

            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray())
                {
                    listener();
                }
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private string m_Text = "";

        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }

        /// <summary>Also shown in the text component.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
            }
        }

        public void ActivateInputField() => Select();
    }

    public class RectMask2D : MonoBehaviour
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public RectTransform content { get => m_Content; set => m_Content = value; }

        /// <summary>1 shows the top of the content, 0 its bottom.</summary>
        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set
            {
                m_VerticalNormalizedPosition = Mathf.Clamp01(value);
                Apply();
            }
        }

        internal void Apply()
        {
            if (m_Viewport != null && m_Content != null && m_Content.parent == m_Viewport)
            {
                Rect view = m_Viewport.rect;
                float height = m_Content.rect.height;
                float offset = (1f - m_VerticalNormalizedPosition) * Mathf.Max(0f, height - view.height);
                m_Content.localPosition = new Vector3(m_Content.localPosition.x, view.yMax + offset - height / 2f);
            }
        }
    }

    /// <summary>Stacks the active children from the top down; as a ScrollRect's content it takes their total height.</summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        internal void Rebuild()
        {
            RectTransform own = (RectTransform)transform;
            List<RectTransform> items = new List<RectTransform>();
            float total = -m_Spacing;
            foreach (RectTransform child in own)
            {
                if (child.gameObject.activeSelf)
                {
                    items.Add(child);
                    total += child.rect.height + m_Spacing;
                }
            }

            if (transform.parent?.parent?.GetComponent<ScrollRect>()?.content == own)
            {
                own.height = Mathf.Max(0f, total);
            }

            float top = own.rect.yMax;
            foreach (RectTransform item in items)
            {
                Rect itemRect = item.rect;
                item.localPosition = new Vector3(own.rect.xMin + itemRect.width / 2f, top - itemRect.height / 2f);
                top -= itemRect.height + m_Spacing;
            }
        }
    }
}
