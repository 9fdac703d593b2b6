/*
 * The summoner: the player drags a summon key onto the altar to summon a hero. In the tutorial the
 * menu waits for that drag (isDoingTutorialDrag) and may summon a given hero directly.
 */
using ServerObjects;
using UnityEngine.UI;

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
    /// The summon result panel and the summoned hero's name on it.
    /// </summary>
    public subMenu_SummonResult m_SummonResult;
    public Text m_SummonedHeroText;

    /// <summary>
    /// Starts the tutorial key drag; isDoingTutorialDrag stays set until the key is dropped.
    /// </summary>
    public void DoTutorialWaitForDrag(bool requireKeyItem)
    {
        isDoingTutorialDrag = true;
    }

    /// <summary>
    /// Plays the summon of hero with heroPieceQuantity pieces: the server gives the hero, or its
    /// pieces (tokens) when the user already owns it, and the result panel shows it.
    /// </summary>
    public void SummonHero(Character hero, int heroPieceQuantity, string source)
    {
        ServerManager.Instance.SendMSG_summonHero(hero.classID, heroPieceQuantity, source, delegate (ServerObj_Response response)
        {
            if (response == null || !response.success)
            {
                return;
            }
            LocalUser user = BlitzHelper.currentUser;
            if (response.unitsAdded != null)
            {
                foreach (Unit unit in response.unitsAdded)
                {
                    user.units[response.unitID] = Character.FromCharacter(GSCharacter.ByClassID(unit.classID), unit.exp, unit.rank, response.unitID, unit.unitKeys);
                }
            }
            m_SummonedHeroText.text = hero.localizedDisplayName + " " + hero.localizedName;
            m_SummonResult.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Re-reads the summon keys after the reset timers changed.
    /// </summary>
    public void ForceCheckKeys()
    {
        summonKeyCount = BlitzHelper.currentUser.GetItemCategoryCount(GSItem.Item_Type.SummonKeys);
    }
}
