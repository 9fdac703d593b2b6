using UnityEngine;

/// <summary>
/// Holds the arena's shared art, such as the unit emotes.
/// </summary>
public class PVPManager : MonoBehaviour
{
    /// <summary>
    /// An emote sprite packed in the arena atlas.
    /// </summary>
    [System.Serializable]
    public class PackedEmote
    {
        public Sprite packedSprite;
    }

    public static PVPManager Instance { get; private set; }

    public PackedEmote UnitEmoteDefeatSprite = new PackedEmote();

    private void Awake()
    {
        Instance = this;
    }
}
