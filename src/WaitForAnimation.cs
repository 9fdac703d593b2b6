using UnityEngine;

/// <summary>
/// Set while an animation that the battle must wait for is playing.
/// </summary>
public class WaitForAnimation : MonoBehaviour
{
    public static bool waiting = false;
}
