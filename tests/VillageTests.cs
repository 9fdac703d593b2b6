/*
 * Drives the running game through a host that takes text commands (Do, Host.Execute) and reads the
 * scene as "path: text" lines (Show), then checks the village header, menu queue, daily rewards,
 * level-up popup, purchase menus, options, reset timer, badges, device notifications and unlock
 * tables. Most tests begin with EnterVillage, which logs a player in, can grant experience through
 * a restart and can mark the first-pet tutorial seen, then waits for the built village. Menus open
 * either through the village's buttons or through Open, which hands them data directly. Tests that
 * change shared state, such as a level's key, environment variables or console output, put it back
 * in finally blocks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The village jobs (J9, J12-J15, J34-J40) in the running village as the host joins it (a logged-in player, then
/// `call PostBattleClearManager EnterVillage`), and the branches they rest on: the 7-day and the standard
/// daily-reward layouts, a level-up popup over two levels, a purchase refused for want of currency, a badge
/// count cleared.
/// </summary>
public class VillageTests : GameTest
{
    /// <summary>
    /// Path prefix of the header's text fields in Show() output. Each assertion appends a field
    /// name, ': ', the text and '\n', so a value such as 1000 can't also match 10000.
    /// </summary>
    private const string Header = "VillageManager/VillageMain/";
    /// <summary>
    /// The badge's path up to its text. The count follows, so Badge + "3\n" means three new
    /// notifications.
    /// </summary>
    private const string Badge = "VillageManager/Bottom/ButtonGoals/NewBadge(Clone): ";

    /// <summary>
    /// Logs a new player in (past the intro tutorial, GameTest), whom the intro tutorial takes into the village. Exp
    /// is given on the server before the village is entered, and a restart makes the login bring it. For a player
    /// past the tutorials the first-pet tutorial is recorded as seen, so that it doesn't start once the menus that open
    /// on entry have closed.
    /// </summary>
    private void EnterVillage(bool pastTutorial = false, long exp = 0)
    {
        // Start comes from GameTest. The wait needs both a login and the intro tutorial manager,
        // because that tutorial is what takes the player into the village.
        Start();
        Assert.True(RunUntil(() => LoginManager.loggedIn && Object.FindObjectOfType<IntroTutorialManager>() != null));
        if (exp > 0)
        {
            // The experience is granted on the server only. The client gets it when the restart
            // below makes the login load the player again.
            ServerManager.Instance.SendMSG_giveUserExp(exp);
            // A few frames pass so the message can go out before the restart.
            Do("frames 3");
            Do("call StartSceneManager RestartGame");
            Assert.True(RunUntil(() => LoginManager.loggedIn && Object.FindObjectOfType<IntroTutorialManager>() != null));
        }
        if (pastTutorial)
        {
            // The key is recorded before the village is built, so the check that runs when the
            // entry menus close already sees it.
            IntroTutorialManager.AddTutorialKey(IntroTutorialManager.ConditionalTutType.FIRST_PET);
        }
        // VillageBuilt comes from GameTest. The second after it lets the menus that open on entry,
        // such as the daily rewards, appear before a test looks.
        Assert.True(RunUntil(() => VillageBuilt));
        Do("wait 1");
    }

    private static VillageManager Village
    {
        get { return VillageManager.Instance; }
    }

    /// <summary>
    /// Passes an optional setup callback to OpenMenu and then fetches the menu by type. Tests use
    /// the callback to give a menu its data, such as a calendar or an amount wanted, without a
    /// server reply.
    /// </summary>
    private static T Open<T>(VillageManager.MenuType type, Action<T> setup = null) where T : GameMenu
    {
        Village.OpenMenu(type, setup);
        return Village.GetMenu<T>(type);
    }

    [Fact]
    public void J35_VillageHeader_ShowsTheLoggedInPlayersNameLevelCoinsCrownsAndBothEnergies()
    {
        EnterVillage();

        // One Show() snapshot is taken and every header field is checked against it.
        string show = Show();
        Assert.Contains(Header + "txtUsername: " + BlitzHelper.currentUser.GetUsername() + "\n", show);
        Assert.Contains(Header + "txtUserLevel: Lv. 1\n", show);
        Assert.Contains(Header + "txtCoins: 1000\n", show);
        Assert.Contains(Header + "txtCrowns: 50\n", show);
        Assert.Contains(Header + "userEXPText: 0/100\n", show);
        Assert.Contains(Header + "txtStaminaPVE: 30/30\n", show);
        // Quick-loot energy comes from the login's stamina pool 2 (full: the GSProperties maximum).
        Assert.Contains(Header + "txtQuicklootStamina: 5\n", show);
    }

    [Fact]
    public void J34_Menus_TheQueueOpensTheLevelUpPopupOnceTheDailyRewardsClose_CloseAllMenusReturnsHomeWithTheTopBar()
    {
        // With 100 experience the player enters at level 2, so a level-up popup waits in the queue
        // behind the daily rewards.
        EnterVillage(true, 100);

        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_DailyRewards));
        // Two seconds with the daily rewards open must not bring the popup forward, because the
        // queue holds it until that menu closes.
        Do("wait 2");
        Assert.False(Village.IsMenuOpen(VillageManager.MenuType.Menu_UserLevelPopup));
        CloseDailyRewards();
        // After the rewards close, the popup opens within two seconds and the player is no longer
        // at village home.
        Assert.True(RunUntil(() => Village.IsMenuOpen(VillageManager.MenuType.Menu_UserLevelPopup), 2));
        Assert.False(Village.AtVillageHome());
        Assert.Contains("m_LevelUpPrefab(Clone)/m_LevelText: 2\n", Show());

        // A menu opened over the popup comes last (the village's buttons wait for the intro's catch-up, so it is called);
        // closing all closes both and shows the top bar again.
        Do("call VillageManager ButtonOptions");
        // The menu manager's last child is drawn on top, so the options menu has to be that child.
        Assert.Same(Village.GetMenu<GameMenu>(VillageManager.MenuType.Menu_Options).transform, MenuManager.Get().transform.GetChild(MenuManager.Get().transform.childCount - 1));
        Do("call VillageManager CloseAllMenus");
        Assert.True(Village.AtVillageHome());
        // Closed menus stay in the scene as inactive objects, so activeSelf is checked instead of
        // presence.
        Assert.False(MenuManager.GetMenu<GameMenu>(VillageManager.MenuType.Menu_UserLevelPopup).gameObject.activeSelf);
        Assert.False(MenuManager.GetMenu<GameMenu>(VillageManager.MenuType.Menu_Options).gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<menu_VillageTop>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void J36_DailyRewards_TheFirstCalendarShowsTheSevenDayLayout_ClaimsTodayAndPlaysTheRewardSequence()
    {
        EnterVillage();

        menu_DailyRewards daily = Village.GetMenu<menu_DailyRewards>(VillageManager.MenuType.Menu_DailyRewards);
        Assert.NotNull(daily);
        string show = Show();
        Assert.Equal(7, show.Split('\n').Count(line => line.Contains("Menu_DailyRewards/panelFirstTime/rewardListFirstTime/m_Content/listItem_DailyRewards(Clone)/txtDay")));
        Assert.Contains("rewardListFirstTime/m_Content/listItem_DailyRewards(Clone)/txtDay: TXT_SCRIPTS_REWARDS_TODAY\n", show);
        Assert.DoesNotContain("rewardListStandard/m_Content/listItem", show);
        Assert.Contains("VillageManager/m_DailyRewardsHeroWindow/m_ProgressText: 1 / 7\n", show);
        // The featured hero: the first of the calendar's summon key's group.
        Assert.Contains("VillageManager/m_DailyRewardsHeroWindow/m_HeroName: " + GSCharacter.ByID("bear").localizedDisplayName + "\n", show);
        // Day 1's item, granted by the server, plays in the reward sequence; the calendar cannot close before, nor does
        // the new player's first-pet tutorial start.
        Assert.True(RunUntil(() => Village.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence), 5));
        // isTutorial is still false while the reward sequence plays, so the first-pet tutorial
        // hasn't started over the calendar.
        Assert.False(IntroTutorialManager.isTutorial);
        // The close is refused while the granted item's sequence is pending. CloseDailyRewards
        // from GameTest then gets the menu closed.
        Do("call menu_DailyRewards ButtonClose");
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_DailyRewards));
        CloseDailyRewards();
        Assert.False(Village.m_DailyRewardsHeroWindow.gameObject.activeSelf);
        // The claim is stored locally under the reset timer's daily-reward key, as JSON that holds
        // dayClaimed 1.
        Assert.Contains("\"dayClaimed\":1", BlitzPlayerPrefs.GetString(ResetTimerManager.dailyRewardPrefKey));
        // Day 1's energy potion is held at once (the new player had 2).
        Assert.Equal(3, BlitzHelper.currentUser.items[102]);
    }

    [Fact]
    public void J36_DailyRewards_ALongerCalendarShowsTheStandardLayoutWithTheResetPanelAndMissedDays()
    {
        // Passing the tutorial keeps the first-pet tutorial from starting when the entry calendar
        // is closed.
        EnterVillage(true);
        CloseDailyRewards();

        long start = DBTimeHelper.GetCurrentDBTimestamp() - 4 * 86400;
        // A server response built in the test and given straight to Setup. It is an 18-day
        // calendar at realDay 5 with three days claimed, much longer than the seven-day first
        // calendar.
        ServerObjects.ServerObj_Response calendar = new ServerObjects.ServerObj_Response
        {
            success = true,
            totalDays = 18,
            totalLimitSecs = 18 * 86400,
            dailyRewardJson = "{\"dailyRewardID\":1,\"dayClaimed\":3,\"realDay\":5,\"startTs\":" + start + ",\"GSSummonKeyID\":\"sk_basic\"}",
        };
        menu_DailyRewards daily = Open<menu_DailyRewards>(VillageManager.MenuType.Menu_DailyRewards, menu => menu.Setup(calendar));
        // One second for the menu and the hero window to lay out.
        Do("wait 1");

        string show = Show();
        Assert.DoesNotContain("rewardListFirstTime/m_Content/listItem", show);
        Assert.Equal(7, show.Split('\n').Count(line => line.Contains("Menu_DailyRewards/panelStandard/rewardListStandard/m_Content/listItem_DailyRewards(Clone)/txtDay")));
        // The progress shows dayClaimed 3 out of the seven days on the page.
        Assert.Contains("VillageManager/m_DailyRewardsHeroWindow/m_ProgressText: 3 / 7\n", show);
        Assert.Matches(@"m_DailyRewardsHeroWindow/m_ResetTimeText: TXT_UI_Map_RESETSIN <color=#e66767>1[34]d \d+h \d+m \d+s</color>", show);
        Assert.True(Village.m_DailyRewardsHeroWindow.m_ResetPanel.activeSelf);
        // Two days missed (day 5, three claimed): the first two marks show.
        GameObject[] marks = Field<GameObject[]>(daily, "m_MissedDayExMarks");
        // Each mark's state is set by its index: marks 0 and 1 are active and the rest are
        // inactive. realDay 5 minus dayClaimed 3 gives the two.
        Assert.All(marks, mark => Assert.Equal(Array.IndexOf(marks, mark) < 2, mark.activeSelf));
        // Nothing was granted, so no reward sequence: the menu closes at once.
        Do("call menu_DailyRewards ButtonClose");
        Assert.False(Village.IsMenuOpen(VillageManager.MenuType.Menu_DailyRewards));
    }

    [Fact]
    public void J38_LevelUpPopup_OverTwoLevels_ClaimsEachLevelsRewardAndShowsItsUnlocks_ThenCloses()
    {
        // 260 experience raises the new player two levels at once, so popups for levels 2 and 3
        // are both queued.
        EnterVillage(true, 260);
        Assert.Contains(Header + "txtUserLevel: Lv. 3\n", Show());
        CloseDailyRewards();
        // The popups play one level at a time, starting from the lowest one that hasn't been
        // shown, which is level 2.
        Assert.True(RunUntil(() => Show().Contains("m_LevelUpPrefab(Clone)/m_LevelText: 2\n"), 3));
        Assert.Contains("m_LevelUpPrefab(Clone)/m_RewardParent/listItem_GenericItem(Clone)/m_QuantityText: x", Show());
        // Level 2 brings a reward but no unlock rows.
        Assert.DoesNotContain("TXT_UI_Unlock_", Show());

        // ButtonOkAnim is pressed again on every pass until level 3's content shows. A press that
        // does nothing yet doesn't fail the test.
        Assert.True(RunUntil(() =>
        {
            Host.Execute("call menu_UserLevelPopup ButtonOkAnim");
            return Show().Contains("m_LevelUpPrefab(Clone)/m_LevelText: 3\n");
        }, 5));
        // Level 3 unlocks the fourth slot (GSLevelUnlock, visible rows only).
        Assert.True(RunUntil(() => Show().Contains(": TXT_UI_Unlock_FourthSlot\n"), 3));
        Assert.DoesNotContain("TXT_UI_Unlock_Mine", Show());
        // The same retry, now until the popup has closed after the last queued level.
        Assert.True(RunUntil(() =>
        {
            Host.Execute("call menu_UserLevelPopup ButtonOkAnim");
            return !Village.IsMenuOpen(VillageManager.MenuType.Menu_UserLevelPopup);
        }, 5));
        // One frame passes before checking that the level prefab has left the scene.
        Do("frames 1");
        Assert.DoesNotContain("m_LevelUpPrefab(Clone)", Show());

        // The server keeps both levels' keys: the next login queues no popup.
        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntilLoggedIn());
        Assert.True(BlitzHelper.currentUser.keys.ContainsKey(3002) && BlitzHelper.currentUser.keys.ContainsKey(3003));
    }

    [Fact]
    public void J38_LevelUpPopup_ThePlainOkAfterTheFirstLevel_PlaysTheNextLevel()
    {
        EnterVillage(true, 260);
        CloseDailyRewards();
        // At level 2 the plain ButtonOk is used instead of the animated one.
        Assert.True(RunUntil(() => Show().Contains("m_LevelUpPrefab(Clone)/m_LevelText: 2\n"), 3));
        Do("call menu_UserLevelPopup ButtonOk");
        // The plain ButtonOk still moves the queue on to level 3.
        Assert.True(RunUntil(() => Show().Contains("m_LevelUpPrefab(Clone)/m_LevelText: 3\n"), 3));
    }

    [Fact]
    public void J38_LevelUpPopup_ALevelWithoutAKey_QueuesNoPopup()
    {
        EnterVillage(true);
        // Level 1's row is shared game data, so its key is set to zero only inside try and
        // restored in finally. Later tests see the real value again.
        AccountLevelObj level = DB.AccountLevelDB.GetAccountLevelData(1);
        int key = level.keyID;
        try
        {
            level.keyID = 0;
            // Calling OnEnterVillage directly runs again the check that queues level popups. With
            // keyID 0 nothing is queued.
            MenuManager.GetMenu<menu_UserLevelPopup>(VillageManager.MenuType.Menu_UserLevelPopup).OnEnterVillage();
            Assert.True(VillageManager.MenuQueue.IsEmpty());
        }
        finally
        {
            level.keyID = key;
        }
    }

    [Fact]
    public void J12_OutOfMenus_ShowTheCrownCost_BuyTheShortfall_AndTheHeaderShowsTheNewBalances()
    {
        EnterVillage();

        // 7 kitsune chips wanted, 5 held: 2 at 5 crowns.
        Open<menu_OutOfKitsuneChips>(VillageManager.MenuType.Menu_OutOfKitsuneChips, menu => menu.Setup(7));
        // 2 chips at 5 crowns cost 10, so the 50 crowns fall to 40.
        Do("call menu_OutOfKitsuneChips ButtonBuyKitsuneChips");
        Assert.True(RunUntil(() => !Village.IsMenuOpen(VillageManager.MenuType.Menu_OutOfKitsuneChips), 5));
        // The chips count as quick-loot stamina: the 5 held plus the 2 bought make 7.
        Assert.Equal(7f, QuickLootStaminaManager.Instance.GetQuickLootStamina());
        Assert.Contains(Header + "txtCrowns: 40\n", Show());

        // 1300 coins wanted, 1000 held: 300 at 0.1 crowns.
        Open<menu_OutOfCoins>(VillageManager.MenuType.Menu_OutOfCoins, menu => menu.Setup(1300));
        // The cost is shown before buying: 300 × 0.1 = 30 crowns.
        Assert.Contains("MenuManager/Menu_OutOfCoins/m_CrownCostText: 30\n", Show());
        Do("call menu_OutOfCoins ButtonBuyCoins");
        Assert.True(RunUntil(() => !Village.IsMenuOpen(VillageManager.MenuType.Menu_OutOfCoins), 5));
        string show = Show();
        Assert.Contains(Header + "txtCoins: 1300\n", show);
        // 40 − 30 leaves 10 crowns. The header and the currency manager must agree on this value.
        Assert.Contains(Header + "txtCrowns: 10\n", show);
        Assert.Equal(10L, CurrencyManager.getCurrency(CurrencyManager.CurrencyType.crowns));
    }

    [Fact]
    public void J12_OutOfCoins_RefusedForWantOfCrowns_SendsNothingAndOpensTheShopOnTheCurrencies()
    {
        EnterVillage();

        // 1000 coins short cost 100 crowns; 50 are held.
        Open<menu_OutOfCoins>(VillageManager.MenuType.Menu_OutOfCoins, menu => menu.Setup(2000));
        // 1000 coins × 0.1 = 100 crowns, more than the 50 held, so the purchase is refused.
        Assert.Contains("MenuManager/Menu_OutOfCoins/m_CrownCostText: 100\n", Show());
        Do("call menu_OutOfCoins ButtonBuyCoins");
        Do("wait 2");
        // The refusal closes the out-of-coins menu and opens the shop in its place.
        Assert.False(Village.IsMenuOpen(VillageManager.MenuType.Menu_OutOfCoins));
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_Shop));
        // The restart reloads from the server. Both balances still hold the starting 1000 and 50,
        // which shows no purchase was applied there.
        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntilLoggedIn());
        Assert.Equal(1000L, BlitzHelper.currentUser.currency[2]);
        Assert.Equal(50L, BlitzHelper.currentUser.currency[1]);
    }

    [Fact]
    public void J9_Options_SoundAndMusicToggles_FeedbackSentWithItsPopup_ALanguageChosenRestartsInIt()
    {
        // This calls GameTest's EnterVillage, not the overload in this class.
        base.EnterVillage();
        Do("press VillageManager/Bottom/ButtonOptions");
        menu_Options02 options = Village.GetMenu<menu_Options02>(VillageManager.MenuType.Menu_Options);
        Assert.Contains("MenuManager/Menu_Options/userID: Player ID: " + BlitzHelper.currentUser.ID + "\n", Show());

        // The starting states are saved, so each toggle can be checked against them whichever way
        // it begins.
        bool sfx = AudioManager.Instance.IsSFXEnabled(), music = AudioManager.Instance.IsMusicEnabled();
        Do("call menu_Options02 Button_SFX");
        Do("call menu_Options02 Button_Music");
        Assert.Equal(!sfx, AudioManager.Instance.IsSFXEnabled());
        // The X mark shows while a sound is off. After the toggle the mark is active exactly when
        // the sound had been on.
        Assert.Equal(sfx, options.sfxX.activeSelf);
        Assert.Equal(!music, AudioManager.Instance.IsMusicEnabled());
        Assert.Equal(music, options.musicX.activeSelf);

        Do("call menu_Options02 Button_ContactCustomerSupport");
        // Customer support swaps the options tab for the feedback tab.
        Assert.True(options.feedbackTab.activeSelf && !options.optionsTab.activeSelf);
        Do("type MenuManager/Menu_Options/feedback The bear is too strong");
        Do("call menu_Options02 Button_SendFeedback");
        // The sent popup confirms the send. After it, the menu is back on the options tab and the
        // field is empty.
        Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Title: TXT_SCRIPTS_Feedback_Sent\n"), 5));
        Assert.True(options.optionsTab.activeSelf && !options.feedbackTab.activeSelf);
        Assert.True(string.IsNullOrEmpty(options.feedback.text));

        // Choosing Deutsch restarts the game in that language. The header's level label then reads
        // "St." instead of "Lv.".
        Do("type MenuManager/Menu_Options/LanguagePanel/languageDropdown Deutsch");
        Assert.True(RunUntil(() => Show().Contains(Header + "txtUserLevel: St. 1\n")));
        // The language is the save's: another device starts in English, the next start with this save in Deutsch.
        string save = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        NewDevice();
        EnterVillage();
        Assert.True(RunUntil(() => Show().Contains(Header + "txtUserLevel: Lv. 1\n")));
        // Returning to the first save makes the next start use its language.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", save);
        EnterVillage();
        Assert.True(RunUntil(() => Show().Contains(Header + "txtUserLevel: St. 1\n")));
    }

    [Fact]
    public void J9_Options_ReopenedAfterTheAboutTab_TheAboutButtonWorks_ALanguageChangeRestartsOnce()
    {
        base.EnterVillage();
        Do("press VillageManager/Bottom/ButtonOptions");
        Do("call menu_Options02 Button_About");
        Do("call VillageManager CloseMenu Menu_Options");
        Do("press VillageManager/Bottom/ButtonOptions");
        menu_Options02 options = Village.GetMenu<menu_Options02>(VillageManager.MenuType.Menu_Options);
        Assert.True(options.optionsTab.activeSelf);
        Assert.True(options.aboutButton.interactable);

        // Console output is captured only around the language change and restored in finally, so
        // later output still prints. The reset message must appear exactly once.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter output = Console.Out;
        Console.SetOut(log);
        try
        {
            Do("type MenuManager/Menu_Options/LanguagePanel/languageDropdown Deutsch");
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "RESETTING THE GAME"));
    }

    [Fact]
    public void J9_Options_FacebookLink_AConflictAsksYesOrCancel_CancelKeepsThePlayer_YesMovesToTheLinkedAccount()
    {
        // The Facebook user-id setting is an environment variable. Its old value is restored in
        // finally for later tests.
        string facebook = Environment.GetEnvironmentVariable(Facebook.Unity.FB.UserIdSetting);
        try
        {
            Environment.SetEnvironmentVariable(Facebook.Unity.FB.UserIdSetting, "fb-village-1");
            // StartOwnServer, from GameTest, is called before any player logs in.
            StartOwnServer();
            base.EnterVillage();
            int linked = BlitzHelper.currentUser.ID;
            Do("press VillageManager/Bottom/ButtonOptions");
            menu_Options02 options = Village.GetMenu<menu_Options02>(VillageManager.MenuType.Menu_Options);
            Do("call menu_Options02 Button_Facebook");
            // The success popup is a private field, read through GameTest's Field helper.
            GameObject success = Field<GameObject>(options, "m_SuccessPopup");
            Assert.True(RunUntil(() => success.activeSelf, 5));
            // While the success popup is up, the language dropdown is hidden. Closing the popup
            // brings it back.
            Assert.False(options.languageDropdown.gameObject.activeInHierarchy);
            Do("call menu_Options02 CloseSuccess");
            Assert.True(options.languageDropdown.gameObject.activeInHierarchy && !success.activeSelf);

            // Another device, another player, the same Facebook identity.
            string firstDevice = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            NewDevice();
            base.EnterVillage();
            int other = BlitzHelper.currentUser.ID;
            // The second device made a new player, different from the linked one.
            Assert.NotEqual(linked, other);
            Do("press VillageManager/Bottom/ButtonOptions");
            Do("call menu_Options02 Button_Facebook");
            Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Title: TXT_UI_AccountConflict_AccountFound\n"), 5));
            Assert.Contains("PopupManager/Popup/Button1/Text: TXT_UI_Generic_Yes\n", Show());
            Assert.Contains("PopupManager/Popup/Button2/Text: TXT_UI_Generic_Cancel\n", Show());
            // Button2 carries the Cancel label, so pressing it keeps the current player and the
            // options menu stays usable.
            Do("press PopupManager/Popup/Button2");
            Do("wait 2");
            Assert.Equal(other, BlitzHelper.currentUser.ID);
            Assert.True(Village.GetMenu<menu_Options02>(VillageManager.MenuType.Menu_Options).languageDropdown.gameObject.activeInHierarchy);

            Do("call menu_Options02 Button_Facebook");
            Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Button1/Text: TXT_UI_Generic_Yes\n"), 5));
            // Button1 carries the Yes label. Yes moves this device to the linked player, and the
            // re-login may take up to 30 seconds.
            Do("press PopupManager/Popup/Button1");
            Assert.True(RunUntil(() => LoginManager.loggedIn && BlitzHelper.currentUser != null && BlitzHelper.currentUser.ID == linked, 30));
            // The switch is also stored as the device's saved userID.
            Assert.Equal(linked, BlitzPlayerPrefs.GetInt("userID"));

            // The first device still logs in to its account.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", firstDevice);
            // Starting again on the first device's save logs in to the linked player.
            Start();
            Assert.True(RunUntil(() => LoginManager.loggedIn && BlitzHelper.currentUser != null && BlitzHelper.currentUser.ID == linked));
        }
        finally
        {
            Environment.SetEnvironmentVariable(Facebook.Unity.FB.UserIdSetting, facebook);
        }
    }

    [Fact]
    public void J13_ResetTimer_TheDailyKeyCheckSendsOneResetableAction_ThenWaitsADay()
    {
        EnterVillage(true, 260);
        CloseDailyRewards();
        Do("call VillageManager CloseAllMenus");
        Village.OpenMenu(VillageManager.MenuType.Menu_HeroSummoner);
        // No free-summon reset entry exists before the first check.
        Assert.False(PlayerPrefs.HasKey("RESETPREF_freeSummon"));

        bool done = false;
        // The check runs asynchronously, but the free-summon action is already marked as being
        // tried when it returns, before the callback sets done.
        ResetTimerManager.DailyKeyTimeCheck(() => done = true);
        Assert.True(ResetTimerManager.TryingResetableAction(ResetTimerManager.ResetType.freeSummon));
        // The open summoner re-reads its keys before the callback runs.
        Assert.True(RunUntil(() => done, 5));
        Assert.False(ResetTimerManager.TryingResetableAction(ResetTimerManager.ResetType.freeSummon));
        // After the callback, the next reset is a day away: 86400 seconds, less the few seconds
        // that have passed.
        Assert.InRange(ResetTimerManager.TimeTillNextReset(ResetTimerManager.ResetType.freeSummon), 86390, 86400);

        // A second check within the same day sends nothing.
        ResetTimerManager.DailyKeyTimeCheck(() => done = false);
        Assert.False(ResetTimerManager.TryingResetableAction(ResetTimerManager.ResetType.freeSummon));
        Do("wait 2");
        // done is still true after two seconds, so the second callback hasn't run in that time.
        Assert.True(done);
    }

    [Fact]
    public void J14_Badges_ANotificationCountsOnItsHandler_NewBeforeActionAvailable_ClearedItHides()
    {
        EnterVillage();
        // The player's two daily goals and one achievement are new.
        Assert.Contains(Badge + "3\n", Show());

        // Id 900 is counted as available for action, with count 2, in the daily-goal category.
        // While new notifications are showing, the action-available badge stays hidden.
        InGameNotificationManager.Notify(900, 2, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.DailyGoal);
        Do("frames 1");
        Assert.DoesNotContain("ActionAvailableBadge(Clone)", Show());

        // Clearing the new notifications hides the new badge and shows the action-available badge
        // with its count of 2.
        Do("call NotificationHandler ButtonClearNewNotifications");
        Do("frames 1");
        Assert.DoesNotContain("NewBadge(Clone)", Show());
        Assert.Contains("VillageManager/Bottom/ButtonGoals/ActionAvailableBadge(Clone): 2\n", Show());

        // Removing the only action-available entry leaves no badge of either kind; "Badge(Clone)"
        // matches both.
        InGameNotificationManager.Unnotify(900, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.DailyGoal);
        Do("frames 1");
        Assert.DoesNotContain("Badge(Clone)", Show());
    }

    [Fact]
    public void J37_GoalsAndAchievements_EachTabMarksItsQuestsSeen_AndTheBadgeClears()
    {
        EnterVillage(true);
        CloseDailyRewards();
        Assert.Contains(Badge + "3\n", Show());

        Do("press VillageManager/Bottom/ButtonGoals");
        Assert.Contains("MenuManager/Menu_DailyGoalsAndAchievements/m_HeaderText: TXT_UI_DailyGoals_Title\n", Show());
        // Opening the goals tab marks the two daily goals seen, leaving the achievement's 1.
        Assert.Contains(Badge + "1\n", Show());
        // One row per daily goal with its progress and its reward's entries (5002: item 102, a stamina
        // item showing its attributes' sum; 5005: item 301 x1).
        const string Goals = "MenuManager/Menu_DailyGoalsAndAchievements/m_DailyGoalsMenu/";
        Assert.Contains(Goals + "Quest1/m_ProgressText: 50%\n" + Goals + "Quest1/ListItem_DailyQuestReward(Clone)/m_RewardCountText: x10\n", Show());
        Assert.Contains(Goals + "Quest2/ListItem_DailyQuestReward(Clone)/m_RewardCountText: x1\n", Show());
        // No achievement rows appear while the goals tab is active.
        Assert.DoesNotContain(Goals + "Quest101", Show());

        menu_DailyGoalsAndAchievements goals = Village.GetMenu<menu_DailyGoalsAndAchievements>(VillageManager.MenuType.Menu_DailyGoalsAndAchievements);
        UnityEngine.UI.Button tab = Field<UnityEngine.UI.Button>(goals, "m_AchievementsTabButton");
        // The tab button's click is invoked directly. Its private field is read through Field.
        tab.onClick.Invoke();
        Assert.Contains("MenuManager/Menu_DailyGoalsAndAchievements/m_HeaderText: TXT_UI_Achievements_Title\n", Show());
        // With both tabs seen, the new badge disappears.
        Assert.DoesNotContain("NewBadge(Clone)", Show());
        // The achievement's row (reward 5004: item 102 x3) shows once its tab is active.
        const string Achievements = "MenuManager/Menu_DailyGoalsAndAchievements/m_AchievementsMenu/";
        Assert.Contains(Achievements + "Quest101/m_ProgressText: 100%\n" + Achievements + "Quest101/ListItem_DailyQuestReward(Clone)/m_RewardCountText: x10\n", Show());
        // Only the achievement's row shows a reward entry. includeInactive true also counts hidden
        // entries.
        Assert.Single(goals.GetComponentInChildren<submenu_Achievements>(true).GetComponentsInChildren<listItem_DailyQuestReward>(true));
    }

    [Fact]
    public void J15_DeviceNotifications_ScheduledFromTheGSNotificationsRowsOnLeaving_ClearedAtTheNextLogin()
    {
        EnterVillage();
        // Quick-loot stamina is set below full, so a stamina-full notification has to be
        // scheduled.
        QuickLootStaminaManager.Instance.SetQuickLootStamina(2);
        // A daily goal that expires in two hours gets its warning then.
        BlitzHelper.currentUser.activeQuests[0].expireTs = DBTimeHelper.GetCurrentDBTimestamp() + 7200;

        // The player leaves the game.
        UnityEngine.StandIn.Engine.Quit();
        LocalNotification.Scheduled[] scheduled = LocalNotification.ScheduledNotifications.ToArray();
        LocalNotification.Scheduled full = Assert.Single(scheduled, n => n.id == (int)GSNotificationType.StaminaFull * 100);
        // The expected delay is three hours, written in milliseconds.
        Assert.Equal(3 * 3600 * 1000L, full.delayMs);
        Assert.Equal(GSNotifications.ByTypeAndSubtypeIndex(GSNotificationType.StaminaFull, 0).localizedHeaderText, full.title);
        // The player has a goal to claim; battle 107 not yet won, its inactive reminder after the row's delay.
        LocalNotification.Scheduled goals = Assert.Single(scheduled, n => n.id == (int)GSNotificationType.LeaveAppWithUnclaimedGoals * 100);
        Assert.Equal("You have goals to claim.", goals.message);
        Assert.Equal(86400000L, Assert.Single(scheduled, n => n.id / 100 == (int)GSNotificationType.Inactive02).delayMs);
        // The goal expires in 7200 s, which is 7,200,000 ms. The range allows up to 10 seconds to
        // have passed since expireTs was set.
        Assert.InRange(Assert.Single(scheduled, n => n.id == (int)GSNotificationType.DailyGoalExpireWarning * 100).delayMs, 7190000L, 7200000L);

        // The login after the restart removes every scheduled notification.
        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntilLoggedIn());
        Assert.Empty(LocalNotification.ScheduledNotifications);
    }

    [Fact]
    public void J39_MineAndChallenge_OpenFromTheVillageButtons_AndCloseWithTheirButtons()
    {
        EnterVillage(true);
        CloseDailyRewards();

        Do("press VillageManager/Bottom/ButtonMine");
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_Mine));
        // Each menu's Close button takes the player back to village home.
        Do("press MenuManager/Menu_Mine/Close");
        Assert.True(Village.AtVillageHome());

        Do("press VillageManager/Bottom/ButtonChallenge");
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_Challenge));
        Assert.Contains("MenuManager/Menu_Challenge/worldProgress: ", Show());
        Do("press MenuManager/Menu_Challenge/Close");
        Assert.True(Village.AtVillageHome());
        // The challenge menu remains in the scene, inactive.
        Assert.False(MenuManager.GetMenu<GameMenu>(VillageManager.MenuType.Menu_Challenge).gameObject.activeSelf);
    }

    [Fact]
    public void J40_LevelUnlocksAndLifetimeAwards_FromTheirTables()
    {
        // No village is needed. Logging in is enough for these lookups.
        Start();
        Assert.True(RunUntilLoggedIn());

        Assert.Equal(3, GSLevelUnlock.ByFeature("fourth slot"));
        // A feature that isn't in the table gives level 0, not an error.
        Assert.Equal(0, GSLevelUnlock.ByFeature("no such feature"));
        Assert.Equal("unlock_pvp", GSLevelUnlock.SpriteNameForFeature("pvp"));
        Assert.Equal(3, GSLifetimeAward.GetAwardsByLinkingID("pvp_season").Count());
        Assert.Equal(1, GSLifetimeAward.GetAwardForRank("pvp_season", 1).MinRank);
        // Ranks 1 and 7 return awards with MinRank 1 and 10.
        Assert.Equal(10, GSLifetimeAward.GetAwardForRank("pvp_season", 7).MinRank);
        // Rank 150 matches none of the three pvp_season awards, so the lookup returns null.
        Assert.Null(GSLifetimeAward.GetAwardForRank("pvp_season", 150));
    }
}
