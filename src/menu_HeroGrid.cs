using UnityEngine;

/// <summary>
/// The hero collection grid; a tap on a hero the user doesn't own opens its info.
/// </summary>
public class menu_HeroGrid : GameMenu
{
    public void LockedUnitSelected(GSCharacter character)
    {
        Character preview = Character.FromCharacter(character, 0, 1);
        VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, (menu) => { menu.Setup(preview, false); });
    }
}
