// Stand-in for Unity's engine: the EventSystems pointer handler interfaces, PointerEventData and
// EventSystem. The host delivers the events by calling the handlers.
namespace UnityEngine.EventSystems
{
    // No event processing: the host calls the handlers itself.
    public class EventSystem : MonoBehaviour
    {
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public GameObject pointerDrag;
    }
}
