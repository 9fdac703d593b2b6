/*
 * The world map: locations, each with its missions (one battle each), and the hero picker for the
 * selected mission. The selected location and mission are remembered in PlayerPrefs, and the
 * selected difficulty is shared through s_SelectedDifficulty. Tutorials may lock the mission
 * selection and pick a battle themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class menu_Map : GameMenu
{
    public static readonly string LAST_SELECTED_LOCATION_PREFKEY = "Map_LastSelectedLocation";

    public static DB.Mission.eDifficulty s_SelectedDifficulty;

    [System.Serializable]
    public class MapLocation
    {
        [System.Serializable]
        public class Mission
        {
            public string m_MissionName;
            public int m_BattleID;
        }

        public string m_LocationName;
        public int m_ZoneID;
        public List<Mission> m_Missions = new List<Mission>();
    }

    public subMenu_HeroPicker heroPicker;
    public GameObject m_QuickButton;
    public GameObject m_QuickLoot;
    [SerializeField] private List<MapLocation> m_Locations = new List<MapLocation>();

    private int m_SelectedLocation;
    private int m_SelectedMission;
    private bool m_MissionSelectionLocked;

    public int GetZoneID()
    {
        if (m_SelectedLocation < 0 || m_SelectedLocation >= m_Locations.Count)
        {
            return -1;
        }
        return m_Locations[m_SelectedLocation].m_ZoneID;
    }

    public void SetLocation(int locationIndex)
    {
        if (m_MissionSelectionLocked)
        {
            return;
        }
        m_SelectedLocation = locationIndex;
        PlayerPrefs.SetInt(LAST_SELECTED_LOCATION_PREFKEY, locationIndex);
    }

    public void SetMission(int missionIndex)
    {
        if (m_MissionSelectionLocked)
        {
            return;
        }
        m_SelectedMission = missionIndex;
        PlayerPrefs.SetInt(MapMissionPicker.LAST_SELECTED_MISSION_PREFKEY, missionIndex);
    }

    private void Awake()
    {
        // Without locations from the scene, the map has one location per battle zone, with a
        // mission per battle of that zone.
        if (m_Locations.Count == 0)
        {
            foreach (DB.BattleDB.BattleZone zone in DB.BattleDB.s_BattleZones.Values)
            {
                MapLocation location = new MapLocation { m_LocationName = zone.localizedName, m_ZoneID = zone.ID };
                foreach (DB.BattleDB.BattleDBItem battle in DB.BattleDB.GetBattlesInZone(zone.ID, -1))
                {
                    location.m_Missions.Add(new MapLocation.Mission { m_MissionName = battle.localizedDisplayName, m_BattleID = battle.ID });
                }
                m_Locations.Add(location);
            }
        }
    }

    /// <summary>
    /// Opens the hero picker for the selected location's mission; its fight button starts the
    /// battle with the picked heroes.
    /// </summary>
    public void ButtonMission(int missionIndex)
    {
        SetMission(missionIndex);
        MapLocation location = m_Locations[m_SelectedLocation];
        MapLocation.Mission mission = location.m_Missions[m_SelectedMission];
        heroPicker.gameObject.SetActive(true);
        heroPicker.SetUpPve(location, mission, DB.BattleDB.GetBattleStaminaCost(mission.m_BattleID), delegate
        {
            BattleStart.StartPveBattle(mission.m_BattleID, PickedHeroes(heroPicker));
        }, null);
    }

    /// <summary>
    /// Opens the map with its hero picker shown, for setup to set up for a battle the map itself does not list (an
    /// event's or the draft dungeon's).
    /// </summary>
    public static void OpenHeroPicker(System.Action<subMenu_HeroPicker> setup)
    {
        VillageManager.Instance.OpenMenu<menu_Map>(VillageManager.MenuType.Menu_Map, delegate(menu_Map map)
        {
            map.heroPicker.gameObject.SetActive(true);
            setup(map.heroPicker);
        });
    }

    /// <summary>
    /// The heroes in the picker's slots.
    /// </summary>
    public static List<Character> PickedHeroes(subMenu_HeroPicker picker)
    {
        List<Character> heroes = new List<Character>();
        foreach (int unitID in picker.GetSelectedUnits())
        {
            if (unitID != subMenu_HeroPicker.INVALID_ID)
            {
                heroes.Add(BlitzHelper.currentUser.units[unitID]);
            }
        }
        return heroes;
    }

    public void TutorialLockMissionSelection()
    {
        m_MissionSelectionLocked = true;
    }

    public void TutorialUnlockMissionSelection()
    {
        m_MissionSelectionLocked = false;
    }

    /// <summary>
    /// Selects the location and mission holding that battle, even while selection is locked. An
    /// unknown battle changes nothing.
    /// </summary>
    public void TutorialSelectBattle(int battleID)
    {
        for (int l = 0; l < m_Locations.Count; l++)
        {
            for (int m = 0; m < m_Locations[l].m_Missions.Count; m++)
            {
                if (m_Locations[l].m_Missions[m].m_BattleID == battleID)
                {
                    m_SelectedLocation = l;
                    m_SelectedMission = m;
                    PlayerPrefs.SetInt(LAST_SELECTED_LOCATION_PREFKEY, l);
                    PlayerPrefs.SetInt(MapMissionPicker.LAST_SELECTED_MISSION_PREFKEY, m);
                    return;
                }
            }
        }
    }
}
