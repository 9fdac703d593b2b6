/*
 * Boots the game with Start() and advances frames with RunUntil until a scene, login or popup
 * appears, then checks the recorded scene order, player prefs, loaded data and the text Show()
 * lists. Tests clear Scenes before an action so that only the scenes that action loads are
 * compared. Some tests run their own server so they can stop it partway through the boot or read
 * its state file. NewDevice together with the PLATFORM_USER_ID variable sets up a second device
 * with or without a platform identity. The error cases end on the connection popup, whose first
 * button restarts the game.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The start and account jobs (J1-J8, J16) through the real scenes as the example host joins them, and their
/// error paths: a wrong password or a stopped server gives the error popup, an account conflict its popups.
/// </summary>
public class StartAccountTests : GameTest
{
    /// <summary>
    /// Matched as a substring of Show()'s output to detect the connection-error popup.
    /// </summary>
    private const string ErrorPopup = "PopupManager/Popup/Title: TXT_SCRIPTS_Connection_Issue";

    [Fact]
    public void J1_Boot_RealStartSceneShowsTheFirstLoadThenLoadsTheStartScene()
    {
        Start();
        // Right after Start the boot scene is current; StartScene follows only within the next ten
        // seconds.
        Assert.Equal("real_start_scene", Scene);

        Assert.True(RunUntil(() => Scene == "StartScene", 10));
        LoadingManager loading = Assert.Single(Object.FindObjectsOfType<LoadingManager>());
        Assert.True(loading.IsLoading());
        Assert.True(loading.firstLoad.activeInHierarchy);
        // The first-load text is the loading key followed directly by a whole percentage.
        Assert.Matches(@"LoadingManager\(Clone\)/firstLoadLoadingText: TXT_UI_Generic_Loading\d+%", Show());
    }

    [Fact]
    public void J2_StartSceneBeforeLogin_EndpointsBundlesSourcesTablesAndQuality_ThenTheLoginScene()
    {
        Start();
        bool bytesShown = false;
        // The byte counter may show only briefly while bundles download, so bytesShown latches it
        // with |= on each frame until the login scene loads.
        Assert.True(RunUntil(() =>
        {
            // Found, not LoadingManager.Instance: reading Instance would make one.
            LoadingManager loading = Object.FindObjectOfType<LoadingManager>();
            Transform bytes = loading != null ? loading.transform.Find("bytesText") : null;
            bytesShown |= bytes != null && bytes.gameObject.activeInHierarchy && bytes.GetComponent<UnityEngine.UI.Text>().text.Contains(" / ");
            return Scene == "LoginScene";
        }));

        // StartScene appears twice, before and after the social account check, and the boot ends
        // in the login scene.
        Assert.Equal(new[] { "real_start_scene", "StartScene", "SocialAccountCheck", "StartScene", "LoginScene" }, Scenes);
        // Removing "endpoints" from the configured URL gives the server base, to which the game
        // address adds "game" and the bundle address "bundles/".
        string server = Environment.GetEnvironmentVariable("GAME_ENDPOINTS_URL").Replace("endpoints", "");
        Assert.Equal(server + "game", Settings.serverAddress);
        Assert.Equal(server + "bundles/", Settings.assetBundleAddress);
        Assert.True(SocialManager.Instance.userCheckinDone);
        // The fixed bundles plus every required entry of the sorted download queue must all be
        // loaded.
        Assert.All(new[] { "audiosource", "languagesource", "bindata", "intro", "tutorial" }
            .Concat(GSDownloadQueue.sortedDownloadQueue().Where(entry => entry.required).Select(entry => entry.assetbundle)),
            bundle => Assert.NotNull(Core.ABMs.GetLoadedBundle(bundle)));
        Assert.NotNull(Object.FindObjectOfType<DarkTonic.MasterAudio.MasterAudio>());
        Assert.True(I2.Loc.LocalizationManager.postIntroSourceLoaded);
        Assert.True(GSStaticData<GSCharacter>.IsLoaded && GSStaticData<GSLoadingTip>.IsLoaded);
        // Quality level 1 is taken as high quality, and the frame-rate target comes from the
        // matching property.
        bool high = QualitySettings.GetQualityLevel() == 1;
        Assert.Equal(GSProperties.ByIdAsInt(high ? "high quality target framerate" : "low quality target framerate"), Application.targetFrameRate);
        Assert.True(bytesShown, "the byte counter was never shown while the required bundles downloaded");
    }

    [Fact]
    public void J3_SocialCheck_ASecondDeviceSignedInWithTheSameIdentityAdoptsTheLinkedAccount()
    {
        StartOwnServer();
        // The identity is set before the first boot, so the first account is linked to it.
        Environment.SetEnvironmentVariable("PLATFORM_USER_ID", "gp-player-1");
        Start();
        Assert.True(RunUntilLoggedIn());
        int linked = BlitzHelper.currentUser.ID;

        // A fresh device with the same identity adopts the linked account instead of making a new
        // one; the prefs then hold that ID too.
        NewDevice();
        Start();
        Assert.True(RunUntilLoggedIn());

        Assert.Equal(linked, BlitzHelper.currentUser.ID);
        Assert.Equal(linked, BlitzPlayerPrefs.GetInt("userID"));
        // Adopting restarts the game: the second pass finds the adopted account stored locally.
        Assert.Equal(new[] { "real_start_scene", "StartScene", "SocialAccountCheck", "real_start_scene", "StartScene", "SocialAccountCheck",
            "StartScene", "LoginScene" }, Scenes.Take(8));
    }

    [Fact]
    public void J4_CreateAccountAndLogIn_StoresTheCredentialsAndBuildsTheUserFromTheServer()
    {
        Start();
        Assert.True(RunUntilLoggedIn());

        LocalUser user = BlitzHelper.currentUser;
        Assert.True(BlitzPlayerPrefs.GetInt("userID") > 0);
        Assert.False(string.IsNullOrEmpty(BlitzPlayerPrefs.GetString("userPass")));
        Assert.Equal(BlitzPlayerPrefs.GetInt("userID"), user.ID);
        // The new-user template read from the test output's data folder is compared with the built
        // user. Units are compared by sorted classID, so their order does not matter, while items,
        // currency and keys are compared as dictionaries and pets in order.
        JObject template = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "newUser.json")));
        Assert.Equal(template["units"].Select(u => (int)u["classID"]).OrderBy(c => c), user.units.Values.Select(c => c.classID).OrderBy(c => c));
        Assert.Equal(((JObject)template["items"]).ToObject<System.Collections.Generic.Dictionary<int, int>>(), user.items);
        Assert.Equal(((JObject)template["currency"]).ToObject<System.Collections.Generic.Dictionary<int, long>>(), user.currency);
        Assert.Equal(((JObject)template["keys"]).ToObject<System.Collections.Generic.Dictionary<int, int>>(), user.keys);
        Assert.Equal(template["pets"].Select(p => (string)p["id"]), user.pets.Values.Select(p => p.id));
    }

    [Fact]
    public void J5_StartSceneAfterLogin_LoadsTheDBsAndHandsOverToTheIntroTutorial()
    {
        Start();
        // The intro tutorial manager appears while StartScene is still current and the player is
        // logged in.
        Assert.True(RunUntil(() => Object.FindObjectOfType<IntroTutorialManager>() != null));

        Assert.Equal("StartScene", Scene);
        Assert.True(LoginManager.loggedIn);
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan, 5));
        Assert.Single(Object.FindObjectsOfType<IntroTutorialManager>());
        Assert.True(Singleton<AchievementManager>.Instance.IsPlayerProgressLoaded());
        Assert.NotEmpty(DB.BattleDB.GetAllBattles());
        Assert.NotNull(D.dcm);
    }

    [Fact]
    public void J6_Restart_BootsAgainKeepingThePersistentObjectsAndThePlayer()
    {
        Start();
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan));
        int player = BlitzHelper.currentUser.ID;
        // The persistent purchaser and the old scene manager are captured so that the check after
        // the restart can compare by reference.
        VALBEVIK.IAPPurchaser purchaser = Assert.Single(Object.FindObjectsOfType<VALBEVIK.IAPPurchaser>());
        StartSceneManager oldScene = Object.FindObjectOfType<StartSceneManager>();

        // RestartGame logs out and clears the current user before the next frame runs.
        Do("call StartSceneManager RestartGame");
        Assert.False(LoginManager.loggedIn);
        Assert.Null(BlitzHelper.currentUser);
        Scenes.Clear();
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan));

        Assert.Equal("real_start_scene", Scenes[1]);
        Assert.Equal(player, BlitzHelper.currentUser.ID);
        Assert.Same(purchaser, Assert.Single(Object.FindObjectsOfType<VALBEVIK.IAPPurchaser>()));
        // Unity's overloaded == reports a destroyed object as null, so this proves the old
        // StartSceneManager was destroyed.
        Assert.True(oldScene == null);
        Assert.Single(Object.FindObjectsOfType<LoadingManager>());
    }

    [Fact]
    public void J7_CustomSettingsScene_SendsBackUntilTheStartSceneRan_ThenSetsTheLanguageLogsInAgainAndOpensTheTester()
    {
        Start();
        Assert.True(RunUntil(() => LoginManager.loggedIn && Scene == "StartScene"));
        // Logged in, but the start scene has not finished running yet.
        Assert.False(BlitzHelper.startSceneRan);
        Do("call SceneManager LoadScene CustomSettings");
        Scenes.Clear();
        // Before the start scene ran, CustomSettings sends the game straight back to StartScene,
        // giving exactly three scenes.
        Assert.True(RunUntil(() => Scenes.Count == 3));
        Assert.Equal(new[] { "StartScene", "CustomSettings", "StartScene" }, Scenes);

        // Past the intro (GameTest), the intro tutorial takes the player into the village first.
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan && VillageBuilt));
        // The daily rewards are closed before waiting for the intro tutorial to initialise.
        CloseDailyRewards();
        Assert.True(RunUntil(() => IntroTutorialManager.IsInitialized()));
        Do("call SceneManager LoadScene CustomSettings");
        Do("wait 1");
        Assert.Equal("CustomSettings", Scene);
        Do("press Canvas/Deutsch");
        Assert.Equal("Deutsch", I2.Loc.LocalizationManager.CurrentLanguage);
        Do("press Canvas/English");
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);

        LocalUser before = BlitzHelper.currentUser;
        Do("press Canvas/StartGame");
        // Starting the game from the settings logs in again: a new LocalUser object with the same
        // ID, reached through the connection scene.
        Assert.True(RunUntil(() => BlitzHelper.currentUser != before));
        Assert.Equal("ConnectionScene", Scene);
        Assert.Equal(before.ID, BlitzHelper.currentUser.ID);

        Do("call SceneManager LoadScene CustomSettings");
        Do("wait 1");
        StringWriter log = new StringWriter();
        TextWriter output = Console.Out;
        // Console output is captured to see the test battle setup being logged; finally restores
        // it even if the press throws.
        Console.SetOut(log);
        try
        {
            Do("press Canvas/TestBattle");
            Do("frames 2");
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.Contains("TestBattleSetup", log.ToString());
    }

    [Fact]
    public void J8_LoadingOverlays_BigLoadWithATip_SmallLoad_ProgressAndBytesTexts_InputBlocker()
    {
        Start();
        // Past the intro (GameTest), the intro tutorial's loads into the village are over first.
        Assert.True(RunUntil(() => VillageBuilt));
        LoadingManager loading = LoadingManager.Instance;

        // The overlays start hidden, so the following checks see only what each call shows.
        loading.HideBigLoad();
        Do("wait 1");
        Assert.False(loading.IsLoading());
        Assert.DoesNotContain("LoadingManager", Show());

        loading.ShowBigLoad();
        Do("wait 1");
        Assert.True(loading.bigLoad.activeInHierarchy);
        // Only tips with no key requirement (requireKey < 0) can show. They are regex-escaped and
        // joined as alternatives, so the shown tip must match one of them exactly.
        string tips = string.Join("|", GSStaticData<GSLoadingTip>.data.Values.Where(t => t.requireKey < 0).Select(t => Regex.Escape(t.localizedText)));
        Assert.Matches(@"LoadingManager\(Clone\)/bigLoad/loadingTip: (" + tips + ")\n", Show());
        // A progress of 0.25 reads as 25% in the loading text.
        loading.progress = 0.25f;
        loading.SetBytesTextActive(true);
        // One MiB of four; the byte text is checked only as two tokens separated by " / ".
        loading.SetBytesText(1024 * 1024, 4 * 1024 * 1024);
        Assert.Contains("LoadingManager(Clone)/loadingText: TXT_UI_Generic_Loading25%", Show());
        Assert.Matches(@"LoadingManager\(Clone\)/bytesText: \S+ / \S+ ", Show());

        loading.HideBigLoad();
        Do("wait 1");
        loading.ShowSmallLoad();
        Do("wait 1");
        Assert.True(loading.smallLoad.activeInHierarchy && !loading.bigLoad.activeInHierarchy);
        loading.HideSmallLoad();
        Do("wait 1");
        Assert.False(loading.smallLoad.activeInHierarchy);

        loading.EnableInputBlocker();
        // The input blocker alone makes IsLoading true, and disabling it makes it false again.
        Assert.True(loading.inputBlocker.activeInHierarchy && loading.IsLoading());
        loading.DisableInputBlocker();
        Assert.False(loading.inputBlocker.activeInHierarchy || loading.IsLoading());

        // A big load hidden during its fade-in is hidden.
        loading.ShowBigLoad();
        // There is no wait between show and hide, so the hide lands during the fade-in.
        loading.HideBigLoad();
        Do("wait 1");
        Assert.False(loading.bigLoad.activeInHierarchy || loading.IsLoading());
    }

    [Fact]
    public void J16_News_LatestNewsIsSeenOnceTheServerConfirmsItsKey_AndAServerChoiceItemShowsItsName()
    {
        Start();
        Assert.True(RunUntilLoggedIn());
        // After a fresh login the latest news is news_bear and not yet seen.
        News news = News.latestNews;
        Assert.Equal("news_bear", news.id);
        Assert.False(news.seen);

        // seen turns true only after a frame wait, once the server has confirmed the key.
        news.MarkSeen();
        Do("wait 1");
        Assert.True(news.seen);

        // A server choice row built with the current addresses and an empty last argument shows
        // the given name.
        listItem_ServerChoice item = listItem_ServerChoice.Instantiate("Local", Settings.serverAddress, Settings.assetBundleAddress, Settings.jsonAddress, "");
        Assert.Equal("Local", item.m_TxtServerName.text);
    }

    [Fact]
    public void Error_WrongPassword_GivesTheErrorPopup_WhoseButtonRestartsTheGame()
    {
        Start();
        Assert.True(RunUntilLoggedIn());
        // The stored password is overwritten, so the login after the restart fails.
        BlitzPlayerPrefs.SetString("userPass", "wrong");

        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntil(() => Show().Contains(ErrorPopup)));
        Assert.False(LoginManager.loggedIn);
        Assert.Contains("PopupManager/Popup/Description: TXT_SCRIPTS_Connection_CouldNotConnect", Show());

        Scenes.Clear();
        Do("press PopupManager/Popup/Button1");
        // Button1 restarts the game at the boot scene and the error popup is gone.
        Assert.True(RunUntil(() => Scene == "real_start_scene", 5));
        Assert.DoesNotContain(ErrorPopup, Show());
    }

    [Fact]
    public void Error_ServerStoppedAfterTheStartUpData_GivesTheErrorPopupAtLogin()
    {
        StartOwnServer();
        Start();
        Assert.True(RunUntilLoggedIn());

        Do("call StartSceneManager RestartGame");
        // Waiting for the static data means the server stops after the startup data, so the
        // failure lands at login.
        Assert.True(RunUntil(() => GSStaticData<GSCharacter>.IsLoaded));
        StopOwnServer();
        Assert.True(RunUntil(() => Show().Contains(ErrorPopup)));
        Assert.Equal("LoginScene", Scene);
        Assert.False(LoginManager.loggedIn);

        // OK restarts; with no server the endpoints request fails, and the popup shows again.
        Scenes.Clear();
        Do("press PopupManager/Popup/Button1");
        Assert.True(RunUntil(() => Scenes.Contains("real_start_scene") && Scene == "StartScene" && Show().Contains(ErrorPopup)));
    }

    [Fact]
    public void Error_ServerStoppedBeforeANewPlayersAccountIsMade_GivesTheErrorPopup()
    {
        StartOwnServer();
        Start();
        Assert.True(RunUntil(() => GSStaticData<GSCharacter>.IsLoaded));
        // The server stops before an account exists, so the error shows in the login scene and no
        // user ID is stored (the default 0 is read back).
        StopOwnServer();
        Assert.True(RunUntil(() => Show().Contains(ErrorPopup)));
        Assert.Equal("LoginScene", Scene);
        Assert.Equal(0, BlitzPlayerPrefs.GetInt("userID", 0));
    }

    [Fact]
    public void Error_AccountConflict_LocalUserDeclinesTheLinkedAccountAndUnlinksIt()
    {
        // The returned path is the server's state file, read at the end for the platform links.
        string serverState = StartOwnServer();
        Environment.SetEnvironmentVariable("PLATFORM_USER_ID", "gp-player-1");
        Start();
        Assert.True(RunUntilLoggedIn());
        int linked = BlitzHelper.currentUser.ID;

        NewDevice();
        // Clearing the identity makes the second device create its own local account.
        Environment.SetEnvironmentVariable("PLATFORM_USER_ID", null);
        Start();
        Assert.True(RunUntilLoggedIn());
        int local = BlitzHelper.currentUser.ID;
        Assert.NotEqual(linked, local);

        // With the identity back, the restart finds the linked account in conflict with the local
        // one.
        Environment.SetEnvironmentVariable("PLATFORM_USER_ID", "gp-player-1");
        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Title: TXT_UI_AccountConflict_AccountFound")));
        Assert.Equal("SocialAccountCheck", Scene);
        Assert.Contains("PopupManager/Popup/Description: TXT_SCRIPTS_AccountConflict_FoundWantToLoad", Show());
        // Button2 declines loading the found account. The follow-up asks about replacing the
        // account, and its Button1 keeps the local one.
        Do("press PopupManager/Popup/Button2");
        Do("frames 2");
        Assert.Contains("PopupManager/Popup/Title: TXT_SCRIPTS_AccountConflict_ReplaceAccount", Show());
        Do("press PopupManager/Popup/Button1");

        Assert.True(RunUntilLoggedIn());
        Assert.Equal(local, BlitzHelper.currentUser.ID);
        // Unlinked, the identity is free again; this login takes it.
        Assert.Equal(local, (int)JObject.Parse(File.ReadAllText(serverState))["PlatformLinks"]["gp-player-1"]);
    }
}
