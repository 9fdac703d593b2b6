// Stand-in for the DOTween plug-in: tweens, their callbacks and settings.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool m_Active = true;
        internal bool m_IsIndependentUpdate;
        internal TweenCallback m_OnComplete;

        internal abstract void Step(float deltaTime);

        internal abstract void Complete();

        internal void Kill()
        {
            m_Active = false;
        }
    }

    /// <summary>
    /// Moves one value from where it is when the tween first runs to an end value, easing out
    /// (DOTween's default OutQuad). A tween whose target is destroyed is killed, as in DOTween's
    /// safe mode.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly UnityEngine.Object m_Target;
        private readonly float m_Duration;
        private readonly Func<Action<float>> m_Start;
        private Action<float> m_Apply;
        private float m_Elapsed;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            m_Target = target;
            m_Duration = duration;
            m_Start = start;
            DOTween.Add(this);
        }

        internal override void Step(float deltaTime)
        {
            if (!m_Active)
            {
                return;
            }
            if (m_Target == null)
            {
                Kill();
                return;
            }
            m_Elapsed += deltaTime;
            if (m_Elapsed >= m_Duration)
            {
                Complete();
                return;
            }
            float t = m_Elapsed / m_Duration;
            Apply(t * (2f - t));
        }

        internal override void Complete()
        {
            if (!m_Active)
            {
                return;
            }
            if (m_Target != null)
            {
                Apply(1f);
            }
            Kill();
            if (m_OnComplete != null)
            {
                m_OnComplete();
            }
        }

        private void Apply(float t)
        {
            if (m_Apply == null)
            {
                m_Apply = m_Start();
            }
            m_Apply(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// isIndependentUpdate true runs the tween on unscaled time.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.m_IsIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }
}
