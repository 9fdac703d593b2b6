using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Event menu of an arena challenge (ArenaChallengeEvent), opened from its HUD badge. Its action button fights the
/// arena's opponent on offer.
/// </summary>
public class Menu_EventArenaChallenge : EventMenu<ArenaChallengeEvent>
{
    /// <summary>
    /// The opponent on offer, in the map's hero picker set up for PvP; the picker's fight sends the picked team as the
    /// player's defenders and starts the match.
    /// </summary>
    protected override void OnActionButtonClicked()
    {
        Singleton<BrawlManager>.Instance.FindOpponent(delegate(ServerObjects.ServerObj_Response response)
        {
            if (response == null || !response.success || response.oppData == null || response.oppData.Length == 0)
            {
                return;
            }
            ServerObjects.pvpOppData opponent = response.oppData[0];
            List<Character> enemies = opponent.units.Values.Select(u => Character.FromCharacter(GSCharacter.ByClassID(u.classID), u.exp, u.rank, u.unitID)).ToList();
            menu_Map.OpenHeroPicker(picker => picker.SetUpPvp(enemies, delegate
            {
                List<Character> heroes = menu_Map.PickedHeroes(picker);
                ServerManager.Instance.SendMSG_pvpSetPVPDefender(heroes.ConvertAll(h => h.unitID), heroes.ConvertAll(h => Mathf.RoundToInt(h.displayPower)));
                ServerManager.Instance.SendMSG_pvpStartMatch(opponent.userID, delegate(ServerObjects.ServerObj_Response match)
                {
                    if (match.pvpID != 0)
                    {
                        BattleStart.StartMultBattle(heroes, enemies, match.stealTokenCounts, match.pvpID, opponent);
                    }
                });
            }, null));
        });
    }
}
