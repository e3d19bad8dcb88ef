/*
 * Tints a list button's Image with the shared highlight colour when active and white otherwise;
 * OnlineUserButton and PropertyFieldRows reuse that colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewButtonControl : MonoBehaviour
{
    public static readonly Color HighlightColor = new Color(0.5f, 0.8f, 1f);

    public void SetButtonState(bool active) => GetComponent<Image>().color = active ? HighlightColor : Color.white;
}
