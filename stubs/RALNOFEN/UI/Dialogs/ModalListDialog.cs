// Stand-in for the helper library: the list dialog (no caller shows it; it is only initialized).
using UnityEngine;

namespace RALNOFEN.UI.Dialogs
{
    public class ModalListDialog : MonoBehaviour
    {
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
