/// <summary>
/// Captures one battle character for turn order: team 0 for heroes and 1 otherwise, its team index
/// and boss flag, plus the character itself.
/// </summary>
public class TurnOrderData
{
    public int teamID;
    public int teamIndex;
    public bool isBoss;
    public BattleCharacter battleCharacter;

    public TurnOrderData(BattleCharacter battleCharacter)
    {
        teamID = battleCharacter.isHeroTeam ? 0 : 1;
        teamIndex = battleCharacter.teamIndex;
        isBoss = battleCharacter.character.isBoss;
        this.battleCharacter = battleCharacter;
    }
}
