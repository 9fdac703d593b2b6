// Stand-in for the Unity engine: UnityEngine.Animator. No animation is played: parameters are held.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            // A stable hash of the name (the same for every run), as Unity's is.
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Parameters[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }

        public void Play(string stateName)
        {
        }

        public void Play(string stateName, int layer)
        {
        }
    }
}
