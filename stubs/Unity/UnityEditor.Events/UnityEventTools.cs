// Stand-in for the Unity editor: UnityEditor.Events.UnityEventTools, which wires a persistent listener (a method of
// a scene or prefab object, with a fixed argument) as the inspector does; the host's scene table uses it.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistent(call, null);
        }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            unityEvent.AddPersistent(call, new object[] { argument });
        }
    }
}
