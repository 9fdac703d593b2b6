// Stand-in for the Unity engine: UnityEngine.Input, the mouse and touches. The state is set by the host (no device here).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly bool[] s_Held = new bool[3];
        private static readonly bool[] s_Down = new bool[3];
        private static readonly bool[] s_Up = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button)
        {
            return IsSet(s_Held, button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return IsSet(s_Down, button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return IsSet(s_Up, button);
        }

        private static bool IsSet(bool[] flags, int button)
        {
            return button >= 0 && button < flags.Length && flags[button];
        }
    }
}
