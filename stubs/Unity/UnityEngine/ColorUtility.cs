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

        // Accepts "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" and the colour names Unity knows.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (htmlString[0] != '#')
            {
                switch (htmlString.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "green": color = Color.green; return true;
                    case "blue": color = Color.blue; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "yellow": color = Color.yellow; return true;
                    case "cyan": color = Color.cyan; return true;
                    case "magenta": color = Color.magenta; return true;
                    case "grey":
                    case "gray": color = Color.grey; return true;
                    case "clear": color = Color.clear; return true;
                    default: return false;
                }
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            uint value;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            color = new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }

        private static int ToByte(float f)
        {
            return (int)Math.Round(Mathf.Clamp01(f) * 255f);
        }
    }
}
