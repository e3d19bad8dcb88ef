// Stand-in for the helper library: RectTransform helpers.
using UnityEngine;

namespace RALNOFEN.Extensions
{
    public static class RectTransformExtensions
    {
        /// <summary>True when the child's vertical extent lies within the viewport's (centred pivots).</summary>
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
