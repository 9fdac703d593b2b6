/*
 * Keeps the currency balance by id and tells the game when it changes. updateCurrency measures the
 * change against the balance read before, replaces the cached copy, hands the new dictionary to
 * the signed-in user, refreshes the village header and then raises OnCurrencyUpdate. Reads prefer
 * the signed-in user's dictionary over the cache.
 */
using System.Collections.Generic;
using Constants;

/// <summary>
/// The player's currencies (ids 1 = crowns, 2 = coins) and the event raised when they change.
/// </summary>
public static class CurrencyManager
{
    public enum CurrencyType
    {
        crowns = 1,
        coins = 2
    }

    public delegate void CurrencyUpdate(long crownChange, long coinChange, string source);

    public static event CurrencyUpdate OnCurrencyUpdate;

    private static readonly Dictionary<int, long> s_Currencies = new Dictionary<int, long>();

    /// <summary>
    /// Takes the currencies as now held (the signed-in user's balance becomes them): the village header
    /// shows them, and the change of crowns and coins is reported.
    /// </summary>
    public static void updateCurrency(Dictionary<int, long> currencies, string source)
    {
        // The old balance may be the cache itself, which is cleared below, so the changes are
        // taken first; from 100 crowns to 130 the change is 30.
        Dictionary<int, long> before = CurrentCurrencies();
        long crownChange = Get(currencies, (int)CurrencyType.crowns) - Get(before, (int)CurrencyType.crowns);
        long coinChange = Get(currencies, (int)CurrencyType.coins) - Get(before, (int)CurrencyType.coins);
        s_Currencies.Clear();
        foreach (KeyValuePair<int, long> currency in currencies)
        {
            s_Currencies[currency.Key] = currency.Value;
        }
        if (BlitzHelper.currentUser != null)
        {
            BlitzHelper.currentUser.currency = currencies;
        }
        if (VillageManager.Instance != null && VillageManager.Instance.m_villageMain != null)
        {
            VillageManager.Instance.m_villageMain.CurrencyUpdated(Get(currencies, (int)CurrencyType.crowns), Get(currencies, (int)CurrencyType.coins));
        }
        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate(crownChange, coinChange, source);
        }
    }

    public static long getCurrency(CurrencyType type)
    {
        return Get(CurrentCurrencies(), (int)type);
    }

    /// <summary>
    /// Looks up by the enum's numeric value.
    /// </summary>
    public static long getCurrency(GSConstants.CurrencyType type)
    {
        return Get(CurrentCurrencies(), (int)type);
    }

    private static Dictionary<int, long> CurrentCurrencies()
    {
        return BlitzHelper.currentUser != null ? BlitzHelper.currentUser.currency : s_Currencies;
    }

    private static long Get(Dictionary<int, long> currencies, int id)
    {
        long amount;
        // A null dictionary or a missing id gives 0, so a currency newly present counts fully as
        // change.
        return currencies != null && currencies.TryGetValue(id, out amount) ? amount : 0;
    }
}
