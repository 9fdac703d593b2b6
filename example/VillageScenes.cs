// The host's scene table for the village: the village scenes and their menus. Village holds the camera and
// VillageManager with the header (menu_VillageMain), the top bar (menu_VillageTop) and the village buttons;
// VillageMenus and VillageMenus_Tutorial hold MenuManager with one inactive child per village menu type, named
// after its MenuType and carrying its menu component. The event menus are not here: MenuManager loads them
// from the menu_events bundle.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor.Events;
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
        { VillageManager.MenuType.Menu_PlayerProfile, "menu_PlayerProfile" },
        { VillageManager.MenuType.Menu_Pvp, "menu_Pvp" },
        { VillageManager.MenuType.Menu_PvpLeaderboard, "menu_PvpLeaderboard" },
        { VillageManager.MenuType.Menu_PvpVersus, "menu_PvpVersusMenu" },
        { VillageManager.MenuType.Menu_Resupply, "Menu_Resupply" },
        { VillageManager.MenuType.Menu_RewardSequence, "RewardSequenceScreen" },
        { VillageManager.MenuType.Menu_Shop, "menu_Shop" },
        { VillageManager.MenuType.Menu_ShopPackPreview, "menu_ShopPackPreview" },
        { VillageManager.MenuType.Menu_SideQuests, "menu_SideQuests" },
        { VillageManager.MenuType.Menu_UserLevelPopup, "menu_UserLevelPopup" },
    };

    // The menus whose Setup expects a fresh copy: each opening is a new copy of the scene's menu.
    private static readonly List<VillageManager.MenuType> s_DestroyedOnClose = new List<VillageManager.MenuType>
    {
        VillageManager.MenuType.Menu_Guild, VillageManager.MenuType.Menu_GuildMembers, VillageManager.MenuType.Menu_GuildGifts, VillageManager.MenuType.Menu_GuildGods,
        VillageManager.MenuType.Menu_PvpVersus,
    };

    public static void Register()
    {
        // The list items and the avatar that the village's code loads from Resources.
        Engine.RegisterResource(ResourcePaths.LISTITEM_DAILYREWARDS_RESOURCES_PATH, typeof(RectTransform), typeof(listItem_DailyRewards));
        Engine.RegisterResource("UI/listItem_GenericItem", typeof(RectTransform), typeof(listItem_GenericItem));
        Engine.RegisterResource("UI/listItem_HorizontalReward", typeof(RectTransform), typeof(listItem_HorizontalReward));
        Engine.RegisterResource("UI/PlayerAvatar", typeof(RectTransform), typeof(PlayerAvatar));
        Engine.RegisterResource(QuestManager.QUEST_REWARD_RESOURCES_PATH, typeof(RectTransform), typeof(listItem_DailyQuestReward));
        Engine.RegisterResource("UI/ListItems/listItem_Character", typeof(RectTransform), typeof(listItem_Character));
        Engine.RegisterResource("UI/ListItems/listItem_RewardUnit", typeof(RectTransform), typeof(listItem_RewardUnit));
        Engine.RegisterScene("Village", Village);
        Engine.RegisterScene("VillageMenus", () => Menus("VillageMenus"));
        Engine.RegisterScene("VillageMenus_Tutorial", () => Menus("VillageMenus_Tutorial"));
    }

    private static void Village()
    {
        Debug.Log("Scene Village");
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject root = new GameObject("VillageManager", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        VillageManager village = root.AddComponent<VillageManager>();
        // The village's effect spawner (rank-up flashes) and the arena's shared art (the level-up banner's icon).
        new GameObject("VillageEffects", typeof(VillageEffects));
        new GameObject("PVPManager", typeof(PVPManager));
        GameObject header = new GameObject("VillageMain", typeof(RectTransform));
        header.transform.SetParent(root.transform, false);
        menu_VillageMain main = village.m_villageMain = header.AddComponent<menu_VillageMain>();
        // The guild screens' language names and the camera that films the guild titan.
        village.languages = new[] { "English" };
        village.menuGuildCamera = new GameObject("GuildCamera", typeof(Camera)).GetComponent<Camera>();
        // The cameras that film the titans of the titan list, one per row.
        village.guildGodCameras = new Camera[2];
        for (int i = 0; i < 2; i++)
        {
            village.guildGodCameras[i] = new GameObject("GuildGodCamera" + i, typeof(Camera)).GetComponent<Camera>();
        }
        // The hero picker's four team windows, shown while the picker is open.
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
        windows.SetActive(false);
        // A summoner skill's panel, which nothing in the game opens: started by the host's call.
        new GameObject("SummonerSkillBox", typeof(RectTransform), typeof(SummonerSkillBox)).transform.SetParent(root.transform, false);
        // A slot of the avatar picker, which the game lacks, and the selected-avatar popup over it: hidden until the
        // host's calls show it and set it up, as the picker would with its copy.
        new GameObject("AvatarSlot", typeof(RectTransform), typeof(listItem_Avatar)).transform.SetParent(root.transform, false);
        GameObject avatar = new GameObject("SelectedAvatar", typeof(RectTransform), typeof(listItem_SelectedAvatar));
        avatar.SetActive(false);
        avatar.transform.SetParent(root.transform, false);
        // The village buttons that tutorials lock carry the tutorial UI type the code names for them.
        Scenes.ButtonTo(main.gameObject, "ButtonShop", main.Button_OpenShop).AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonShop);
        Scenes.ButtonTo(main.gameObject, "ButtonPvp", main.Button_OpenPvp).AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonArena);
        Scenes.ButtonTo(main.gameObject, "ButtonProfile", main.Button_ShowPlayerProfile);

        // The bottom bar's buttons open the menus that have no opener in the code.
        GameObject bottom = new GameObject("Bottom", typeof(RectTransform));
        bottom.transform.SetParent(root.transform, false);
        Field(village, "m_VillageBottom").SetValue(village, bottom);
        GameObject goals = Scenes.ButtonTo(bottom, "ButtonGoals", village.ButtonDailyGoals);
        goals.AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonGoals);
        Scenes.ButtonTo(bottom, "ButtonMine", village.ButtonMine);
        Scenes.ButtonTo(bottom, "ButtonChallenge", village.ButtonChallenge);
        Scenes.ButtonTo(bottom, "ButtonOptions", village.ButtonOptions).AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonOptions);
        village.m_ButtonQuests = Scenes.ButtonTo(bottom, "ButtonQuests", village.ButtonSideQuests).GetComponent<Button>();
        village.m_ButtonQuests.gameObject.AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonQuests);
        village.m_ButtonDraftDungeon = Scenes.ButtonTo(bottom, "ButtonDraftDungeon", () => village.OpenMenu(VillageManager.MenuType.Menu_DraftDungeon)).GetComponent<Button>();
        Scenes.ButtonTo(bottom, "ButtonGuild", village.ButtonGuild).AddComponent<UITutorialStateHandler>().SetUIType(UITutorialType.Village_ButtonGuild);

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

    // A hero tile of the team pickers; its button calls the tile's tap handler, as the prefab wires it.
    private static MapHeroPanel HeroTile()
    {
        MapHeroPanel tile = Engine.Prefab("MapHeroPanel", typeof(RectTransform), typeof(Image), typeof(Button), typeof(MapHeroPanel)).GetComponent<MapHeroPanel>();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(tile.GetComponent<Button>().onClick, tile.ButtonTapped);
        return tile;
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
            if (s_DestroyedOnClose.Contains(menu.Key))
            {
                typeof(GameMenu).GetField("m_DestroyOnClose", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, true);
            }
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
                // The language dropdown (filled with I2's languages) sits on its own panel, which the
                // Facebook popups hide; the success popup starts hidden.
                GameObject panel = new GameObject("LanguagePanel", typeof(RectTransform));
                panel.transform.SetParent(go.transform, false);
                GameObject dropdown = new GameObject("languageDropdown", typeof(RectTransform), typeof(Dropdown), typeof(I2.Loc.SetLanguageDropdown));
                dropdown.transform.SetParent(panel.transform, false);
                options.languageDropdown = dropdown.GetComponent<Dropdown>();
                GameObject success = new GameObject("m_SuccessPopup", typeof(RectTransform));
                success.SetActive(false);
                success.transform.SetParent(go.transform, false);
                Field(options, "m_SuccessPopup").SetValue(options, success);
            }
            if (component is menu_AccountName account)
            {
                GameObject nameMenu = new GameObject("m_SubMenu", typeof(RectTransform));
                nameMenu.transform.SetParent(go.transform, false);
                account.m_SubMenu = nameMenu.AddComponent<subMenu_AccountName>();
            }
            if (component is menu_ShopPackPreview preview)
            {
                Scenes.ButtonTo(go, "ButtonBuy", preview.ButtonBuy);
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
                map.heroPicker.m_UnitPanelPrefab = HeroTile();
                map.heroPicker.m_EnemyPanelPrefab = Engine.Prefab("EnemyPanel", typeof(RectTransform), typeof(MapHeroPanel)).GetComponent<MapHeroPanel>();
                map.heroPicker.m_ScrollRect = HeroList(picker);
                map.heroPicker.m_StartGameButton = StartButton(picker, map.heroPicker.ButtonFight);
                // The tile that follows the finger while a hero is dragged to a slot.
                GameObject dragTile = new GameObject("m_DraggableUnitTile", typeof(RectTransform), typeof(SimpleCharacterPortrait));
                dragTile.transform.SetParent(picker.transform, false);
                map.heroPicker.m_DraggableUnitTile = dragTile.GetComponent<SimpleCharacterPortrait>();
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
            if (component is menu_HeroCollections collections)
            {
                // The hero grid with its new-heroes strip (hidden until it opens: a scroll view whose content
                // holds the hero tiles), the rank-up scene's prefab and the rank-up button.
                GameObject grid = new GameObject("m_HeroGrid", typeof(RectTransform));
                grid.transform.SetParent(go.transform, false);
                collections.m_HeroGrid = grid.AddComponent<menu_HeroGrid>();
                GameObject strip = new GameObject("m_NewHeroes", typeof(RectTransform), typeof(ScrollRect));
                strip.SetActive(false);
                strip.transform.SetParent(grid.transform, false);
                GameObject viewport = new GameObject("Viewport", typeof(RectTransform));
                viewport.transform.SetParent(strip.transform, false);
                GameObject tiles = new GameObject("Content", typeof(RectTransform));
                tiles.transform.SetParent(viewport.transform, false);
                SubMenu_NewHeroes newHeroes = collections.m_HeroGrid.m_NewHeroes = strip.AddComponent<SubMenu_NewHeroes>();
                newHeroes.m_HeroGrid = collections.m_HeroGrid;
                newHeroes.m_ScrollRect = strip.GetComponent<ScrollRect>();
                newHeroes.m_ScrollRect.viewport = viewport.GetComponent<RectTransform>();
                newHeroes.m_ScrollRect.content = tiles.GetComponent<RectTransform>();
                newHeroes.m_ScrollBox = tiles.transform;
                collections.m_RankupPrefab = Engine.Prefab("RankupCamera", typeof(RectTransform), typeof(RankupCameraController)).GetComponent<RankupCameraController>();
                collections.m_ButtonRankup = Scenes.ButtonTo(go, "m_ButtonRankup", collections.ButtonRankup).GetComponent<Button>();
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
                // The member panel and the log and chat rows are prefabs, not objects of the screen.
                guildMenu.guildMemberModifyPrefab = Engine.Prefab("guildMemberModifyPrefab", typeof(RectTransform), typeof(GuildMemberModify)).GetComponent<GuildMemberModify>();
                foreach (string row in new[] { "guildMessagePrefab", "guildJoinRequestPrefab", "guildChatMessagePrefab", "guildOwnChatMessagePrefab" })
                {
                    Field(guildMenu, row).SetValue(guildMenu, Engine.Prefab(row, typeof(RectTransform), typeof(GuildActivityLogItem)).GetComponent<GuildActivityLogItem>());
                }
                // The token donation popup lists its heroes in rows that carry their item component.
                GameObject donations = new GameObject("donateTokenGO", typeof(RectTransform));
                donations.transform.SetParent(go.transform, false);
                guildMenu.donateTokenGO = donations.AddComponent<DonationsPopup>();
                Field(guildMenu.donateTokenGO, "m_EntryPrefab").SetValue(guildMenu.donateTokenGO, Engine.Prefab("DonationListItem", typeof(RectTransform), typeof(DonationListItem)));
                // Its donate button greys through the button's image.
                Button donate = new GameObject("m_DonateButton", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                donate.transform.SetParent(donations.transform, false);
                donate.image = donate.GetComponent<Image>();
                UnityEventTools.AddPersistentListener(donate.onClick, guildMenu.donateTokenGO.Donate);
                Field(guildMenu.donateTokenGO, "m_DonateButton").SetValue(guildMenu.donateTokenGO, donate);
            }
            if (component is menu_GuildGods gods)
            {
                GuildGods(gods);
            }
            if (component is menu_GuildHub hub)
            {
                Scenes.ButtonTo(go, "TitanButton", hub.TitanClick);
                Scenes.ButtonTo(go, "SaveButton", hub.SaveClick);
                Scenes.ButtonTo(go, "SearchButton", hub.SearchClick);
            }
            if (component is menu_GuildGifts gifts)
            {
                // A gift row carries its item component.
                Field(gifts, "m_GiftPrefab").SetValue(gifts, Engine.Prefab("listItem_GuildGifts", typeof(RectTransform), typeof(listItem_GuildGifts)));
            }
            if (component is menu_GuildMembers guildMembers)
            {
                // A member row carries its item component.
                guildMembers.guildMemberPrefab = Engine.Prefab("guildMemberPrefab", typeof(RectTransform), typeof(GuildMemberItem));
                guildMembers.guildMemberModifyPrefab = Engine.Prefab("guildMemberModifyPrefab", typeof(RectTransform), typeof(GuildMemberModify)).GetComponent<GuildMemberModify>();
            }
            if (component is menu_PvpVersusMenu versus)
            {
                PvpTeamSelect(versus);
            }
            if (component is menu_SideQuests sideQuests)
            {
                SideQuestMenu(sideQuests);
            }
            if (component is menu_DraftDungeon draftDungeon)
            {
                draftDungeon.m_FightButton = Scenes.ButtonTo(go, "m_FightButton", draftDungeon.ButtonFight).GetComponent<Button>();
                DraftDungeonLeaderboard(go);
            }
            if (component is menu_Pvp pvp)
            {
                // The season results screen inside the arena menu starts hidden; its rows carry their item component.
                GameObject results = new GameObject("SeasonsLeaderboard", typeof(RectTransform));
                results.SetActive(false);
                results.transform.SetParent(go.transform, false);
                pvp.m_SeasonsLeaderboard = results.AddComponent<subMenu_SeasonsLeaderboard>();
                Field(pvp.m_SeasonsLeaderboard, "m_LeaderboardItemPrefab").SetValue(pvp.m_SeasonsLeaderboard, Engine.Prefab("listItem_SeasonsLeaderboard", typeof(RectTransform), typeof(LayoutElement), typeof(listItem_SeasonsLeaderboard)));
            }
            if (component is menu_PvpLeaderboard pvpLeaderboard)
            {
                // A season row carries its item component and the layout element it switches on.
                Field(pvpLeaderboard, "m_LeaderboardItemPrefab").SetValue(pvpLeaderboard, Engine.Prefab("listItem_SeasonsLeaderboard", typeof(RectTransform), typeof(LayoutElement), typeof(listItem_SeasonsLeaderboard)));
            }
            UnityEngine.Events.UnityAction close;
            if ((close = CloseButton(component)) != null)
            {
                Scenes.ButtonTo(go, "Close", close);
            }
        }
    }

    // The draft dungeon's leaderboard (hidden until its button opens it) and its row: five reward slots, the three
    // rank medals, and a press that selects the row.
    private static void DraftDungeonLeaderboard(GameObject menu)
    {
        GameObject board = new GameObject("Leaderboard", typeof(RectTransform));
        board.SetActive(false);
        board.transform.SetParent(menu.transform, false);
        subMenu_DraftDungeonLeaderBoard leaderboard = board.AddComponent<subMenu_DraftDungeonLeaderBoard>();
        Scenes.ButtonTo(menu, "LeaderboardButton", leaderboard.Open);
        GameObject prefab = Engine.Prefab("ListItem_DDLeaderboardPanel", typeof(RectTransform), typeof(Button), typeof(ListItem_DDLeaderboardPanel));
        ListItem_DDLeaderboardPanel row = prefab.GetComponent<ListItem_DDLeaderboardPanel>();
        for (int i = 0; i < 5; i++)
        {
            GameObject slot = new GameObject("Reward" + i, typeof(RectTransform));
            slot.transform.SetParent(prefab.transform, false);
            row.m_ItemRewards.Add(slot.AddComponent<listItem_GenericItem>());
        }
        row.m_RankIcons = new List<Sprite> { Resources.Load<Sprite>("rank_gold"), Resources.Load<Sprite>("rank_silver"), Resources.Load<Sprite>("rank_bronze") };
        UnityEventTools.AddPersistentListener(prefab.GetComponent<Button>().onClick, row.OnPointerClick);
        Field(leaderboard, "m_ItemPrefab").SetValue(leaderboard, prefab);
    }

    // The titan list: one row a guild titan (295, 296), each with its model's place, image and buttons, which
    // start hidden until the row shows them.
    private static void GuildGods(menu_GuildGods gods)
    {
        gods.titanValues = new menu_GuildGods.PositionData[2];
        gods.rawImageRects = new RectTransform[2];
        gods.rawImages = new RawImage[2];
        for (int i = 0; i < 2; i++)
        {
            int titanID = 295 + i;
            gods.titanValues[i] = new menu_GuildGods.PositionData { id = titanID };
            GameObject image = new GameObject("TitanImage" + titanID, typeof(RectTransform), typeof(RawImage));
            image.transform.SetParent(gods.transform, false);
            gods.rawImageRects[i] = image.GetComponent<RectTransform>();
            gods.rawImages[i] = image.GetComponent<RawImage>();
            GameObject row = new GameObject("Titan" + titanID, typeof(RectTransform));
            row.transform.SetParent(gods.transform, false);
            GodListItem item = row.AddComponent<GodListItem>();
            item.titanId = titanID;
            item.chooseButton = LabelButton(row, "chooseButton", "Choose");
            UnityEventTools.AddIntPersistentListener(item.chooseButton.AddComponent<Button>().onClick, gods.ChooseTitanClick, titanID);
            item.switchButton = LabelButton(row, "switchButton", "Switch");
            UnityEventTools.AddIntPersistentListener(item.switchButton.AddComponent<Button>().onClick, gods.ChooseTitanClick, titanID);
            item.unlockButton = LabelButton(row, "unlockButton", "Unlock");
            UnityEventTools.AddPersistentListener(item.unlockButton.AddComponent<Button>().onClick, item.UnlockTitan);
            item.selectedButton = LabelButton(row, "selectedButton", "Selected");
            item.lockImage = LabelButton(row, "lockImage", "Locked");
            gods.godListItems.Add(item);
        }
    }

    // A hidden object with its label.
    private static GameObject LabelButton(GameObject parent, string name, string label)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent.transform, false);
        GameObject text = new GameObject("Text", typeof(RectTransform), typeof(Text));
        text.transform.SetParent(go.transform, false);
        text.GetComponent<Text>().text = label;
        return go;
    }

    // The arena team select: its four team slots with their empty-slot marks (ScaleBounce targets),
    // four enemy panels and the hero list.
    private static void PvpTeamSelect(menu_PvpVersusMenu versus)
    {
        GameObject go = new GameObject("TeamSelect", typeof(RectTransform), typeof(ScaleBounce));
        go.transform.SetParent(versus.transform, false);
        SubMenu_PvpTeamSelect teamSelect = go.AddComponent<SubMenu_PvpTeamSelect>();
        versus.teamSelect = teamSelect;
        teamSelect.m_StartGameButton = StartButton(go, teamSelect.StartBattle);
        teamSelect.m_UnitPanelPrefab = HeroTile();
        ScaleBounce emptyMarks = go.GetComponent<ScaleBounce>();
        emptyMarks.m_TargetTransforms = new Transform[SubMenu_PvpTeamSelect.MAX_SELECTABLE_UNITS];
        teamSelect.m_SelectedPanels = new MapHeroPanel[SubMenu_PvpTeamSelect.MAX_SELECTABLE_UNITS];
        teamSelect.m_EnemyPanels = new MapHeroPanel[SubMenu_PvpTeamSelect.MAX_SELECTABLE_UNITS];
        for (int i = 0; i < SubMenu_PvpTeamSelect.MAX_SELECTABLE_UNITS; i++)
        {
            GameObject slot = new GameObject("Slot" + i, typeof(RectTransform));
            slot.transform.SetParent(go.transform, false);
            teamSelect.m_SelectedPanels[i] = slot.AddComponent<MapHeroPanel>();
            GameObject empty = new GameObject("Empty", typeof(RectTransform));
            empty.transform.SetParent(slot.transform, false);
            emptyMarks.m_TargetTransforms[i] = empty.transform;
            GameObject enemy = new GameObject("Enemy" + i, typeof(RectTransform));
            enemy.transform.SetParent(go.transform, false);
            teamSelect.m_EnemyPanels[i] = enemy.AddComponent<MapHeroPanel>();
        }
        teamSelect.m_ScrollRect = HeroList(go);
    }

    // A team select's start button, wired to its handler as the prefab is.
    private static Button StartButton(GameObject parent, UnityEngine.Events.UnityAction fight)
    {
        GameObject start = new GameObject("m_StartGameButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(UIDesaturater));
        start.transform.SetParent(parent.transform, false);
        UnityEventTools.AddPersistentListener(start.GetComponent<Button>().onClick, fight);
        return start.GetComponent<Button>();
    }

    // A team select's scrolling hero list, with its content.
    private static ScrollRect HeroList(GameObject parent)
    {
        GameObject heroList = new GameObject("m_ScrollRect", typeof(RectTransform), typeof(ScrollRect));
        heroList.transform.SetParent(parent.transform, false);
        GameObject content = new GameObject("Content", typeof(RectTransform), typeof(Core.UI.UILayout));
        content.transform.SetParent(heroList.transform, false);
        ScrollRect scrollRect = heroList.GetComponent<ScrollRect>();
        scrollRect.content = content.GetComponent<RectTransform>();
        scrollRect.viewport = heroList.GetComponent<RectTransform>();
        return scrollRect;
    }

    // The side-quest board's three frames, its quest list, and the team select with its six team slots
    // and its hero list.
    private static void SideQuestMenu(menu_SideQuests menu)
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject frame = new GameObject("Frame" + i, typeof(RectTransform));
            frame.transform.SetParent(menu.transform, false);
            menu.questFrames.Add(frame.AddComponent<SubMenu_QuestFrame>());
        }
        menu.questListSlotPrefab = Engine.Prefab("QuestListSlot", typeof(RectTransform), typeof(SubMenu_QuestListSlot)).GetComponent<SubMenu_QuestListSlot>();
        GameObject go = new GameObject("TeamSelect", typeof(RectTransform));
        go.transform.SetParent(menu.transform, false);
        submenu_sideQuestTeamSelect teamSelect = go.AddComponent<submenu_sideQuestTeamSelect>();
        menu.teamSelectGO = go;
        teamSelect.m_StartGameButton = StartButton(go, teamSelect.FightButtonClicked);
        teamSelect.m_UnitPanelPrefab = HeroTile();
        teamSelect.m_PlayerUnits = new MapHeroPanel[submenu_sideQuestTeamSelect.MAX_SELECTABLE_UNITS];
        for (int i = 0; i < teamSelect.m_PlayerUnits.Length; i++)
        {
            GameObject slot = new GameObject("Slot" + i, typeof(RectTransform));
            slot.transform.SetParent(go.transform, false);
            teamSelect.m_PlayerUnits[i] = slot.AddComponent<MapHeroPanel>();
        }
        teamSelect.m_ScrollRect = HeroList(go);
        // The quest's story label holds two lines of about thirty characters.
        GameObject story = new GameObject("m_StoryText", typeof(RectTransform), typeof(Text));
        story.transform.SetParent(go.transform, false);
        story.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 50f);
        story.GetComponent<Text>().fontSize = 20;
        Field(teamSelect, "m_StoryText").SetValue(teamSelect, story.GetComponent<Text>());
        go.SetActive(false);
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
        if (menu is menu_Mine || menu is menu_Challenge || menu is menu_PlayerProfile)
        {
            return ((GameMenu)menu).CloseMenu;
        }
        return null;
    }

    private static FieldInfo Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
}
