// Stand-in for the Unity engine: UnityEngine.EventSystems.BaseEventData, an event sent through an EventSystem.
namespace UnityEngine.EventSystems
{
    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
