/// <summary>
/// A scheduled card-pick (tiered gacha) event; its id is the event_id of its GSTieredGacha and
/// GSTieredGachaItems rows. Its badge opens the card menu that GSEventBundle names for it.
/// </summary>
[System.Serializable]
public class TieredGacha : GSEventSchedulable<TieredGacha>
{
    public override void BadgeClicked()
    {
        VillageManager.MenuType menuType = EventMenuOpener.MenuTypeOf(this);
        if (menuType != VillageManager.MenuType.NONE)
        {
            VillageManager.Instance.OpenMenu<Menu_TieredGacha>(menuType, menu => menu.Init(id));
        }
    }
}
