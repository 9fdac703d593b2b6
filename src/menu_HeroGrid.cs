using UnityEngine;

/// <summary>
/// The hero collection grid. Opening it opens the new-heroes strip when there are heroes the
/// user hasn't seen; a tap on a hero the user doesn't own opens its info.
/// </summary>
public class menu_HeroGrid : GameMenu
{
    public SubMenu_NewHeroes m_NewHeroes;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (BlitzHelper.currentUser != null)
        {
            m_NewHeroes.CheckIfMenuShouldOpen();
        }
    }

    public void LockedUnitSelected(GSCharacter character)
    {
        Character preview = Character.FromCharacter(character, 0, 1);
        VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, (menu) => { menu.Setup(preview, false); });
    }
}
