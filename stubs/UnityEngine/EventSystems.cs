// Stand-in for the engine: the event system and pointer events.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem instance;

        /// <summary>Never null: made on first use (again after EngineLoop.Reset).</summary>
        public static EventSystem current => instance != null ? instance : instance = new GameObject("EventSystem").AddComponent<EventSystem>();

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        /// <summary>Touch index, or negative for the mouse.</summary>
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
    }
}
