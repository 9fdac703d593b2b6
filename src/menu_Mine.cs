/*
 * An empty GameMenu subclass in the global namespace, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;


public class menu_Mine : GameMenu
{
}
