using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizedText : MonoBehaviour
    {
        private string defaultText;

        public string CurrentText => GetComponent<Text>().text;

        // SetText may come before Awake, so the default is kept there too.
        private void Awake() => defaultText ??= CurrentText;

        public void SetText(string text)
        {
            Awake();
            GetComponent<Text>().text = text;
        }

        public void ResetText()
        {
            Awake();
            GetComponent<Text>().text = defaultText;
        }
    }
}
