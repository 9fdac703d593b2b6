// Stand-in for the Unity engine: UnityEngine.EventSystems handler interfaces, implemented by components that take pointer events.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
