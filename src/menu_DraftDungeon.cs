/*
 * The draft dungeon menu and its fight button.
 */
using UnityEngine.UI;

public class menu_DraftDungeon : GameMenu
{
    public Button m_FightButton;
}
