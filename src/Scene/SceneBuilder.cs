/*
 * Builds Unity UI objects in code. Each helper goes through CreateObject, which makes a GameObject
 * with a RectTransform and, when a parent is given, attaches it under that parent. Create<T> then
 * adds the requested component to that object. The compound helpers nest named children under the
 * new object and wire them into the parent component: a Text label for a button, a text component
 * for an input field, and a masked Viewport holding a Content object for a scroll area.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scene
{
    public static partial class SceneBuilder
    {
        public static GameObject CreateObject(string name, Transform parent)
        {
            GameObject gameObject = new GameObject(name);
            // The RectTransform is added before any UI component, so objects made only by
            // CreateObject, such as the scroll area's Viewport and Content, still have one for
            // GetComponent<RectTransform> to find.
            gameObject.AddComponent<RectTransform>();
            if (parent != null)
            {
                // Passing false keeps the new element's local position, rotation and scale instead
                // of preserving its world placement, so it lays out relative to the parent.
                gameObject.transform.SetParent(parent, false);
            }

            return gameObject;
        }

        public static T Create<T>(string name, Transform parent) where T : Component
        {
            return CreateObject(name, parent).AddComponent<T>();
        }

        public static Text CreateText(string name, Transform parent, string text = "")
        {
            Text label = Create<Text>(name, parent);
            label.text = text;
            return label;
        }

        public static Button CreateButton(string name, Transform parent, string label = null)
        {
            Button button = Create<Button>(name, parent);
            button.gameObject.AddComponent<Image>();
            // Only a null label falls back to the button's name, so CreateButton("OK", parent)
            // shows "OK", while an empty string label stays empty.
            CreateText("Text", button.transform, label ?? name);
            return button;
        }

        public static InputField CreateInputField(string name, Transform parent)
        {
            InputField inputField = Create<InputField>(name, parent);
            inputField.textComponent = CreateText("Text", inputField.transform);
            return inputField;
        }

        public static Image CreateImage(string name, Transform parent) => Create<Image>(name, parent);

        public static ScrollRect CreateScrollArea(string name, Transform parent)
        {
            ScrollRect scrollRect = Create<ScrollRect>(name, parent);
            RectTransform viewport = CreateObject("Viewport", scrollRect.transform).GetComponent<RectTransform>();
            viewport.gameObject.AddComponent<RectMask2D>();
            RectTransform content = CreateObject("Content", viewport).GetComponent<RectTransform>();
            content.gameObject.AddComponent<VerticalLayoutGroup>();
            scrollRect.viewport = viewport;
            scrollRect.content = content;
            return scrollRect;
        }
    }
}
