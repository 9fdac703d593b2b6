// Stand-in for the DOTween plug-in: the DO... shortcuts on engine components that the code calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = from + (endValue - from) * t;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return t => target.color = new Color(from.r + (endValue.r - from.r) * t, from.g + (endValue.g - from.g) * t,
                    from.b + (endValue.b - from.b) * t, from.a + (endValue.a - from.a) * t);
            });
        }

        /// <summary>
        /// DOTween's DOLocalMove also takes an optional snapping flag that rounds the moved values
        /// to whole numbers; this stub has no such parameter and never rounds.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Lerp(from, new Vector3(endValue, endValue, endValue), t);
            });
        }

        /// <summary>
        /// As with DOLocalMove, DOTween's DOAnchorPos has an optional snapping flag that this stub
        /// lacks.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return t => target.anchoredPosition = new Vector2(from.x + (endValue.x - from.x) * t, from.y + (endValue.y - from.y) * t);
            });
        }

        private static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
        }
    }
}
