// Stand-in for the I2 Localization plug-in: the generated ScriptLocalization with the terms the code reads.
using System.Runtime.CompilerServices;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's text in the current language; a term that no loaded source has reads as its
        /// own name.
        /// </summary>
        public static string Get(string Term)
        {
            // I2's Get also takes optional arguments for fixing right-to-left text and applies
            // that fixing; this stub takes only the term and returns the text unchanged.
            return LocalizationManager.GetTranslation(Term) ?? Term;
        }

        private static string Term([CallerMemberName] string term = null)
        {
            return Get(term);
        }

        public static string Data_GSSkill_description_StealTokenResetsIn => Term();
        public static string TXT_SCRIPTS_AccountConflict_Description => Term();
        public static string TXT_SCRIPTS_AccountConflict_FoundWantToLoad => Term();
        public static string TXT_SCRIPTS_AccountConflict_ReplaceAccount => Term();
        public static string TXT_SCRIPTS_AccountConflict_ReplaceStoredProgress => Term();
        public static string TXT_SCRIPTS_BattleUI_Invulnerable => Term();
        public static string TXT_SCRIPTS_BattleUI_Miss => Term();
        public static string TXT_SCRIPTS_BattleUI_Reflected => Term();
        public static string TXT_SCRIPTS_BattleUI_Revive => Term();
        public static string TXT_SCRIPTS_BattleUI_StealToken_Failure => Term();
        public static string TXT_SCRIPTS_BattleUI_StealToken_InvalidRarity => Term();
        public static string TXT_SCRIPTS_BattleUI_StealToken_StealLimitReached => Term();
        public static string TXT_SCRIPTS_BattleUI_StealToken_Success => Term();
        public static string TXT_SCRIPTS_Connection_Banned => Term();
        public static string TXT_SCRIPTS_Connection_Contact => Term();
        public static string TXT_SCRIPTS_Connection_CouldNotConnect => Term();
        public static string TXT_SCRIPTS_Connection_ErrorLoadingCharacters => Term();
        public static string TXT_SCRIPTS_Connection_Issue => Term();
        public static string TXT_SCRIPTS_Connection_PleaseRetryBattleLater => Term();
        public static string TXT_SCRIPTS_DraftDungeon_BattleNumber => Term();
        public static string TXT_SCRIPTS_Feedback_Issue => Term();
        public static string TXT_SCRIPTS_Feedback_NotSent => Term();
        public static string TXT_SCRIPTS_Feedback_Sent => Term();
        public static string TXT_SCRIPTS_Feedback_ThankYou => Term();
        public static string TXT_SCRIPTS_Generic_Battle => Term();
        public static string TXT_SCRIPTS_Generic_LV => Term();
        public static string TXT_SCRIPTS_Generic_Reward => Term();
        public static string TXT_SCRIPTS_Generic_UnknownUser => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Goblin => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_GuildLeader => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_KeyMaster => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Lancer => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Mercenary => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Officer => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Reaper => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Scaleguard => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_Scholar => Term();
        public static string TXT_SCRIPTS_GuildMemberItem_ViceLeader => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotDemote => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotDemoteHigherRank => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotKick => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotKickHigherRank => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotPromote => Term();
        public static string TXT_SCRIPTS_GuildMembers_CannotPromoteHigherRank => Term();
        public static string TXT_SCRIPTS_GuildMembers_LeaveGuild => Term();
        public static string TXT_SCRIPTS_GuildMembers_Private => Term();
        public static string TXT_SCRIPTS_GuildMembers_Public => Term();
        public static string TXT_SCRIPTS_GuildMembers_SureWantToLeave => Term();
        public static string TXT_SCRIPTS_HeroPicker_UnlocksAt => Term();
        public static string TXT_SCRIPTS_ItemDetails_Hero => Term();
        public static string TXT_SCRIPTS_ItemDetails_Token => Term();
        public static string TXT_SCRIPTS_Options_ID => Term();
        public static string TXT_SCRIPTS_OutOfCurrency_KitsuneMessage => Term();
        public static string TXT_SCRIPTS_OutOfStamina_EnergyFull => Term();
        public static string TXT_SCRIPTS_OutOfStamina_FillsIn => Term();
        public static string TXT_SCRIPTS_PetStatName_Attack => Term();
        public static string TXT_SCRIPTS_PetStatName_Crit => Term();
        public static string TXT_SCRIPTS_PetStatName_CritDamage => Term();
        public static string TXT_SCRIPTS_PetStatName_Defense => Term();
        public static string TXT_SCRIPTS_PetStatName_Health => Term();
        public static string TXT_SCRIPTS_PetStatName_Skill => Term();
        public static string TXT_SCRIPTS_PetStatName_Speed => Term();
        public static string TXT_SCRIPTS_Rewards_Day => Term();
        public static string TXT_SCRIPTS_Rewards_Today => Term();
        public static string TXT_SCRIPTS_SideQuests_HeroesOnQuestsCantBeUsed => Term();
        public static string TXT_SCRIPTS_Skills_CooldownTurns => Term();
        public static string TXT_SCRIPTS_Tutorial_HealNatalia => Term();
        public static string TXT_SCRIPTS_Tutorial_UseYourHeal => Term();
        public static string TXT_UI_AccountConflict_AccountFound => Term();
        public static string TXT_UI_Generic_Cancel => Term();
        public static string TXT_UI_Generic_Level => Term();
        public static string TXT_UI_Generic_Loading => Term();
        public static string TXT_UI_Generic_No => Term();
        public static string TXT_UI_Generic_OKAY => Term();
        public static string TXT_UI_Generic_Yes => Term();
        public static string TXT_UI_Map_RESETSIN => Term();
        public static string TXT_UI_Options_PurchaseIssue => Term();
        public static string TXT_UI_Purchase_Error => Term();
        public static string TXT_UI_Village_Arena => Term();
        public static string TXT_UI_Village_Heroes => Term();
        public static string Text_Facebook_Id_Conflict_Desc => Term();
        public static string Text_Facebook_Id_Conflict_Title => Term();
        public static string Tutorial_PROPERTIES_CheckOutProperties => Term();
    }
}
