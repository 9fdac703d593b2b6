/*
 * The interface parts that tutorials lock, unlock and highlight. Each UITutorialStateHandler names
 * one; UITutorialStateManager keeps their state by this type. The underlying type must stay int:
 * IntroTutorialManager unboxes Enum.GetValues entries through int.
 */
public enum UITutorialType
{
    Arena_Fight,
    Back_Button,
    Combat_DefeatScreen,
    Combat_HeroInfo,
    Combat_Options,
    HeroMenu_SkillListItem,
    HeroMenu_SkillUpradeButton,
    Village_ButtonArena,
    Village_ButtonGoals,
    Village_ButtonGuild,
    Village_ButtonHeroes,
    Village_ButtonMail,
    Village_ButtonOptions,
    Village_ButtonQuests,
    Village_ButtonShop,
    Village_ButtonSummon,
    Village_ButtonSummonHitbox,
    Village_ButtonWorld,
    Village_DraftDungeon,
    Village_DraftDungeonFight,
    Village_HeroRankupButton,
    Village_MapHardMode,
    Village_MapHeroSelectFight,
    Village_MapPropertyButton,
    Village_SideQuestAutoTeam,
    Village_SideQuestCollect,
    Village_SideQuestGo,
    Village_SideQuestGoTutorial,
    Village_SideQuestPickQuestTutorial,
    Village_SideQuestSelectFight,
    Village_TopUI
}
