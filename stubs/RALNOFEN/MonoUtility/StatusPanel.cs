// Stand-in for the helper library: the status overlay with a title and a status line.
using UnityEngine;
using UnityEngine.UI;

namespace RALNOFEN.MonoUtility
{
    public class StatusPanel : MonoBehaviour
    {
        [SerializeField] private Text titleText = null;
        [SerializeField] private Text statusText = null;

        public string Title
        {
            set => titleText.text = value;
        }

        public string Status
        {
            set => statusText.text = value;
        }
    }
}
