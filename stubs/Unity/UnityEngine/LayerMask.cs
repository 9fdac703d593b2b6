// Stand-in for the Unity engine: UnityEngine.LayerMask; layers beyond Unity's built-in ones are numbered as first named.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> s_Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public int value;

        public static int NameToLayer(string layerName)
        {
            int index = s_Names.IndexOf(layerName);
            // An unknown name gets a new layer here; Unity returns -1 for undefined layers.
            if (index < 0 && !string.IsNullOrEmpty(layerName) && s_Names.Count < 32)
            {
                s_Names.Add(layerName);
                index = s_Names.Count - 1;
            }
            return index;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.value = intVal;
            return m;
        }
    }
}
