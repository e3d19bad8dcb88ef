// Stand-in for the helper library: the base of every screen shown by the ModePanelManager.
using UnityEngine;

namespace RALNOFEN.UI.Panels
{
    public class ModePanel : MonoBehaviour
    {
        public virtual void FocusAcquired()
        {
        }

        public virtual void FocusLost()
        {
        }
    }
}
