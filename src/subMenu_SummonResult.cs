/*
 * The summon result panel; it stays active until the player dismisses the summoned hero.
 */
using UnityEngine;

public class subMenu_SummonResult : MonoBehaviour
{
}
