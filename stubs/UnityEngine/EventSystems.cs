// Stand-in for the engine: the event system and pointer events.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem instance;

        public static EventSystem current => instance != null ? instance : instance = new GameObject("EventSystem").AddComponent<EventSystem>();

        public void SetSelectedGameObject(GameObject selected)
        {
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
    }
}
