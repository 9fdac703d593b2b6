// Stand-in for the DOTween plug-in: the static manager that runs the tweens each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Component;

        /// <summary>
        /// Makes the hidden object whose Update runs the tweens. Tweens call it too, so Init is
        /// optional, as in DOTween.
        /// </summary>
        public static void Init()
        {
            if (s_Component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
        }

        /// <summary>
        /// Kills every tween, first jumping each to its end (and calling OnComplete) when complete
        /// is true. Returns how many were killed.
        /// </summary>
        public static int KillAll(bool complete = false)
        {
            List<Tween> tweens = new List<Tween>(s_Tweens);
            s_Tweens.Clear();
            foreach (Tween tween in tweens)
            {
                if (complete)
                {
                    tween.Complete();
                }
                tween.Kill();
            }
            return tweens.Count;
        }

        /// <summary>
        /// Drops every tween without completing it; destroy also removes the hidden object.
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            foreach (Tween tween in new List<Tween>(s_Tweens))
            {
                tween.Kill();
            }
            s_Tweens.Clear();
            if (destroy && s_Component != null)
            {
                Object.Destroy(s_Component.gameObject);
            }
            if (destroy)
            {
                s_Component = null;
            }
        }

        internal static void Add(Tween tween)
        {
            Init();
            s_Tweens.Add(tween);
        }

        /// <summary>
        /// Advances the tweens by a frame: scaled time, or unscaled for those set to SetUpdate(true).
        /// </summary>
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in new List<Tween>(s_Tweens))
            {
                tween.Step(tween.m_IsIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
            s_Tweens.RemoveAll(tween => !tween.m_Active);
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private float m_LastRealtime = -1f;

        private void Update()
        {
            float now = Time.realtimeSinceStartup;
            float unscaledDeltaTime = m_LastRealtime < 0f ? Time.deltaTime : now - m_LastRealtime;
            m_LastRealtime = now;
            DOTween.Step(Time.deltaTime, unscaledDeltaTime);
        }
    }
}
