/*
 * Maps a trophy kind to its sprite name: tournament trophies get the tournament icon, and all
 * others get the regular PVP one.
 */
namespace UI
{
    /// <summary>
    /// Sprite names for the UI.
    /// </summary>
    public static class Util
    {
        public const string PVP_TROPHY_ICON = "UI_Icon_Trophy";
        public const string TOURNAMENT_TROPHY_ICON = "UI_Icon_TournamentTrophy";

        public static string GetPVPTrophyIcon(bool tournament)
        {
            return tournament ? TOURNAMENT_TROPHY_ICON : PVP_TROPHY_ICON;
        }
    }
}
