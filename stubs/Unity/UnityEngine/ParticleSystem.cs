// Stand-in for the Unity engine: UnityEngine.ParticleSystem. No particles: play state and settings are held.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        // Legacy start rotation in radians.
        public float startRotation { get; set; }

        // Legacy main-module settings, in seconds.
        public float duration { get; set; }
        public float startLifetime { get; set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }
    }
}
