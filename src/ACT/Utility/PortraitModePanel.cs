using RALNOFEN.UI.Panels;
using UnityEngine;

namespace ACT.Utility
{
    /// <summary>
    /// A panel laid out in portrait. Setting AllowPortraitAcquired arms one call of PortraitAcquired,
    /// made in a later frame once the panel is shown and the screen is in portrait.
    /// </summary>
    public abstract class PortraitModePanel : ModePanel
    {
        protected bool AllowPortraitAcquired { get; set; } = false;

        protected abstract void PortraitAcquired();

        // LateUpdate, because the panels have their own Update; it only runs while the panel is shown.
        private void LateUpdate()
        {
            if (AllowPortraitAcquired && Screen.height >= Screen.width)
            {
                AllowPortraitAcquired = false;
                PortraitAcquired();
            }
        }
    }
}
