using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    /// <summary>
    /// Sets the text of the Text beside it; ResetText puts back the text it had at the start.
    /// </summary>
    public class LocalizedText : MonoBehaviour
    {
        private string defaultText = null;

        public string CurrentText => GetComponent<Text>().text;

        private void Awake()
        {
            KeepDefaultText();
        }

        public void SetText(string text)
        {
            // The default is also kept here, in case SetText comes before Awake.
            KeepDefaultText();
            GetComponent<Text>().text = text;
        }

        public void ResetText()
        {
            KeepDefaultText();
            GetComponent<Text>().text = defaultText;
        }

        private void KeepDefaultText()
        {
            if (defaultText == null)
            {
                defaultText = GetComponent<Text>().text;
            }
        }
    }
}
