/*
 * Holds the UI colours as fixed values, plus lookups that turn hex text, a rarity number or an
 * affinity name into a colour. Each lookup returns white or a clamped entry rather than failing on
 * bad input.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's UI colours.
/// </summary>
public static class ColorConstants
{
    public static readonly Color buttonYellow = new Color(1f, 0.8f, 0.2f, 1f);
    public static readonly Color buttonRed = new Color(0.85f, 0.2f, 0.2f, 1f);
    public static readonly Color buttonBlue = new Color(0.2f, 0.5f, 0.9f, 1f);
    public static readonly Color buttonGreen = new Color(0.3f, 0.75f, 0.3f, 1f);
    public static readonly Color buttonGrey = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static readonly Color outOfResources = new Color(1f, 0.3f, 0.3f, 1f);
    public static readonly Color skillNameYellow = new Color(1f, 0.85f, 0.3f, 1f);
    public static readonly Color xpBarRewardGain = new Color(0.4f, 0.9f, 1f, 1f);
    public static readonly Color androidNotificationColor = new Color(0.55f, 0.2f, 0.8f, 1f);

    /// <summary>
    /// RarityColor clamps the index, so a negative rarity gets the first entry and a rarity of 6 or
    /// more gets the last.
    /// </summary>
    private static readonly Color[] s_RarityColors =
    {
        new Color(0.75f, 0.75f, 0.75f, 1f),
        new Color(0.3f, 0.8f, 0.3f, 1f),
        new Color(0.25f, 0.55f, 1f, 1f),
        new Color(0.7f, 0.3f, 0.95f, 1f),
        new Color(1f, 0.6f, 0.1f, 1f),
        new Color(1f, 0.25f, 0.25f, 1f)
    };

    /// <summary>
    /// Colour from "RRGGBB" or "RRGGBBAA", with or without a leading '#'; white when unreadable.
    /// </summary>
    public static Color FromHex(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return Color.white;
        }
        // Every leading '#' is removed, so "##FF0000" reads like "FF0000".
        hex = hex.TrimStart('#');
        uint value;
        // The length check is needed because TryParse alone would accept short text such as "FFF".
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            // Six digits hold RRGGBB; shifting by 8 bits and adding full alpha gives RRGGBBAA,
            // e.g. "FF8000" becomes 0xFF8000FF.
            value = (value << 8) | 0xFF;
        }
        // The bytes are read from highest to lowest as red, green, blue and alpha, each scaled to
        // 0–1; 0x80 gives 128/255, about 0.502.
        return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }

    /// <summary>
    /// Colour of a rarity (0 common, rising); the highest colour for rarities beyond the list.
    /// </summary>
    public static Color RarityColor(int rarity)
    {
        return s_RarityColors[Mathf.Clamp(rarity, 0, s_RarityColors.Length - 1)];
    }

    public static Color GetAffinityColor(string affinity)
    {
        // Matching is exact and case-sensitive, so "Fire" or null falls to white.
        switch (affinity)
        {
            case "fire":
                return new Color(0.9f, 0.3f, 0.2f, 1f);
            case "water":
                return new Color(0.2f, 0.5f, 0.9f, 1f);
            case "earth":
                return new Color(0.4f, 0.7f, 0.3f, 1f);
            case "light":
                return new Color(1f, 0.9f, 0.5f, 1f);
            case "dark":
                return new Color(0.5f, 0.3f, 0.6f, 1f);
            default:
                return Color.white;
        }
    }
}
