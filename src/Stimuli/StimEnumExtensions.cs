/*
 * Extension methods that turn swipe directions and orientations into display text and flip a
 * direction to its opposite. Each switch handles only the named members. Any other value, such as
 * an out-of-range int cast to the enum, logs a Unity error and falls back to an empty string or to
 * Left rather than throwing.
 */
using UnityEngine;

namespace Stimuli
{
    public static class StimEnumExtensions
    {
        public static string ToDisplayName(this SwipeTargetDirection direction)
        {
            switch (direction)
            {
                case SwipeTargetDirection.Right:
                    return "Right";
                case SwipeTargetDirection.Left:
                    return "Left";
                case SwipeTargetDirection.Up:
                    return "Up";
                case SwipeTargetDirection.Down:
                    return "Down";
                default:
                    Debug.LogError($"Unexpected SwipeTargetDirection: {direction}");
                    return "";
            }
        }

        /// <summary>
        /// Maps each direction to the opposite one on the same axis, for example Up to Down.
        /// Inverting twice returns the starting value for all four named directions.
        /// </summary>
        public static SwipeTargetDirection Invert(this SwipeTargetDirection direction)
        {
            switch (direction)
            {
                case SwipeTargetDirection.Right:
                    return SwipeTargetDirection.Left;
                case SwipeTargetDirection.Left:
                    return SwipeTargetDirection.Right;
                case SwipeTargetDirection.Up:
                    return SwipeTargetDirection.Down;
                case SwipeTargetDirection.Down:
                    return SwipeTargetDirection.Up;
                default:
                    Debug.LogError($"Unexpected SwipeTargetDirection: {direction}");
                    // After logging, it returns a named direction so the caller still gets a
                    // usable value.
                    return SwipeTargetDirection.Left;
            }
        }

        /// <summary>
        /// Labels for orientation pairs, for example UpDown shows as "Up/Down".
        /// </summary>
        public static string ToDisplayName(this SwipeOrientation orientation)
        {
            switch (orientation)
            {
                case SwipeOrientation.UpDown:
                    return "Up/Down";
                case SwipeOrientation.LeftRight:
                    return "Left/Right";
                default:
                    Debug.LogError($"Unexpected SwipeOrientation: {orientation}");
                    return "";
            }
        }
    }
}
