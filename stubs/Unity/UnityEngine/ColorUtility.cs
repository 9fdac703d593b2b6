// Stand-in for the Unity engine: UnityEngine.ColorUtility, conversions between colours and HTML strings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return ToHtmlStringRGB(color) + ToByte(color.a).ToString("X2");
        }

        private static int ToByte(float f)
        {
            return (int)Math.Round(Mathf.Clamp01(f) * 255f);
        }
    }
}
