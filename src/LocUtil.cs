using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// Localized texts from I2: a term's translation in the current language, with {0}-style
/// arguments filled in. A term without translation reads as the term itself, its arguments after it
/// when it has no places for them.
/// </summary>
public static class LocUtil
{
    public static string Localize(string term, params object[] args)
    {
        if (string.IsNullOrEmpty(term))
        {
            return term;
        }
        string text = LocalizationManager.GetTranslation(term);
        if (string.IsNullOrEmpty(text))
        {
            // Untranslated: the term, with its arguments in its places, else after it, so that no value is lost.
            text = term;
            if (args != null && args.Length > 0 && !term.Contains("{0}"))
            {
                return term + " " + string.Join(" ", args);
            }
        }
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }

    /// <summary>
    /// The translation of a value taken from the data (a rarity, race or affinity name).
    /// </summary>
    public static string LocalizeEnum(string value)
    {
        return Localize(value);
    }

    public static void AssignText(this Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }

    public static void LocalizeAndAssignText(this Text text, string term, params object[] args)
    {
        AssignText(text, Localize(term, args));
    }

    public static void LocalizeAndAssignText(this Text text, Localize.TermModification modification, string term, params object[] args)
    {
        string value = Localize(term, args);
        switch (modification)
        {
            case I2.Loc.Localize.TermModification.ToUpper:
                value = value.ToUpper();
                break;
            case I2.Loc.Localize.TermModification.ToLower:
                value = value.ToLower();
                break;
        }
        AssignText(text, value);
    }
}
