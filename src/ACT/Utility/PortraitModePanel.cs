using RALNOFEN.UI.Panels;
using UnityEngine;

namespace ACT.Utility
{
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
