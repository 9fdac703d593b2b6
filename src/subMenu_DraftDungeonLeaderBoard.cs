using UnityEngine;

/// <summary>
/// The weekly draft dungeon leaderboard; its rows are ListItem_DDLeaderboardPanel, and the one
/// last tapped is currentSelected.
/// </summary>
public class subMenu_DraftDungeonLeaderBoard : SubMenu
{
    public ListItem_DDLeaderboardPanel currentSelected { get; set; }
}
