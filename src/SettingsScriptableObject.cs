using UnityEngine;

/// <summary>
/// Build settings kept as an asset.
/// </summary>
public class SettingsScriptableObject : ScriptableObject
{
    public int internalGameVersion;
}
