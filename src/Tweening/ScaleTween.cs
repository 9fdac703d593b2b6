/*
 * PlayForward captures the start scale and resets the clock, Update drives the pulse from elapsed
 * time, and Stop restores the captured scale.
 */
using UnityEngine;

namespace Tweening
{
    /// <summary>
    /// Pulses the object's scale from its start scale up to m_ToScale and back, looping, while playing.
    /// </summary>
    public class ScaleTween : MonoBehaviour
    {
        public float m_ToScale = 1.1f;
        public float m_Duration = 0.5f;

        private Vector3 m_StartScale = Vector3.one;
        private bool m_Playing;
        private float m_Time;

        public void PlayForward()
        {
            // A repeat call while playing keeps the first start scale and does not capture a size
            // from partway through the pulse.
            if (!m_Playing)
            {
                m_StartScale = transform.localScale;
            }
            m_Playing = true;
            m_Time = 0f;
        }

        public void Stop()
        {
            if (m_Playing)
            {
                transform.localScale = m_StartScale;
            }
            m_Playing = false;
        }

        private void Update()
        {
            if (!m_Playing)
            {
                return;
            }
            m_Time += Time.deltaTime;
            // With the defaults, at 0.25 s t is 0.5 and the scale is 1.05 times the start scale.
            float t = Mathf.PingPong(m_Time / m_Duration, 1f);
            transform.localScale = m_StartScale * Mathf.Lerp(1f, m_ToScale, t);
        }
    }
}
