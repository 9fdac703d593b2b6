using System;
using System.Collections;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Shared maths and UI helpers: tolerances, screen rectangles, fades and timed loops.
    /// </summary>
    public static class Util
    {
        public const float EPSILON = 0.00001f;
        public const float LOW_PRECISION_EPSILON = 0.001f;
        public const float SUPER_LOW_PRECISION_EPSILON = 0.01f;
        public const float LOWEST_PRECISION_EPSILON = 0.1f;
        public const float ASPECT_16_9 = 16f / 9f;

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(a - b) < EPSILON;
        }

        public static bool ApproximatelyLowPrecision(float a, float b)
        {
            return Math.Abs(a - b) < LOW_PRECISION_EPSILON;
        }

        /// <summary>
        /// The rectangle the transform covers on screen, in pixels.
        /// </summary>
        public static Rect ScreenRectForRectTransform(this RectTransform transform)
        {
            Vector3[] corners = new Vector3[4];
            transform.GetWorldCorners(corners);
            float xMin = Math.Min(corners[0].x, corners[2].x);
            float yMin = Math.Min(corners[0].y, corners[2].y);
            return new Rect(xMin, yMin, Math.Abs(corners[2].x - corners[0].x), Math.Abs(corners[2].y - corners[0].y));
        }

        /// <summary>
        /// The scale of the canvas the transform sits in (1 without a canvas).
        /// </summary>
        public static float GetCanvasScale(RectTransform transform)
        {
            Canvas canvas = GetComponentInHighestParent<Canvas>(transform);
            return canvas != null ? canvas.scaleFactor : 1f;
        }

        /// <summary>
        /// The component of the outermost ancestor (or the transform itself) that has one.
        /// </summary>
        public static T GetComponentInHighestParent<T>(Transform transform) where T : Component
        {
            T found = null;
            for (Transform current = transform; current != null; current = current.parent)
            {
                T component = current.GetComponent<T>();
                if (component != null)
                {
                    found = component;
                }
            }
            return found;
        }

        public static void SetLayer(GameObject gameObject, int layer, bool recursive = false)
        {
            gameObject.layer = layer;
            if (recursive)
            {
                foreach (Transform child in gameObject.transform)
                {
                    SetLayer(child.gameObject, layer, true);
                }
            }
        }

        /// <summary>
        /// Runs step every frame for duration seconds with the fraction of time passed (0 to 1); the last
        /// call gets 1.
        /// </summary>
        public static IEnumerator DoForDuration(float duration, Action<float> step)
        {
            float start = Time.time;
            while (Time.time - start < duration)
            {
                step((Time.time - start) / duration);
                yield return null;
            }
            step(1f);
        }

        /// <summary>
        /// Fades the alpha of every CanvasRenderer under the transform from one value to another over
        /// seconds (real time), reporting each alpha to onAlpha.
        /// </summary>
        public static IEnumerator Fade(Transform transform, float to, float seconds, float from, Action<float> onAlpha = null)
        {
            float start = Time.realtimeSinceStartup;
            float alpha = from;
            while (true)
            {
                float t = seconds > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - start) / seconds) : 1f;
                alpha = Mathf.Lerp(from, to, t);
                foreach (CanvasRenderer renderer in transform.GetComponentsInChildren<CanvasRenderer>(true))
                {
                    renderer.SetAlpha(alpha);
                }
                if (onAlpha != null)
                {
                    onAlpha(alpha);
                }
                if (t >= 1f)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
}
