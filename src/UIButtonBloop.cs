using UnityEngine;

/// <summary>
/// Gives a button a short scale pop when pressed; the press is driven by the button's events.
/// </summary>
public class UIButtonBloop : MonoBehaviour
{
}
