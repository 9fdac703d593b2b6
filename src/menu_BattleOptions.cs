using UnityEngine;

/// <summary>
/// The battle's options menu: auto battle (kept in PlayerPrefs), game speed and flee.
/// </summary>
public class menu_BattleOptions : MonoBehaviour
{
    public static readonly string GAME_AUTOBATTLE_KEY = "BattleOptions_AutoBattle";
    public static readonly string GAME_SPEED_KEY = "game_speed";
    public static bool s_FullDamageBreakdownOn = false;

    private static menu_BattleOptions s_Instance;
    public float[] m_GameSpeeds = { 1f, 1.5f, 2f };
    private int m_GameSpeed;

    public static menu_BattleOptions Get()
    {
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;
    }

    /// <summary>
    /// A test battle with full AI is always on auto.
    /// </summary>
    public static bool IsAutoBattleOn()
    {
        return BattleInitData.fullAIOverride || PlayerPrefs.GetInt(GAME_AUTOBATTLE_KEY, 0) != 0;
    }

    public static void ToggleAutoBattle(bool on)
    {
        PlayerPrefs.SetInt(GAME_AUTOBATTLE_KEY, on ? 1 : 0);
        if (on && BattleManager.Instance() != null)
        {
            BattleManager.Instance().AutoBattleActivated();
        }
    }

    public int GetGameSpeed()
    {
        return m_GameSpeed;
    }

    /// <summary>
    /// Sets the speed index and the time scale it stands for.
    /// </summary>
    public void ChangeGameSpeed(int speed)
    {
        m_GameSpeed = Mathf.Clamp(speed, 0, m_GameSpeeds.Length - 1);
        PlayerPrefs.SetInt(GAME_SPEED_KEY, m_GameSpeed);
        Time.timeScale = m_GameSpeeds[m_GameSpeed];
    }

    public void InitGameSpeed()
    {
        ChangeGameSpeed(PlayerPrefs.GetInt(GAME_SPEED_KEY, 0));
    }

    /// <summary>
    /// The battle's speed ends with the battle.
    /// </summary>
    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
            Core.TimeScaleManager.SetBaseTimeScale(1f);
        }
    }

    /// <summary>
    /// Leaves the battle at once, as lost: the server hears of the loss (not for a test battle)
    /// and the battle goes back to the village, or to the tester.
    /// </summary>
    public void FleeNoQuestionsAsked()
    {
        Time.timeScale = 1f;
        BattleManager battleManager = BattleManager.Instance();
        if (battleManager != null)
        {
            battleManager.EndBattle(false);
            if (!BattleInitData.isBattleTest)
            {
                ServerManager.Instance.SendMSG_battleOver(false, new ServerObjects.FriendshipObj[0], null, null, battleManager.currentWave, null);
            }
        }
        Debug.Log("Fled the battle");
        Singleton<PostBattleClearManager>.Instance.EnterVillage();
    }
}
