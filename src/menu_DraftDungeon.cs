/*
 * The draft dungeon menu and its fight button.
 */
using UnityEngine.UI;

public class menu_DraftDungeon : GameMenu
{
    public Button m_FightButton;

    /// <summary>
    /// The fight button: the run's battle in the map's hero picker, which lists the drafted heroes; the picker's fight
    /// starts that battle as a draft dungeon battle with the picked heroes.
    /// </summary>
    public void ButtonFight()
    {
        int battleID = DraftDungeonManager.Instance.GetBattleID();
        menu_Map.OpenHeroPicker(picker => picker.SetUpDraftDungeonBattle(GSBattleEnemy.GetBattleEnemies(battleID), () => BattleStart.StartPveBattle(battleID, menu_Map.PickedHeroes(picker), true), null, subMenu_HeroPicker.MAX_UNITS));
    }
}
