using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Game-wide helpers: number formatting, user names from the server, dates, easing and effect
/// lifetimes.
/// </summary>
public static class GameUtil
{
    /// <summary>
    /// Seconds a load may take before its spinner shows.
    /// </summary>
    public const float LOADING_SPINNER_THRESHOLD_DURATION = 0.5f;

    /// <summary>
    /// Seconds an effect without particle systems is kept.
    /// </summary>
    public const float DEFAULT_EFFECT_LIFETIME = 2f;

    /// <summary>
    /// The number with thousands separators: 1234567 gives "1,234,567".
    /// </summary>
    public static string FormatNumber(int number)
    {
        return number.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The server writes characters outside ASCII as \uXXXX escapes; this turns them back.
    /// </summary>
    public static string DecodeNonAsciiString(this string text)
    {
        if (text == null)
        {
            return null;
        }
        return Regex.Replace(text, @"\\u([0-9A-Fa-f]{4})",
            m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToString());
    }

    public static bool isDateWithin(DateTime date, DateTime start, DateTime end)
    {
        return date >= start && date <= end;
    }

    /// <summary>
    /// A CSS-style cubic Bézier easing curve through (0,0), (x1,y1), (x2,y2), (1,1): the curve's y at
    /// the point whose x is t.
    /// </summary>
    public static float CubicBezier(float t, float x1, float y1, float x2, float y2)
    {
        float u = t;
        for (int i = 0; i < 8; i++)
        {
            float x = Bezier(u, x1, x2) - t;
            float dx = BezierSlope(u, x1, x2);
            if (Math.Abs(x) < 0.0001f || Math.Abs(dx) < 0.000001f)
            {
                break;
            }
            u -= x / dx;
        }
        return Bezier(Mathf.Clamp01(u), y1, y2);
    }

    private static float Bezier(float u, float p1, float p2)
    {
        float v = 1f - u;
        return 3f * v * v * u * p1 + 3f * v * u * u * p2 + u * u * u;
    }

    private static float BezierSlope(float u, float p1, float p2)
    {
        float v = 1f - u;
        return 3f * v * v * p1 + 6f * v * u * (p2 - p1) + 3f * u * u * (1f - p2);
    }

    /// <summary>
    /// How long the effect plays: its longest particle system's duration plus particle lifetime.
    /// </summary>
    public static float CalculateEffectLifetime(GameObject effect)
    {
        float lifetime = 0f;
        foreach (ParticleSystem particles in effect.GetComponentsInChildren<ParticleSystem>(true))
        {
            lifetime = Math.Max(lifetime, particles.duration + particles.startLifetime);
        }
        return lifetime > 0f ? lifetime : DEFAULT_EFFECT_LIFETIME;
    }
}
