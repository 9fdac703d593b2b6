// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem, which routes pointer input to UI objects.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        // The active EventSystem, if the scene has one.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = FindObjectOfType<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        // Asks every active raycaster, as Unity does; the results are sorted nearest first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster r in FindObjectsOfType<BaseRaycaster>())
            {
                if (r.isActiveAndEnabled)
                {
                    r.Raycast(eventData, raycastResults);
                }
            }
            raycastResults.Sort((a, b) => b.depth != a.depth ? b.depth.CompareTo(a.depth) : a.distance.CompareTo(b.distance));
        }
    }
}
