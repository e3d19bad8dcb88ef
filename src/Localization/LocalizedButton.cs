using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    /// <summary>
    /// Sets the label of the button it is on.
    /// </summary>
    public class LocalizedButton : MonoBehaviour
    {
        public void SetText(string text)
        {
            GetComponentInChildren<Text>().text = text;
        }
    }
}
