using UnityEngine;

/// <summary>
/// One battle checkpoint on a challenge event's path: its battle, the reward it gives and whether
/// it is beaten and its reward collected. EventChallengeTooltip shows its reward.
/// </summary>
public class listItem_EventChallengeCheckpoint : MonoBehaviour
{
    /// <summary>Where the reward tooltip is placed.</summary>
    public Transform tooltipPosition;

    public GSChallengeEventBattle challengeBattle;
    public GSItem rewardItem;
    /// <summary>The hero the reward (hero or hero token) is of.</summary>
    public GSCharacter staticCharacter;

    public bool beaten;
    public bool collected;
}
