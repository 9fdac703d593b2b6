/*
 * Keeps one lookup from menu type to GameMenu for the village. Initialize first registers menus
 * already placed as children named after their type. It then loads each scheduled event's one or
 * two menu types from the event menus asset bundle, and finally initializes the menus and runs
 * their village-entry hook. GetMenu is the static typed lookup; before Initialize it logs an error
 * and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static readonly string EVENT_MENUS_BUNDLE_NAME = "menu_events";

    //All menus, so we only have to load once
    private Dictionary<VillageManager.MenuType, GameMenu> m_Menus;
    
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one GetMenu uses.
    /// </summary>
    private static MenuManager s_Singleton;

    public static MenuManager Get()
    {
        return s_Singleton;
    }
    
    private void Awake()
    {
        s_Singleton = this;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void Initialize()
    {
        m_Menus = new Dictionary<VillageManager.MenuType, GameMenu>(VillageManager.ALL_MENU_TYPES.Length);
        
        //Load all the menus that are on the MMBase scene, store in a dictionary
        for (int i = 0; i < VillageManager.ALL_MENU_TYPES.Length ; ++i)
        {
            VillageManager.MenuType type = VillageManager.ALL_MENU_TYPES[i];
            string name = type.ToString();
            foreach (Transform child in transform)
            {
                // The first child named exactly like the type is used; a child without a GameMenu
                // is logged and skipped.
                if (Core.Str.Equals(child.name, name))
                {
                    GameMenu menu = child.GetComponent<GameMenu>();
                    if (menu != null)
                    {
                        m_Menus.Add(type, menu);
                    }
                    else
                    {
                        Debug.LogError(Core.Str.Build(
                            "MenuManager.Awake() No GameMenu on object ", name));
                    }
                    
                    break;
                }
            }
        }
        
        //Load the menus used in Initialize(), load new ones in a dictionary
        Debug.Assert(MenusABM.Get().IsAssetBundleLoaded(EVENT_MENUS_BUNDLE_NAME), Core.Str.Build(
           "MenuManager.Initialize() ", EVENT_MENUS_BUNDLE_NAME, " bundle is not loaded"));
        Core.Str.AddLine(
            "MenuManager.Initialize()");
        // Each schedule names an event type. Types without bundle data are skipped with a warning,
        // and a menu type shared by several events is loaded only once.
        foreach (GSSchedule schedule in GSStaticData<GSSchedule>.data.Values)
        {
            string eType = schedule.event_type.ToString();
            if (!GSStaticData<GSEventBundle>.IDExists(eType))
            {
                Debug.LogWarning(Core.Str.Build(
                    "MenuManager.Initialize() No GSEventBundle data for event type ", eType));
                continue;
            }
            
            Core.Str.AddLine(
                "MenuManager.Initialize() Loading menus for ", schedule.id);
            VillageManager.MenuType mType1 = GSStaticData<GSEventBundle>.ByID(eType).menuType;
            LoadMenu(mType1);
            VillageManager.MenuType mType2 = GSStaticData<GSEventBundle>.ByID(eType).menuType2;
            LoadMenu(mType2);
        }
        Debug.Log(Core.Str.Finish());
        
        //Initialize them
        foreach (GameMenu menu in m_Menus.Values)
        {
            // Only menus kept alive are initialized here, but every menu, including ones held as
            // prefabs, gets OnEnterVillage.
            if (!menu.DestroyOnClose())
            {
                menu.Initialize();
            }
            menu.OnEnterVillage();
        }
    }
    
    private void LoadMenu(VillageManager.MenuType type)
    {
        // NONE marks an event with no menu in that slot.
        if (type == VillageManager.MenuType.NONE)
        {
            return;
        }
        
        if (m_Menus.ContainsKey(type))
        {
            //Menu already added
            return;
        }
        
        GameObject menuObj = MenusABM.Get().LoadAsset<GameObject>(
            EVENT_MENUS_BUNDLE_NAME, type.ToString());
        if (menuObj == null)
        {
            Debug.LogError(Core.Str.Build(
                "MenuManager.Initialize() Failed to load menu ", type.ToString()));
            return;
        }
        
        GameMenu menu = menuObj.GetComponent<GameMenu>();
        if (menu == null)
        {
            Debug.LogError(Core.Str.Build(
                "MenuManager.Initialize() Prefab ", type.ToString(), " does not have a GameMenu component"));
            return;
        }
        
        // Menus kept alive are instantiated once under this object, keeping the prefab's local
        // layout. Menus destroyed on close are stored as the prefab itself.
        if (!menu.DestroyOnClose())
        {
            //Else leave it on the prefab, as it won't get destroyed
            menu = Instantiate(menuObj).GetComponent<GameMenu>();
            menu.transform.SetParent(transform, false);
        }
        
        m_Menus.Add(type, menu);
    }

    public static T GetMenu<T>(VillageManager.MenuType menuType) where T : GameMenu
    {
        if (s_Singleton == null)
        {
            Debug.LogError("MenuManager.GetMenu() Doesn't exist");
            return null;
        }
        if (s_Singleton.m_Menus == null)
        {
            Debug.LogError("MenuManager.GetMenu() Has not been initialized");
            return null;
        }

        GameMenu menu = null;
        // Each failure logs and returns null: no instance, not yet initialized, unknown type, or a
        // menu of a different class.
        if (!s_Singleton.m_Menus.TryGetValue(menuType, out menu))
        {
            Debug.LogError(Core.Str.Build(
                "MenuManager.GetMenu() Could not find ", menuType.ToString()));
            return null;
        }

        T tMenu = menu as T;
        if (tMenu == null)
        {
            Debug.LogError(Core.Str.Build(
                "MenuManager.GetMenu() Menu ", menuType.ToString(), " is not of type ", typeof(T).ToString()));
            return null;
        }

        return tMenu;
    }
}
