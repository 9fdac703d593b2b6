// Stand-in for the Unity engine: UnityEngine.Gradient and its keys; Evaluate blends the keys linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            if (m_ColorKeys == null || m_ColorKeys.Length == 0)
            {
                return Color.white;
            }
            GradientColorKey[] keys = (GradientColorKey[])m_ColorKeys.Clone();
            Array.Sort(keys, (p, q) => p.time.CompareTo(q.time));
            if (time <= keys[0].time)
            {
                return keys[0].color;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                    return Color.Lerp(keys[i - 1].color, keys[i].color, t);
                }
            }
            return keys[keys.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            if (m_AlphaKeys == null || m_AlphaKeys.Length == 0)
            {
                return 1f;
            }
            GradientAlphaKey[] keys = (GradientAlphaKey[])m_AlphaKeys.Clone();
            Array.Sort(keys, (p, q) => p.time.CompareTo(q.time));
            if (time <= keys[0].time)
            {
                return keys[0].alpha;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                    return Mathf.Lerp(keys[i - 1].alpha, keys[i].alpha, t);
                }
            }
            return keys[keys.Length - 1].alpha;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
