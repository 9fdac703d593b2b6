using UnityEngine;
using UnityEngine.UI;

namespace DB
{
    /// <summary>
    /// The map's quick-loot panel; the tutorial points at its start button.
    /// </summary>
    public class SubMenu_QuickLoot : MonoBehaviour
    {
        public Button m_ButtonStart;
    }
}
