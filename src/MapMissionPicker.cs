/*
 * The world map's mission strip for the selected location. The last chosen mission is remembered
 * in PlayerPrefs under LAST_SELECTED_MISSION_PREFKEY.
 */
using UnityEngine;

public class MapMissionPicker : MonoBehaviour
{
    public static readonly string LAST_SELECTED_MISSION_PREFKEY = "Map_LastSelectedMission";
}
