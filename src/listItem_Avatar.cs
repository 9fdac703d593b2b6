using UnityEngine;

/// <summary>
/// A hero slot of the avatar picker; the selected-avatar popup opens over it.
/// </summary>
public class listItem_Avatar : MonoBehaviour
{
}
