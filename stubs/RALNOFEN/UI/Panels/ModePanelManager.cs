// Stand-in for the helper library: shows one ModePanel at a time (transitions are instant).
using System;
using UnityEngine;

namespace RALNOFEN.UI.Panels
{
    public enum ShowPanelMode
    {
        LinkedShow,
        LinkedPush,
        LinkedPop,
        LinkedTransposition,
        LinkedInstantSwitch
    }

    public class ModePanelManager : MonoBehaviour
    {
        public ModePanel CurrentPanel { get; private set; }

        public void ImmediatePanelSet(ModePanel panel) => SetPanelActive(panel, ShowPanelMode.LinkedInstantSwitch);

        // The mode only names the transition.
        public void SetPanelActive(ModePanel panel, ShowPanelMode mode)
        {
            ModePanel oldPanel = CurrentPanel;
            CurrentPanel = panel;

            if (oldPanel != null)
            {
                oldPanel.FocusLost();
                if (oldPanel != panel)
                {
                    oldPanel.gameObject.SetActive(false);
                }
            }

            if (panel != null)
            {
                panel.gameObject.SetActive(true);
                panel.FocusAcquired();
            }
        }

        // midSwipe runs where the panel would be off-screen.
        public void SimulatePanelSwipe(ModePanel panel, Action midSwipe) => midSwipe?.Invoke();
    }
}
