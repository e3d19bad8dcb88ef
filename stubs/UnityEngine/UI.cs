// Stand-in for the engine: the canvas and UI components.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Here this only reruns the stub's vertical layouts and then the scroll offsets; Unity's
        /// version runs the full layout and graphic update of its canvases.
        /// </summary>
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
        public Color color { get; set; } = Color.white;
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
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        // An instantiated copy starts with no listeners.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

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
        [SerializeField] private string m_Text = "";

        public Text textComponent { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
            }
        }

        public void ActivateInputField() => Select();
    }

    /// <summary>
    /// Clips nothing in this stub; Unity hides children outside the rectangle.
    /// </summary>
    public class RectMask2D : MonoBehaviour
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public RectTransform viewport { get; set; }
        public RectTransform content { get; set; }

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
            if (viewport != null && content != null && content.parent == viewport)
            {
                Rect view = viewport.rect;
                float height = content.rect.height;
                float offset = (1f - m_VerticalNormalizedPosition) * MathF.Max(0f, height - view.height);
                content.localPosition = new Vector3(content.localPosition.x, view.yMax + offset - height / 2f);
            }
        }
    }

    // Stacks the active children from the top down; as a ScrollRect's content it takes their total height.
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public float spacing { get; set; }

        internal void Rebuild()
        {
            RectTransform own = (RectTransform)transform;
            List<RectTransform> items = new List<RectTransform>();
            float total = -spacing;
            foreach (RectTransform child in own)
            {
                if (child.gameObject.activeSelf)
                {
                    items.Add(child);
                    total += child.rect.height + spacing;
                }
            }

            if (transform.parent?.parent?.GetComponent<ScrollRect>()?.content == own)
            {
                own.height = MathF.Max(0f, total);
            }

            float top = own.rect.yMax;
            foreach (RectTransform item in items)
            {
                Rect itemRect = item.rect;
                item.localPosition = new Vector3(own.rect.xMin + itemRect.width / 2f, top - itemRect.height / 2f);
                top -= itemRect.height + spacing;
            }
        }
    }
}
