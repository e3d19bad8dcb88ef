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
            get => titleText.text;
            set => titleText.text = value;
        }

        public string Status
        {
            get => statusText.text;
            set => statusText.text = value;
        }
    }
}
