/*
 * An empty GameMenu subclass in the dmUI namespace, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace dmUI
{
    public class menu_Options : GameMenu
    {
    }
}
