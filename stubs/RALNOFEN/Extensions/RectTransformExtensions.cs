// Stand-in for the helper library: RectTransform helpers.
using UnityEngine;

namespace RALNOFEN.Extensions
{
    public static class RectTransformExtensions
    {
        // Vertically only; pivots are centred.
        public static bool IsChildFullyVisible(this RectTransform viewport, RectTransform child)
        {
            float viewportTop = viewport.position.y + viewport.rect.height / 2f;
            float viewportBottom = viewport.position.y - viewport.rect.height / 2f;
            float childTop = child.position.y + child.rect.height / 2f;
            float childBottom = child.position.y - child.rect.height / 2f;
            return childTop <= viewportTop && childBottom >= viewportBottom;
        }
    }
}
