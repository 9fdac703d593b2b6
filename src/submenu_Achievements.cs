/*
 * The achievements tab of menu_DailyGoalsAndAchievements: lists its achievements (a row each, with its progress and reward) as the daily goals tab lists its quests.
 */
public class submenu_Achievements : submenu_DailyGoals
{
}
