/*
 * The arena menu: the player's rank and the fight button that opens the versus screen.
 */
using System.Linq;
using UnityEngine.UI;

public class menu_Pvp : GameMenu
{
    public Button fightButton;
    public Text m_TrophyText;
    public Text m_RankText;
    /// <summary>
    /// The results screen after a brawl or a season, shown when the brawl reply holds them.
    /// </summary>
    public subMenu_SeasonsLeaderboard m_SeasonsLeaderboard;

    /// <summary>
    /// Loads the player's arena standing and opponents from the server.
    /// </summary>
    public void Setup()
    {
        m_TrophyText.text = BlitzHelper.currentUser.pvpTrophies.ToString();
        m_RankText.text = "-";
        fightButton.onClick.RemoveAllListeners();
        fightButton.onClick.AddListener(ButtonFight);
        Singleton<BrawlManager>.Instance.GetBrawl(delegate(BrawlManager.Brawl brawl)
        {
            BrawlUser self = brawl != null && brawl.users != null ? brawl.users.FirstOrDefault(x => x.userID == BlitzHelper.currentUser.ID) : null;
            if (self != null)
            {
                m_RankText.text = self.rank.ToString();
            }
        }, m_SeasonsLeaderboard.Setup);
    }

    /// <summary>
    /// Finds the opponent on offer; when one is found the versus screen opens with the team select on it.
    /// </summary>
    public void ButtonFight()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Singleton<LoadingManager>.Instance.EnableInputBlocker();
        Singleton<BrawlManager>.Instance.FindOpponent(OnMatchFound);
    }

    private void OnMatchFound(ServerObjects.ServerObj_Response response)
    {
        if (response == null || !response.success || response.oppData == null || response.oppData.Length == 0)
        {
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            return;
        }
        VillageManager.Instance.OpenMenu<menu_PvpVersusMenu>(VillageManager.MenuType.Menu_PvpVersus, delegate(menu_PvpVersusMenu menu)
        {
            menu.teamSelect.Initialize(response);
        });
    }
}
