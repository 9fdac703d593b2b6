// Stand-in for the Unity engine: UnityEngine.UnityException, the engine's own errors.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
