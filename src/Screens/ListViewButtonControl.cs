using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Highlights a list button by the colour of its Image.
/// </summary>
public class ListViewButtonControl : MonoBehaviour
{
    public static readonly Color HighlightColor = new Color(0.5f, 0.8f, 1f);

    public void SetButtonState(bool active)
    {
        GetComponent<Image>().color = active ? HighlightColor : Color.white;
    }
}
