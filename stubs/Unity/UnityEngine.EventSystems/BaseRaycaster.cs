// Stand-in for the Unity engine: UnityEngine.EventSystems.BaseRaycaster, a component that finds UI objects under a screen point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
