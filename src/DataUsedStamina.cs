/// <summary>
/// One stamina pool as the server keeps it: the amount used and when it was last used.
/// </summary>
public class DataUsedStamina
{
    public int staminaID;
    public int used;
    public long lastUsedTS;

    public DataUsedStamina()
    {
    }

    public DataUsedStamina(int staminaID, int used, long lastUsedTS)
    {
        this.staminaID = staminaID;
        this.used = used;
        this.lastUsedTS = lastUsedTS;
    }
}
