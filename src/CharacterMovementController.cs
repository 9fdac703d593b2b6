using UnityEngine;

/// <summary>
/// Moves a group of units along the map's rails; its transform is the group's centre.
/// </summary>
public class CharacterMovementController : MonoBehaviour
{
}
