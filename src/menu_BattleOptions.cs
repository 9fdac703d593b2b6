using UnityEngine;

/// <summary>
/// The battle's options menu: auto battle (kept in PlayerPrefs), game speed and flee.
/// </summary>
public class menu_BattleOptions : MonoBehaviour
{
    public static readonly string GAME_AUTOBATTLE_KEY = "game_autobattle";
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

    public static bool IsAutoBattleOn()
    {
        return PlayerPrefs.GetInt(GAME_AUTOBATTLE_KEY, 0) != 0;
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
    /// Leaves the battle at once, as lost.
    /// </summary>
    public void FleeNoQuestionsAsked()
    {
        Time.timeScale = 1f;
        if (BattleManager.Instance() != null)
        {
            BattleManager.Instance().EndBattle(false);
        }
    }
}
