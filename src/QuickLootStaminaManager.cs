/// <summary>
/// Quick-loot energy: the user's stamina pool 2 (see StaminaPool), with the GSProperties "quick loot
/// stamina max" and "quick loot stamina seconds per point".
/// </summary>
public class QuickLootStaminaManager : Singleton<QuickLootStaminaManager>
{
    private readonly StaminaPool m_Pool = new StaminaPool(2, "quick loot stamina max", 5f, "quick loot stamina seconds per point", 3600f);

    public void SetQuickLootStamina(float stamina)
    {
        m_Pool.Set(stamina);
    }

    public float GetQuickLootStamina()
    {
        return m_Pool.Get(SetQuickLootStamina);
    }

    public float GetSecondsUntilFullQuickLootStam()
    {
        return m_Pool.SecondsUntilFull(GetQuickLootStamina());
    }

    public override void Reset()
    {
        m_Pool.Reset();
    }
}
