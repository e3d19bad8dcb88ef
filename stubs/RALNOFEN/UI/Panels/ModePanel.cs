// Stand-in for the helper library: the base of every screen shown by the ModePanelManager.
using UnityEngine;

namespace RALNOFEN.UI.Panels
{
    public class ModePanel : MonoBehaviour
    {
        /// <summary>Runs each time the panel becomes the active panel.</summary>
        public virtual void FocusAcquired()
        {
        }

        /// <summary>Runs when another panel (or none) replaces this one.</summary>
        public virtual void FocusLost()
        {
        }
    }
}
