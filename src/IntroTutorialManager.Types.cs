/*
 * Declares a nested enum of conditional tutorial kinds and a parameterless void delegate type
 * named TutorialEnded. Each enum member takes an implicit value counting up from 0 in declaration
 * order.
 */
using I2.Loc;
using Newtonsoft.Json;
using ServerObjects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class IntroTutorialManager : MonoBehaviour
{
    public enum ConditionalTutType
    {
        RANKUP,
        FIRST_DEFEAT,
        FIRST_PET,
        ARENA_START_FIRST_BATTLE,
        ARENA_POST_START,
        ARENA_END,
        SKILL_GEM,
        PRE_CAER_PROPERTY,
        /// <summary>
        /// NONE sits in the middle of the list with value 8. Inserting a member anywhere shifts the
        /// numbers of every member after it.
        /// </summary>
        NONE,
        HARDMODE,
        SLOT4UNLOCK,
        SUMMONER_REVIEW,
        ARENA_START_FIRST_WIN,
        SIDEQUEST_PART1START,
        SIDEQUEST_PART1SPEEDUP,
        SIDEQUEST_PART1COLLECT,
        SIDEQUEST_PART1END,
        SIDEQUEST_PART2START,
        SIDEQUEST_PART2END,
        SIDEQUEST_FIRSTLOSS,
        DRAFTDUNGEON_PART1START,
        LOOT_TOKEN,
        QUICK_LOOT,
        SPEED_AND_AUTOPLAY
    }

    public delegate void TutorialEnded();
}
