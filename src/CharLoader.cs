using System.Collections.Generic;

/// <summary>
/// Loads and unloads the model bundles of the battle's characters (each character's
/// resourceName, from the chars bundle manager).
/// </summary>
public class CharLoader
{
    /// <summary>
    /// Starts loading the bundles of the battle's heroes and enemies.
    /// </summary>
    public void Initialize()
    {
        List<Character> characters = new List<Character>();
        if (BattleInitData.heroes != null)
        {
            characters.AddRange(BattleInitData.heroes);
        }
        if (BattleInitData.enemies != null)
        {
            BattleInitData.enemies.ForEach(x => characters.AddRange(x));
        }
        foreach (Character character in characters)
        {
            if (character != null)
            {
                DownloadSingleCharacter(character);
            }
        }
    }

    public void DownloadSingleCharacter(Character character)
    {
        if (!Core.Str.IsEmpty(character.resourceName))
        {
            CharABM.Get().LoadBundle(character.resourceName);
        }
    }

    public void Unload(BattleCharacter battleCharacter)
    {
    }
}
