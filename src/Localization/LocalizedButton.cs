/*
 * Sets the label of the first Text found on the button or its children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizedButton : MonoBehaviour
    {
        public void SetText(string text) => GetComponentInChildren<Text>().text = text;
    }
}
