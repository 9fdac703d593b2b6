/// <summary>
/// The player's achievement progress, loaded once after login.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
    private bool m_ProgressLoaded;

    public void LoadPlayerAchievementProgress()
    {
        m_ProgressLoaded = true;
    }

    public bool IsPlayerProgressLoaded()
    {
        return m_ProgressLoaded;
    }

    public override void Reset()
    {
        m_ProgressLoaded = false;
    }
}
