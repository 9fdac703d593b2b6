/// <summary>
/// Battle energy: the user's stamina pool 1 (see StaminaPool), with the GSProperties "stamina max" and
/// "stamina seconds per point". A new amount is shown in the village header.
/// </summary>
public class StaminaManager : Singleton<StaminaManager>
{
    private readonly StaminaPool m_Pool = new StaminaPool(1, "stamina max", 30f, "stamina seconds per point", 300f);

    public void SetStamina(float stamina)
    {
        m_Pool.Set(stamina);
        if (VillageManager.Instance != null && VillageManager.Instance.m_villageMain != null)
        {
            VillageManager.Instance.m_villageMain.StaminaUpdated(stamina, GetStaminaMax());
        }
    }

    public float GetStamina()
    {
        return m_Pool.Get(SetStamina);
    }

    public float GetStaminaMax()
    {
        return m_Pool.Max();
    }

    public float GetSecondsUntilFullStam()
    {
        return m_Pool.SecondsUntilFull(GetStamina());
    }

    public override void Reset()
    {
        m_Pool.Reset();
    }
}
