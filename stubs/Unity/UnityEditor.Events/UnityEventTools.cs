// Stand-in for the Unity editor: UnityEditor.Events.UnityEventTools, the wiring of an event to a method that a scene or
// prefab file holds (a persistent call), so that the scene table can wire a prefab's button to a script on it.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentDelegate(call);
        }
    }
}
