using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event menu of a challenge event (ChallengeEvent), opened from its HUD badge. Besides the event
/// popup it lays out one checkpoint per battle of the event (GSChallengeEventBattle rows naming
/// it, in battleIndex order); tapping a checkpoint shows its reward in the tooltip, and tapping the
/// tooltip closes it. Its action button fights the event's next battle.
/// </summary>
public class Menu_EventChallenge : EventMenu<ChallengeEvent>
{
    [SerializeField] private Transform m_CheckpointParent;
    [SerializeField] private listItem_EventChallengeCheckpoint m_CheckpointPrefab;
    [SerializeField] private EventChallengeTooltip m_TooltipPrefab;

    private List<listItem_EventChallengeCheckpoint> m_Checkpoints = new List<listItem_EventChallengeCheckpoint>();
    private EventChallengeTooltip m_Tooltip;

    protected override void OnSetUp()
    {
        foreach (listItem_EventChallengeCheckpoint old in m_Checkpoints)
        {
            Destroy(old.gameObject);
        }
        m_Checkpoints.Clear();

        List<GSChallengeEventBattle> battles = new List<GSChallengeEventBattle>();
        foreach (GSChallengeEventBattle battle in GSStaticData<GSChallengeEventBattle>.data.Values)
        {
            if (battle.challengeEventID == m_Event.id)
            {
                battles.Add(battle);
            }
        }
        battles.Sort((a, b) => a.battleIndex.CompareTo(b.battleIndex));

        foreach (GSChallengeEventBattle battle in battles)
        {
            listItem_EventChallengeCheckpoint checkpoint = Instantiate(m_CheckpointPrefab, m_CheckpointParent);
            checkpoint.challengeBattle = battle;
            // The reward shown is the hero or hero token that the battle's reward item gives.
            foreach (DB.CraftingDB.QuantityChanceItem qc in DB.CraftingDB.FlattenItemQC(battle.rewardItemID))
            {
                ItemCategory category = (ItemCategory)qc.item.category;
                if (category == ItemCategory.Unit || category == ItemCategory.UnitPiece)
                {
                    checkpoint.rewardItem = qc.item;
                    checkpoint.staticCharacter = HeroOf(qc.item);
                    break;
                }
            }
            m_Checkpoints.Add(checkpoint);
        }
    }

    /// <summary>
    /// The checkpoint of the battle with that index (its prefab button) shows its reward tooltip.
    /// </summary>
    public void CheckpointTapped(int battleIndex)
    {
        listItem_EventChallengeCheckpoint checkpoint = m_Checkpoints.Find(x => x.challengeBattle.battleIndex == battleIndex);
        if (checkpoint == null || checkpoint.rewardItem == null)
        {
            return;
        }
        if (m_Tooltip == null)
        {
            m_Tooltip = Instantiate(m_TooltipPrefab);
        }
        m_Tooltip.gameObject.SetActive(true);
        m_Tooltip.Setup(checkpoint, x => m_Tooltip.Close());
    }

    /// <summary>
    /// The event's fight (its action button): its first battle not yet beaten, else its last, in the map's hero picker;
    /// the picker's fight starts that battle with the picked heroes.
    /// </summary>
    protected override void OnActionButtonClicked()
    {
        if (m_Checkpoints.Count == 0)
        {
            return;
        }
        listItem_EventChallengeCheckpoint next = m_Checkpoints.Find(x => !DB.BattleDB.BattleIsBeaten(x.challengeBattle.battleID)) ?? m_Checkpoints[m_Checkpoints.Count - 1];
        GSChallengeEventBattle battle = next.challengeBattle;
        menu_Map.OpenHeroPicker(picker => picker.SetUpChallengeEventBattle(battle, () => BattleStart.StartPveBattle(battle.battleID, menu_Map.PickedHeroes(picker)), null, null));
    }

    /// <summary>
    /// The hero of a hero item (its class id is the item's ID) or of a hero token.
    /// </summary>
    private static GSCharacter HeroOf(GSItem item)
    {
        foreach (GSCharacter hero in GSStaticData<GSCharacter>.data.Values)
        {
            if (((ItemCategory)item.category == ItemCategory.Unit && hero.classID == item.ID) || hero.tokenItemID == item.ID)
            {
                return hero;
            }
        }
        return null;
    }
}
