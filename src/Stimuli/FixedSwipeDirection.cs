/*
 * Holds one configured swipe target direction for a task. The editor fills SwipeDirection from a
 * dropdown whose entries come from TargetDirectionChoices, and the interface method returns that
 * stored value unchanged on every call.
 */
using RALNOFEN.Parameters;
using System.Collections.Generic;

namespace Stimuli
{
    [PropertyChoiceTitle("Fixed", "")]
    [EnumDropdownDisplay("TargetDirection", "Target Direction", (int)SwipeTargetDirection.Right, "TargetDirectionChoices")]
    public class FixedSwipeDirection : StimulusPropertyGroup, ISwipeTargetDirection
    {
        [DisplayInputField("TargetDirection")]
        public SwipeTargetDirection SwipeDirection { get; set; }

        SwipeTargetDirection ISwipeTargetDirection.GetTargetSwipeDirection()
        {
            return SwipeDirection;
        }

        /// <summary>
        /// Each pair stores the enum's int value with its ToDisplayName text, so an int picked in
        /// the dropdown casts back to the same direction. The entries appear in the order listed
        /// here.
        /// </summary>
        public static List<ValueNamePair> TargetDirectionChoices()
        {
            return new List<ValueNamePair>()
            {
                new ValueNamePair((int)SwipeTargetDirection.Right, SwipeTargetDirection.Right.ToDisplayName()),
                new ValueNamePair((int)SwipeTargetDirection.Left, SwipeTargetDirection.Left.ToDisplayName()),
                new ValueNamePair((int)SwipeTargetDirection.Up, SwipeTargetDirection.Up.ToDisplayName()),
                new ValueNamePair((int)SwipeTargetDirection.Down, SwipeTargetDirection.Down.ToDisplayName())
            };
        }
    }
}
