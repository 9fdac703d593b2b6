// Stand-in for the Unity engine: UnityEngine.WaitForSecondsRealtime, a coroutine wait in unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f)
                {
                    m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                // Ends up to 1e-4 s early, while Unity compares with no margin.
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime - 1e-4f;
                if (!wait)
                {
                    m_WaitUntilTime = -1f;
                }
                return wait;
            }
        }
    }
}
