using System;

/// <summary>
/// One hero in the donation list: its static data, the player's copy of it (null when not owned)
/// and whether it is the guild's bonus hero.
/// </summary>
public class DonationItemData : ScrollBox2DataSource
{
    public GSCharacter StaticCharacter;

    public DonationsPopup Popup;

    public Character CharacterInstance;

    public bool IsFavourite;

    public DonationItemData(GSCharacter staticCharacter, DonationsPopup popup, Character characterInstance, bool isFavourite)
    {
        StaticCharacter = staticCharacter;
        Popup = popup;
        CharacterInstance = characterInstance;
        IsFavourite = isFavourite;
    }

    public Type ListItemType()
    {
        return typeof(DonationListItem);
    }
}
