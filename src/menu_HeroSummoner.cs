/*
 * The summoner: the player drags a summon key onto the altar to summon a hero. In the tutorial the
 * menu waits for that drag (isDoingTutorialDrag) and may summon a given hero directly.
 */
public class menu_HeroSummoner : GameMenu
{
    public bool isDoingTutorialDrag;
    /// <summary>
    /// Set by the tutorial's second key drag, which summons the centaur.
    /// </summary>
    public bool isTutorialCentuar;
    /// <summary>
    /// The summon keys the player holds, as last read by ForceCheckKeys.
    /// </summary>
    public int summonKeyCount;

    /// <summary>
    /// Starts the tutorial key drag; isDoingTutorialDrag stays set until the key is dropped.
    /// </summary>
    public void DoTutorialWaitForDrag(bool requireKeyItem)
    {
        isDoingTutorialDrag = true;
    }

    /// <summary>
    /// Plays the summon of hero with heroPieceQuantity pieces.
    /// </summary>
    public void SummonHero(Character hero, int heroPieceQuantity, string source)
    {
        throw new System.NotImplementedException("menu_HeroSummoner.SummonHero");
    }

    /// <summary>
    /// Re-reads the summon keys after the reset timers changed.
    /// </summary>
    public void ForceCheckKeys()
    {
        summonKeyCount = BlitzHelper.currentUser.GetItemCategoryCount(GSItem.Item_Type.SummonKeys);
    }
}
