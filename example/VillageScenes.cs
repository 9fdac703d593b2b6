// The host's scene table for the village: the village scenes and their menus. Village holds the camera and
// VillageManager with the header (menu_VillageMain), the top bar (menu_VillageTop) and the village buttons;
// VillageMenus and VillageMenus_Tutorial hold MenuManager with one inactive child per village menu type, named
// after its MenuType and carrying its menu component. The event menus are not here: MenuManager loads them
// from the menu_events bundle.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class VillageScenes
{
    // The menu component of each village menu type in the menus scene.
    private static readonly Dictionary<VillageManager.MenuType, string> s_MenuComponents = new Dictionary<VillageManager.MenuType, string>
    {
        { VillageManager.MenuType.Menu_AccountName, "menu_AccountName" },
        { VillageManager.MenuType.Menu_Challenge, "menu_Challenge" },
        { VillageManager.MenuType.Menu_DailyGoalsAndAchievements, "menu_DailyGoalsAndAchievements" },
        { VillageManager.MenuType.Menu_DailyRewards, "menu_DailyRewards" },
        { VillageManager.MenuType.Menu_DraftDungeon, "menu_DraftDungeon" },
        { VillageManager.MenuType.Menu_Guild, "menu_Guild" },
        { VillageManager.MenuType.Menu_GuildGifts, "menu_GuildGifts" },
        { VillageManager.MenuType.Menu_GuildGods, "menu_GuildGods" },
        { VillageManager.MenuType.Menu_GuildHub, "menu_GuildHub" },
        { VillageManager.MenuType.Menu_GuildMembers, "menu_GuildMembers" },
        { VillageManager.MenuType.Menu_HeroCollection, "menu_HeroCollections" },
        { VillageManager.MenuType.Menu_HeroInfo, "Menu_HeroInfo" },
        { VillageManager.MenuType.Menu_HeroSummoner, "menu_HeroSummoner" },
        { VillageManager.MenuType.Menu_Map, "menu_Map" },
        { VillageManager.MenuType.Menu_Mine, "menu_Mine" },
        { VillageManager.MenuType.Menu_Options, "menu_Options02" },
        { VillageManager.MenuType.Menu_OutOfCoins, "menu_OutOfCoins" },
        { VillageManager.MenuType.Menu_OutOfCrowns, "menu_OutOfCrowns" },
        { VillageManager.MenuType.Menu_OutOfKitsuneChips, "menu_OutOfKitsuneChips" },
        { VillageManager.MenuType.Menu_OutOfPVEStamina, "menu_OutOfPVEStamina" },
        { VillageManager.MenuType.Menu_Pvp, "menu_Pvp" },
        { VillageManager.MenuType.Menu_PvpLeaderboard, "menu_PvpLeaderboard" },
        { VillageManager.MenuType.Menu_Resupply, "Menu_Resupply" },
        { VillageManager.MenuType.Menu_RewardSequence, "RewardSequenceScreen" },
        { VillageManager.MenuType.Menu_Shop, "menu_Shop" },
        { VillageManager.MenuType.Menu_ShopPackPreview, "menu_ShopPackPreview" },
        { VillageManager.MenuType.Menu_SideQuests, "menu_SideQuests" },
        { VillageManager.MenuType.Menu_UserLevelPopup, "menu_UserLevelPopup" },
    };

    public static void Register()
    {
        // The list items and the avatar that the village's code loads from Resources.
        Engine.RegisterResource(ResourcePaths.LISTITEM_DAILYREWARDS_RESOURCES_PATH, typeof(RectTransform), typeof(listItem_DailyRewards));
        Engine.RegisterResource("UI/listItem_GenericItem", typeof(RectTransform), typeof(listItem_GenericItem));
        Engine.RegisterResource("UI/listItem_HorizontalReward", typeof(RectTransform), typeof(listItem_HorizontalReward));
        Engine.RegisterResource("UI/PlayerAvatar", typeof(RectTransform), typeof(PlayerAvatar));
        Engine.RegisterResource(QuestManager.QUEST_REWARD_RESOURCES_PATH, typeof(RectTransform), typeof(listItem_DailyQuestReward));
        Engine.RegisterScene("Village", Village);
        Engine.RegisterScene("VillageMenus", () => Menus("VillageMenus"));
        Engine.RegisterScene("VillageMenus_Tutorial", () => Menus("VillageMenus_Tutorial"));
    }

    private static void Village()
    {
        Debug.Log("Scene Village");
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject root = new GameObject("VillageManager", typeof(RectTransform), typeof(Canvas));
        VillageManager village = root.AddComponent<VillageManager>();
        GameObject header = new GameObject("VillageMain", typeof(RectTransform));
        header.transform.SetParent(root.transform, false);
        menu_VillageMain main = village.m_villageMain = header.AddComponent<menu_VillageMain>();
        // The guild screens' language names and the camera that films the guild titan.
        village.languages = new[] { "English" };
        village.menuGuildCamera = new GameObject("GuildCamera", typeof(Camera)).GetComponent<Camera>();
        // The hero picker's four team windows.
        GameObject windows = new GameObject("MapHeroWindows", typeof(RectTransform));
        windows.transform.SetParent(root.transform, false);
        village.m_MapHeroWindows = windows.AddComponent<MapHeroWindows>();
        village.m_MapHeroWindows.m_Windows = new MapHeroWindows.HeroWindow[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject window = new GameObject("Window" + i, typeof(RectTransform));
            window.transform.SetParent(windows.transform, false);
            village.m_MapHeroWindows.m_Windows[i] = window.AddComponent<MapHeroWindows.HeroWindow>();
        }
        ButtonTo(main.gameObject, "ButtonShop", main.Button_OpenShop);
        ButtonTo(main.gameObject, "ButtonPvp", main.Button_OpenPvp);
        ButtonTo(main.gameObject, "ButtonProfile", main.Button_ShowPlayerProfile);

        // The bottom bar's buttons open the menus that have no opener in the code.
        GameObject bottom = new GameObject("Bottom", typeof(RectTransform));
        bottom.transform.SetParent(root.transform, false);
        Field(village, "m_VillageBottom").SetValue(village, bottom);
        GameObject goals = ButtonTo(bottom, "ButtonGoals", village.ButtonDailyGoals);
        ButtonTo(bottom, "ButtonMine", village.ButtonMine);
        ButtonTo(bottom, "ButtonChallenge", village.ButtonChallenge);
        ButtonTo(bottom, "ButtonOptions", village.ButtonOptions);

        // The badges: the manager's two badge prefabs carry the Text that shows the count; the goals
        // button's badge counts the new daily goals and achievements.
        GameObject badges = new GameObject("InGameNotificationManager", typeof(RectTransform));
        InGameNotificationManager notifications = badges.AddComponent<InGameNotificationManager>();
        notifications.m_NewNotificationPrefab = Badge(badges, "NewBadge");
        notifications.m_ActionAvailableNotificationPrefab = Badge(badges, "ActionAvailableBadge");
        NotificationHandler handler = goals.AddComponent<NotificationHandler>();
        // No custom badges: an unset reference, a destroyed object (it compares equal to null and gets
        // no placeholder), so the handler makes its badges from the prefabs.
        GameObject none = new GameObject("None");
        UnityEngine.Object.DestroyImmediate(none);
        Field(handler, "m_CustomNewNotification").SetValue(handler, none);
        Field(handler, "m_CustomActionAvailableNotification").SetValue(handler, none);
        Field(handler, "m_AssociatedCategories").SetValue(handler, new[] { InGameNotificationManager.NotificationCategory.DailyGoal, InGameNotificationManager.NotificationCategory.Achievement });
    }

    // An inactive badge prefab whose Text shows the count.
    private static GameObject Badge(GameObject parent, string name)
    {
        GameObject badge = new GameObject(name, typeof(RectTransform), typeof(Text));
        badge.SetActive(false);
        badge.transform.SetParent(parent.transform, false);
        return badge;
    }

    private static void Menus(string sceneName)
    {
        Debug.Log("Scene " + sceneName);
        GameObject root = new GameObject("MenuManager", typeof(RectTransform), typeof(Canvas));
        root.AddComponent<MenuManager>();
        foreach (KeyValuePair<VillageManager.MenuType, string> menu in s_MenuComponents)
        {
            // Inactive as in the scene file, so a menu wakes when it first opens.
            GameObject go = new GameObject(menu.Key.ToString(), typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(root.transform, false);
            Component component = go.AddComponent(typeof(MenuManager).Assembly.GetType(menu.Value, true));
            if (component is menu_DailyGoalsAndAchievements goals)
            {
                // The tab buttons carry the image that the tabs tint.
                foreach (string tab in new[] { "m_DailyGoalsTabButton", "m_AchievementsTabButton" })
                {
                    GameObject button = new GameObject(tab, typeof(RectTransform), typeof(Image), typeof(Button));
                    button.transform.SetParent(go.transform, false);
                    Field(goals, tab).SetValue(goals, button.GetComponent<Button>());
                }
            }
            if (component is menu_Options02 options)
            {
                // The language dropdown sits on its own panel, which the Facebook popups hide; the
                // success popup starts hidden.
                GameObject panel = new GameObject("LanguagePanel", typeof(RectTransform));
                panel.transform.SetParent(go.transform, false);
                GameObject dropdown = new GameObject("languageDropdown", typeof(RectTransform), typeof(Dropdown));
                dropdown.transform.SetParent(panel.transform, false);
                options.languageDropdown = dropdown.GetComponent<Dropdown>();
                GameObject success = new GameObject("m_SuccessPopup", typeof(RectTransform));
                success.SetActive(false);
                success.transform.SetParent(go.transform, false);
                Field(options, "m_SuccessPopup").SetValue(options, success);
            }
            if (component is menu_DailyRewards daily)
            {
                // Each layout's panel holds its reward list and its hero window's place.
                foreach (string layout in new[] { "Standard", "FirstTime" })
                {
                    GameObject panel = new GameObject("panel" + layout, typeof(RectTransform));
                    panel.transform.SetParent(go.transform, false);
                    GameObject list = new GameObject("rewardList" + layout, typeof(RectTransform), typeof(ScrollBox));
                    list.transform.SetParent(panel.transform, false);
                    GameObject heroWindow = new GameObject("heroWindow" + layout, typeof(RectTransform));
                    heroWindow.transform.SetParent(panel.transform, false);
                    Field(daily, "panel" + layout).SetValue(daily, panel);
                    Field(daily, "rewardList" + layout).SetValue(daily, list.GetComponent<ScrollBox>());
                    Field(daily, "heroWindow" + layout).SetValue(daily, heroWindow.GetComponent<RectTransform>());
                }
            }
            if (component is menu_Map map)
            {
                // The hero picker's five affinity icons and four friendship icons with their level texts.
                GameObject picker = new GameObject("heroPicker", typeof(RectTransform));
                picker.transform.SetParent(go.transform, false);
                map.heroPicker = picker.AddComponent<subMenu_HeroPicker>();
                // The hero and enemy tiles, and the hero list's content laid out by a UILayout.
                map.heroPicker.m_UnitPanelPrefab = Engine.Prefab("MapHeroPanel", typeof(RectTransform), typeof(MapHeroPanel)).GetComponent<MapHeroPanel>();
                map.heroPicker.m_EnemyPanelPrefab = Engine.Prefab("EnemyPanel", typeof(RectTransform), typeof(MapHeroPanel)).GetComponent<MapHeroPanel>();
                GameObject heroList = new GameObject("m_ScrollRect", typeof(RectTransform), typeof(ScrollRect));
                heroList.transform.SetParent(picker.transform, false);
                GameObject content = new GameObject("Content", typeof(RectTransform), typeof(Core.UI.UILayout));
                content.transform.SetParent(heroList.transform, false);
                map.heroPicker.m_ScrollRect = heroList.GetComponent<ScrollRect>();
                map.heroPicker.m_ScrollRect.content = content.GetComponent<RectTransform>();
                map.heroPicker.m_OpponentProperties = new Image[5];
                map.heroPicker.m_FriendIcons = new Image[4];
                for (int i = 0; i < 5; i++)
                {
                    GameObject icon = new GameObject("Affinity" + i, typeof(RectTransform), typeof(Image));
                    icon.transform.SetParent(map.heroPicker.transform, false);
                    map.heroPicker.m_OpponentProperties[i] = icon.GetComponent<Image>();
                }
                for (int i = 0; i < 4; i++)
                {
                    GameObject icon = new GameObject("FriendIcon" + i, typeof(RectTransform), typeof(Image));
                    icon.transform.SetParent(map.heroPicker.transform, false);
                    new GameObject("Level", typeof(RectTransform), typeof(Text)).transform.SetParent(icon.transform, false);
                    map.heroPicker.m_FriendIcons[i] = icon.GetComponent<Image>();
                }
            }
            if (component is menu_Guild guildMenu)
            {
                // The titan model's and the guild camera's place for each guild titan (ids 295-299).
                guildMenu.titanValues = new menu_Guild.PositionData[5];
                guildMenu.cameraValues = new menu_Guild.PositionData[5];
                for (int i = 0; i < 5; i++)
                {
                    guildMenu.titanValues[i] = new menu_Guild.PositionData { id = 295 + i };
                    guildMenu.cameraValues[i] = new menu_Guild.PositionData { id = 295 + i, size = 5 };
                }
            }
            if (component is menu_GuildMembers guildMembers)
            {
                // A member row carries its item component.
                guildMembers.guildMemberPrefab = Engine.Prefab("guildMemberPrefab", typeof(RectTransform), typeof(GuildMemberItem));
            }
            UnityEngine.Events.UnityAction close;
            if ((close = CloseButton(component)) != null)
            {
                ButtonTo(go, "Close", close);
            }
        }
    }

    // The close (continue, ok) button of the menus that the code gives one.
    private static UnityEngine.Events.UnityAction CloseButton(Component menu)
    {
        if (menu is menu_DailyRewards daily)
        {
            return daily.ButtonClose;
        }
        if (menu is menu_UserLevelPopup level)
        {
            return level.ButtonOkAnim;
        }
        if (menu is RewardSequenceScreen rewards)
        {
            return rewards.ButtonContinue;
        }
        if (menu is menu_Mine || menu is menu_Challenge)
        {
            return ((GameMenu)menu).CloseMenu;
        }
        return null;
    }

    private static FieldInfo Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    private static GameObject ButtonTo(GameObject parent, string name, UnityEngine.Events.UnityAction action)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(parent.transform, false);
        go.GetComponent<Button>().onClick.AddListener(action);
        GameObject label = new GameObject("Text", typeof(RectTransform), typeof(Text));
        label.transform.SetParent(go.transform, false);
        label.GetComponent<Text>().text = name;
        return go;
    }
}
