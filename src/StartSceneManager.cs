/*
 * Boots the game from its start scene, along one of two paths chosen by whether the player is
 * logged in. A player who is not logged in gets the server endpoints resolved through a callback,
 * passes a social account check scene, has the core asset bundles, databases and quality settings
 * prepared, and is sent on to a settings or login scene. A logged-in player gets those same
 * requirements only if static flags show they have not run yet, then the intro tutorial,
 * achievement loading and one-time setup. Static flags such as basicReqsDone and
 * BlitzHelper.startSceneRan carry state across scene loads. RestartGame clears that state and
 * tears the scene down so that the boot starts again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Core;

using DG.Tweening;


public class StartSceneManager : MonoBehaviour
{
    public static int m_buildNum = 429;

    private bool loadSettingsScene = false;
    public DebugCanvasManager debugCanvas;

    public BlitzPlayerPrefs.GameMode gameMode;
    public SettingsScriptableObject settings;
    public bool autoLoadDemoBattle = false;
    private bool readyToPlay = false;
    public bool useStreamingAssetBundles = true;

    public GameObject rockAura;
    public GameObject rockSpiral;
    public Animator rockAnimator;
    public float rockAuraDelay = 3.0f;

    public GameObject loadingManager;
    public GameObject introTutorialPrefab;

    /// <summary>
    /// Static, so it survives scene loads. It is set only at the end of doBasicRequirements and
    /// cleared only by RestartGame, which lets the logged-in path skip the bundle and database
    /// setup when it has already run.
    /// </summary>
    private static bool basicReqsDone = false;

    /// <summary>
    /// These four strings are property ids looked up in GSProperties by ApplyQualitySettings.
    /// </summary>
    private static readonly string HIGH_QUALITY_TARGET_FRAMERATE = "high quality target framerate";
    private static readonly string LOW_QUALITY_TARGET_FRAMERATE = "low quality target framerate";
    private static readonly string HIGH_QUALITY_ANTI_ALIASING = "high quality anti aliasing";
    private static readonly string LOW_QUALITY_ANTI_ALIASING = "low quality anti aliasing";

    /// <summary>
    /// Quality level index compared against QualitySettings.GetQualityLevel; every other level gets
    /// the low framerate, the low anti-aliasing and the 1280x720 resolution cap.
    /// </summary>
    private static readonly int HIGH_QUALITY_LEVEL = 1;

    /// <summary>
    /// Passed as the callback to EndpointManager.Initialize in Start. It copies the endpoint fields
    /// into the static Settings, then derives the game mode and the analytics attributes from them;
    /// url is forwarded only to AnalyticsManager.
    /// </summary>
    public static void InitializeFromEndpoints(string url, EndpointsObject endpointsObj)
    {
        Settings.serverAddress = endpointsObj.gameServer;
        Settings.assetBundleAddress = endpointsObj.assetBundleLocation;
        Settings.jsonAddress = endpointsObj.jsonLocation;
        Settings.enviroment = endpointsObj.enviroment;

        Debug.Log("::::::::::::::::::::: endpoint settings :::::::::::::::::::::");

        Debug.Log(Settings.serverAddress);
        Debug.Log(Settings.assetBundleAddress);
        Debug.Log(Settings.jsonAddress);
        Debug.Log(Settings.enviroment);
        Debug.Log("::::::::::::::::::::::::::::::::::::::::::::::::::::::::::");

        // Dev is the fallback, so any environment string other than "release", "stable" or "rc",
        // including null, leaves the mode at Dev.
        BlitzPlayerPrefs.GameMode mode = BlitzPlayerPrefs.GameMode.Dev;
        switch (Settings.enviroment)
        {
            case "release":
                mode = BlitzPlayerPrefs.GameMode.Release;
                break;
            case "stable":
                mode = BlitzPlayerPrefs.GameMode.Stable;
                break;
            case "rc":
                mode = BlitzPlayerPrefs.GameMode.RC;
                break;
        }
		BlitzPlayerPrefs.setupGameMode(mode);

        Analytics.Instance.UpdateCommonAttribute("environment", Settings.enviroment );
        Analytics.Instance.UpdateCommonAttribute("game_server", Settings.serverAddress);
        Analytics.Instance.UpdateCommonAttribute("assetbundle", Settings.assetBundleAddress);

        AnalyticsManager.Instance.SetUrl(endpointsObj.analyticsServer);
        AnalyticsManager.Instance.DoEndpoints(url, Settings.assetBundleAddress, Settings.serverAddress, Settings.jsonAddress, Settings.enviroment);
    }

    /// <summary>
    /// Caps the render resolution only when the native pixel count exceeds the cap, and widens one
    /// side of the cap to match a non-standard aspect. Example: at high quality a 2560x1440 screen
    /// has 3,686,400 pixels, which is over 1920x1080 = 2,073,600, so it is set to 1920x1080 if its
    /// aspect matches the constant.
    /// </summary>
    private void SetResolution( )
    {
        int maxX = 1280;
        int maxY = 720;
        if( QualitySettings.GetQualityLevel( ) == HIGH_QUALITY_LEVEL)
        {
            maxX = 1920;
            maxY = 1080;
        }

        Debug.Log( "TESTEST Mem: " + SystemInfo.graphicsMemorySize + " Level: " + SystemInfo.graphicsShaderLevel );

        
        // Screens at or below the cap's pixel count are left at their native resolution.
        if( Screen.width * Screen.height > maxX * maxY )
        {
            float aspect = (float)Screen.width / (float)Screen.height;
            if( !Mathf.Approximately( aspect, Util.ASPECT_16_9 ) )
            {
                if( aspect > Util.ASPECT_16_9 )
                {
                    //Horizontal stretch!
                    aspect /= Util.ASPECT_16_9;
                    // Worked example: if the screen aspect divided by the constant is 1.125, a
                    // 1280 cap becomes ceil(1.125 * 1280) = 1440 and the height stays 720.
                    maxX = Mathf.CeilToInt( aspect * maxX );

                    Debug.Log( "QualityManager: Stretching horizontally");
                }
                else
                {
                    //Vertical stretch!
                    aspect /= Util.ASPECT_16_9;
                    // Worked example: if the ratio is 0.8, a 720 cap becomes ceil(1.25 * 720) =
                    // 900 and the width stays 1280.
                    maxY = Mathf.CeilToInt( ( 1.0f / aspect ) * maxY );

                    Debug.Log( "QualityManager: Stretching vertically");
                }
            }

            Debug.Log( "QualityManager: Setting resolution to " + maxX + "x" + maxY + ", native " + Screen.width + "x" + Screen.height );

            //Set fullscreen = true because otherwise the phone will boot to a viewable bar
            //where the game does not appear to be working properly.
            Screen.SetResolution( maxX, maxY, true );
        }
    }

    /// <summary>
    /// Runs as a coroutine, so each yield return null hands one frame back to Unity. Several steps
    /// are spaced out this way so that the loading screen can update between them.
    /// </summary>
    private IEnumerator Start()
    {

        Debug.LogWarning("StartScene scene loaded");

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Mono reads this variable to pick its reflection-based serializer. It is set only on
            // iPhone builds, before any later step here runs.
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }

        Input.multiTouchEnabled = false;

        if (!LoginManager.loggedIn)
        {
            // An empty server address means the endpoints have not been resolved in this run,
            // either on a fresh boot or after RestartGame nulled it.
            if (string.IsNullOrEmpty(Settings.serverAddress))
            {
                // Load our loading manager
	            LoadingManager preExistingLoadingManager = FindObjectOfType<LoadingManager>();

	            if( preExistingLoadingManager == null )
	            {
		            // Only instantiate one once, since SceneManager will destroy it if it needs to.
		            GameObject go = GameObject.Instantiate( loadingManager);
		            // The loading manager is kept across scene loads. The FindObjectOfType check
		            // above prevents a second copy after a reload.
		            DontDestroyOnLoad(go);
	            }

                LoadingManager.Instance.ApproachProgress(0.6f, 50f);
                // One frame passes before isFading is polled, so the fade started by
                // ApproachProgress can register first.
                yield return null;
                while (LoadingManager.Instance.isFading)
                {
                    yield return null;
                }

                yield return null;

                // InitializeFromEndpoints fills Settings.serverAddress when the endpoints arrive.
                // The re-check below stops the whole boot if no address was set.
                yield return EndpointManager.Instance.Initialize( InitializeFromEndpoints );

                yield return null;

                if (string.IsNullOrEmpty(Settings.serverAddress))
                {
                    yield break;
                }

                yield return null;
            }

            // Inserting the "check if logged in FB" scene here, since it doesn't touch asset bundles or game json
            bool doSocialCheck = true;
            if (doSocialCheck)
            {
                // Until the social check-in has run, control leaves for that scene and this
                // coroutine ends. That scene is expected to come back here once userCheckinDone is
                // set.
                if (!SocialManager.Instance.userCheckinDone)
                {
                    SceneManager.LoadScene("SocialAccountCheck");
                    yield break;
                }
            }

            // The value is written only when missing, so a saved value such as 0 is kept. The
            // repair block on the logged-in path needs this value to be 1.
            if (!PlayerPrefs.HasKey("devStart_newUser"))
                PlayerPrefs.SetInt("devStart_newUser", 1);

            BlitzHelper.internalVersion = settings.internalGameVersion.ToString();

            LoadingManager.Instance.ShowBigLoad();

            yield return null;
            yield return null;

            loadSettingsScene = Settings.loadCustomSettingsScene;
            readyToPlay = false;

            yield return null; 

            // Must finish before any scene change, because it creates the persistent audio and
            // language objects and initialises the class database.
            yield return doBasicRequirements();

            if (autoLoadDemoBattle)
            {
                readyToPlay = true;
                yield break;
            }

            if (loadSettingsScene)
            {
                yield return new WaitForSeconds(0.5f);
                SceneManager.LoadScene("CustomSettings");
                yield break;
            }
            else
            {
                SceneManager.LoadScene("LoginScene");
                yield break;
            }


        }
        else
        {
            // Needed when the logged-in path is reached without the other path having run in this
            // process, for example straight after RestartGame, which clears basicReqsDone.
            if (!basicReqsDone)
                yield return doBasicRequirements();

            {
                bool introTakeOver = false;

                GameObject.Instantiate(introTutorialPrefab);
                introTakeOver = true;

                // If this is a player that has been through onboarding, but there are some missing
                // achievements, fix it.
                if (PlayerPrefs.HasKey("devStart_newUser") &&
                    PlayerPrefs.GetInt("devStart_newUser") == 1 &&
                    PlayerPrefs.HasKey("devStart_doIntro") &&
                    PlayerPrefs.GetInt("devStart_doIntro") == 0)
                {
                    ServerManager.Instance.SendMSG_giveUserExp(DB.AccountLevelDB.ExpToLevel(5));

                    List<int> winKeys = new List<int>();
                    foreach (var battle in DB.BattleDB.GetAllBattles().Values)
                    {
                        if (battle.mapID == 2000)
                        {
                            winKeys.Add(battle.winKey);
                        }
                    }

                    // The send is skipped when no battle has that map id, so an empty key array is
                    // never sent.
                    if (winKeys.Count > 0)
                    {
                        ServerManager.Instance.SendMSG_addKeys(winKeys.ToArray(), true);
                    }
                }


                if (PlayerPrefs.HasKey("devStart_doIntro"))
                {
                    if (PlayerPrefs.GetInt("devStart_doIntro") == 0)
                    {
                        // With the intro flag at 0, the tutorial is marked completed only when the
                        // user's keys lack the first tutorial-end key.
                        if (!BlitzHelper.currentUser.keys.ContainsKey(IntroTutorialManager.KEY_TUTORIAL_END_1))
                        {
                            TutorialProgressManager.tutorialCompleted();
                        }
                    }
                }
                
                Singleton<AchievementManager>.Instance.LoadPlayerAchievementProgress();
                
                // Polls once per frame with no timeout, so the boot waits here for as long as
                // achievement progress stays unloaded.
                while (!Singleton<AchievementManager>.Instance.IsPlayerProgressLoaded())
                    yield return null;

                ELog.startTimer("onceOffStuff");
                // The once-off setup runs only on the first pass through this path in a run. The
                // flag set below blocks it afterwards, and RestartGame clears the flag again.
                if (!BlitzHelper.startSceneRan)
                    yield return StartCoroutine(doOnceOffStuff());

                ELog.endTimer("onceOffStuff");

                Resources.UnloadUnusedAssets();
                BlitzHelper.startSceneRan = true;
                LoadingManager.Instance.MarkPartialProgress(0.6f);

                // allow intro or battle to do village takeover here
                if (!introTakeOver)
                {
                    ELog.startTimer("villageLoad");
                    PostBattleClearManager.Instance.EnterVillage();
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Prepares everything the later scenes need, in dependency order. First the three asset bundle
    /// managers are created and awaited, then three core bundles are downloaded, then the audio and
    /// language prefabs are instantiated from them. After that the download queue is filled, the
    /// bundle utility is awaited, and the class database and quality settings are set up. It ends
    /// by setting basicReqsDone.
    /// </summary>
    IEnumerator doBasicRequirements()
    {

        Debug.Log(Core.Str.Build("StartSceneManager.doBasicRequirements() Initialize menus ABM ", LoadingManager.Instance.GetBigLoadTime().ToString()));

        // All three managers read the same asset bundle address, which is why
        // InitializeFromEndpoints must have set it first.
        ABM menusABM = MenusABM.Create(Settings.assetBundleAddress);
        ABM envABM = EnvABM.Create(Settings.assetBundleAddress);
        ABM charABM = CharABM.Create(Settings.assetBundleAddress);

        while (!ABMs.Initialized())
        {
            yield return null;
        }

        Debug.Log(Core.Str.Build("StartSceneManager.doBasicRequirements() Start downloading required bundles ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        DMBundleUtil.Initialize();

        // The audio and language prefabs are loaded from two of these bundles further down, so
        // this wait has to complete before LoadAsset is called.
        Core.BundleListHandle handle = menusABM.LoadBundleList(new List<string>() { "audiosource", "languagesource", "bindata" });
        LoadingManager.Instance.SetBytesTextActive(true);
        while( !handle.IsDone() )
        {
            long progress = 0;
            long total = 0;
			ABMs.GetBytes(ref progress, ref total);
			// A total of 0 hides the byte counter rather than showing a 0-of-0 progress readout.
			if (total == 0) {
				LoadingManager.Instance.SetBytesTextActive(false);
			} else {
				LoadingManager.Instance.SetBytesText(progress, total);
			}
			yield return null;
        }
		LoadingManager.Instance.SetBytesTextActive(false);

        // The slot counts come from GSProperties values, which are read only after the core
        // bundles above have downloaded.
        menusABM.SetDownloadSlotCount(GSProperties.ByIdAsInt("menus ABM download slots"));
        envABM.SetDownloadSlotCount(GSProperties.ByIdAsInt("env ABM download slots"));
        charABM.SetDownloadSlotCount(GSProperties.ByIdAsInt("chars ABM download slots"));

        LoadedAudioSource(menusABM.LoadAsset<GameObject>("audiosource", "MasterAudio"));
        LoadedLanguageSource(menusABM.LoadAsset<GameObject>("languagesource", "LanguageSourceMain"));

        // Queue to download other things
        List<GSDownloadQueue> sortedList = GSDownloadQueue.sortedDownloadQueue();
        foreach (GSDownloadQueue entry in sortedList)
        {
            // The null test comes first, so ABMs.Exists is never called with a null directory.
            // Entries naming an unknown manager are logged and skipped rather than stopping the
            // loop.
            if( entry.directory == null || !ABMs.Exists( entry.directory ) )
            {
                Debug.LogError("StartSceneManager.doBasicRequirements: Download entry with id " + entry.id + " has a null directory.");
                continue;
            }

            // Required bundles are marked on the manager named by the entry, while the rest only
            // join that manager's background queue.
            if (entry.required)
            {
                ABMs.Get(entry.directory).SetBundleRequired(entry.assetbundle);
            }
            else
            {
                ABMs.Get(entry.directory).AddBundleToDownloadQueue(entry.assetbundle);
            }
        }

        // Intro, tutorial and battle bundles are marked required, while the village and menu scene
        // bundles are only queued.
        menusABM.SetBundleRequired("intro");
        menusABM.SetBundlesRequired(BattleManager.REQUIRED_BUNDLE_LIST);
        menusABM.SetBundleRequired(BattleManager.BATTLE_SCENE_BUNDLE);
        menusABM.SetBundleRequired("tutorial");
        menusABM.AddBundlesToDownloadQueue(VillageManager.REQUIRED_BUNDLE_LIST);
        menusABM.AddBundleToDownloadQueue(VillageManager.VILLAGE_SCENE_BUNDLE);
        menusABM.AddBundleToDownloadQueue(VillageManager.TUTORIAL_SCENE_BUNDLE);
        menusABM.AddBundleToDownloadQueue(VillageManager.MENUS_SCENE_BUNDLE);

        while (!DMBundleUtil.IsInitialized())
        {
            yield return null;
        }

        Debug.Log(Core.Str.Build("StartSceneManager.doBasicRequirements() Required bundles downloaded ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        yield return null;

        DB.ClassDB.init();

        yield return null;

        // ApplyQualitySettings reads GSProperties values, and SetResolution then reads the quality
        // level set there.
        ApplyQualitySettings();

        Debug.Log( Core.Str.Build("StartSceneManager.doBasicRequirements() Done ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        basicReqsDone = true;
    }

    /// <summary>
    /// Picks the device's quality level and applies that level's framerate and anti-aliasing.
    /// SetResolution has to come after SetQualityLevel, because it chooses its cap from the level
    /// set here.
    /// </summary>
    private void ApplyQualitySettings( )
    {
        string reason;
        QualitySettings.SetQualityLevel( GSQuality.GetDeviceQuality( out reason ) );
        
        int highQualityTargetFramerate = GSProperties.ByIdAsInt( HIGH_QUALITY_TARGET_FRAMERATE );
        int lowQualityTargetFramerate = GSProperties.ByIdAsInt( LOW_QUALITY_TARGET_FRAMERATE );
        int highQualityAntiAliasing = GSProperties.ByIdAsInt( HIGH_QUALITY_ANTI_ALIASING );
        int lowQualityAntiAliasing = GSProperties.ByIdAsInt( LOW_QUALITY_ANTI_ALIASING );

        if( QualitySettings.GetQualityLevel( ) == HIGH_QUALITY_LEVEL )
        {
            Application.targetFrameRate = highQualityTargetFramerate;
            QualitySettings.antiAliasing = highQualityAntiAliasing;
        }
        else
        {
            Application.targetFrameRate = lowQualityTargetFramerate;
            QualitySettings.antiAliasing = lowQualityAntiAliasing;
        }

        SetResolution( );

        Debug.Log( "StartSceneManager.Start: Set quality level to " + QualitySettings.GetQualityLevel( ) + ".\n" + reason + "\nModel Name: \"" + SystemInfo.deviceModel + "\"\nGPU Name: \"" + SystemInfo.graphicsDeviceName + "\"" );
    }

    /// <summary>
    /// A null asset is logged and ignored. Otherwise one copy is instantiated and kept across scene
    /// loads, so calling this again adds another copy.
    /// </summary>
    public static void LoadedAudioSource(GameObject asset)
    {
        if (asset == null)
        {
            Debug.LogError("Audio Source could not be loaded from asset bundle!");
            return;
        }

        GameObject audioManagerGameObject = GameObject.Instantiate(asset);
        GameObject.DontDestroyOnLoad(audioManagerGameObject);

        Debug.Log("Successfully loaded " + asset.name);
    }

    /// <summary>
    /// Replaces every registered localization source with the one on the bundled prefab, then sets
    /// postIntroSourceLoaded. A missing asset or a missing component is logged and leaves the
    /// sources untouched.
    /// </summary>
    public static void LoadedLanguageSource(GameObject asset)
    {
        if (asset == null)
        {
            Debug.LogError("Language Source could not be loaded from asset bundle!");
            return;
        }

        LanguageSource ls = asset.GetComponent<LanguageSource>();
        if (ls != null)
        {

            // The i-- and i++ cancel out, so i stays 0 and each pass removes whatever source is
            // now first. The loop ends only when Sources.Count reaches 0.
            for (int i = 0; i < LocalizationManager.Sources.Count; i--, i++)
            {
                LocalizationManager.RemoveSource(LocalizationManager.Sources[i]);
            }
            LocalizationManager.AddSource(ls);
            LocalizationManager.UpdateSources();
            LocalizationManager.postIntroSourceLoaded = true;

            Debug.Log("Successfully loaded " + asset.name);
        }
        else
        {
            Debug.LogError("No language source on bundled asset " + asset.name + ".");
        }

    }

    /*
     * things to do once
    */
    IEnumerator doOnceOffStuff()
    {
        // Initialize DOTweening here - DOTween should be one of the first things to be called before any other code, by documentation
        DOTween.Init();

        // If a debug canvas is already registered in D.dcm, this scene's copy is a duplicate and
        // is destroyed. Otherwise this copy is initialised.
        if (D.dcm == null)
        {
            debugCanvas.init();

            D.LogToScreen("debug box initialized");
        }
        else
        {
            Destroy(debugCanvas.gameObject);
        }

        // These databases are initialised only on the first pass of the logged-in path, because
        // doOnceOffStuff is guarded by BlitzHelper.startSceneRan.
        DB.BattleDB.init();

        DB.CraftingDB.init();

        DB.StoryDB.Init();

		LocalNotification.CreateChannel("Dark Moon", "Dark Moon", "Dark Moon notifications", ColorConstants.androidNotificationColor, true);

        yield return null;
    }


    /// <summary>
    /// Returns a JSON object whose keys "0", "1" and "2" each map to an array of unit records. The
    /// arrays hold three, three and one units, and only the last, single unit has isBoss set to
    /// true.
    /// </summary>
    public string getEnemyPreset()
    {
        return "{" +
                    "\"0\"" + ":" + "[{\"name\":\"Blob\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                                "{\"name\":\"Blob 2\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                                "{\"name\":\"Crab\",\"classID\":2,\"maxHP\":25,\"speed\":10,\"skillIDs\":[4],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}]" +
                    ",\"1\"" + ":" + "[{\"name\":\"Blob\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                                "{\"name\":\"Evil Barb\",\"classID\":5,\"maxHP\":35,\"speed\":10,\"skillIDs\":[5],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                                "{\"name\":\"Crab\",\"classID\":2,\"maxHP\":20,\"speed\":10,\"skillIDs\":[4],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}]" +
                    ",\"2\"" + ":" + "[{\"name\":\"Sand Golem\",\"classID\":13,\"maxHP\":80,\"speed\":10,\"skillIDs\":[1],\"id\":0,\"passiveIDs\":[],\"isBoss\":true}]" +
                "}";
    }

    /// <summary>
    /// Returns a JSON array of three hero unit records, each with 100 maxHP and two skill ids.
    /// </summary>
    public string getHeroPreset()
    {
        return "[{\"name\":\"Bear\",\"classID\":10,\"maxHP\":100,\"speed\":10,\"skillIDs\":[10,11],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                "{\"name\":\"Ivy Druid\",\"classID\":3,\"maxHP\":100,\"speed\":10,\"skillIDs\":[12,14],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}," +
                "{\"name\":\"Barbarian\",\"classID\":1,\"maxHP\":100,\"speed\":10,\"skillIDs\":[9,2],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}]";
    }

    // This is pretty hackish, but it resets us to an essentially first-start-of-game
    // scenario so that basically everything gets reloaded from the server. We don't
    // want to reset stuff like gamemode, so any prefs should be deleted by hand in here.
    public static void RestartGame()
    {
        // Order matters here. Coroutines are stopped first so that nothing running reacts halfway
        // through the reset. Static flags, settings and databases are cleared next. Singletons get
        // Reset before their objects are destroyed, and the reload helper is created only after
        // the object list was gathered, so it survives the destroy pass.
        Debug.Log("-------------RESETTING THE GAME-------------");

        // Reset invariants.
        GameStateManager.Reset();

        // Stop coroutines.
        MonoBehaviour[] monoBehaviours = FindObjectsOfType<MonoBehaviour>();
        // StopAllCoroutines also stops the coroutine that is calling this method, if one is.
        foreach (MonoBehaviour monoBehaviour in monoBehaviours)
        {
            monoBehaviour.StopAllCoroutines();
        }

        // Clear static flags
        LoginManager.loggedIn = false;
        BlitzHelper.startSceneRan = false;
        BlitzHelper.currentUser = null;
        // Clearing this makes the next logged-in pass rerun doBasicRequirements.
        basicReqsDone = false;

        // Clear ServerManager stuff
        ServerManager.Instance.ClearData();

        // Clear string settings
        Settings.assetBundleAddress = null;
        Settings.jsonAddress = null;
        Settings.language = "EN";
        Settings.loadCustomSettingsScene = false;
        // A null server address makes the next Start resolve the endpoints again.
        Settings.serverAddress = null;

        // Reset DOTween (not 100% sure how this works out)
        DOTween.KillAll(true);
        DOTween.Clear(true);

        IntroTutorialManager.checkpointsCleared = 0;
        DBTimeHelper.initialized = false;
        LocalizationManager.postIntroSourceLoaded = false;

        // Invariant time, as close as possible:

        // Core
        Core.ABMs.Reset();

        // DB
        DB.AccountLevelDB.Reset();
        DB.AwakenDB.Reset();
        DB.BattleDB.Reset();
        DB.ClassDB.Reset();
        DB.CraftingDB.Reset();
        DB.FriendshipDB.Reset();
        DB.GoldMineDB.Reset();
        DB.ItemDB.Reset();
        DB.LocTextDB.Reset();
        DB.MapDB.Reset();
        DB.NewUserKeyDB.Reset();
        DB.PetDB.Reset();
        DB.PvpDB.Reset();
        DB.QuestDB.Reset();
        DB.ResetTimeDB.Reset();
        DB.SideQuestDB.Reset();
        DB.StaminaDB.Reset();
        DB.StoreDB.Reset();
        DB.StoryAvatarDB.Reset();
        DB.StoryDB.Reset();
        DBTimeHelper.Reset();

        // Singleton helpers
        GSStaticDataManager.Reset();
        BattleInitData.Reset();
        BattleOverData.Clear();
        QuestManager.Instance.ClearDamageData();

        Singleton[] singletons = GameObject.FindObjectsOfType<Singleton>();
        foreach (Singleton singleton in singletons)
        {
            singleton.Reset();
        }

        SocialManager.Instance.Reset();

        List<GameObject> nonSingletonGos = new List<GameObject>();
        List<GameObject> singletonGos = new List<GameObject>();

        // The objects skipped below, matched by push-notification, store, purchase and logging
        // components or by the two listed names, survive the restart. Every other object is
        // destroyed.
        GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (GameObject go in gameObjects)
        {
            if (go.GetComponent<GooglePlayConnection>() != null)
                continue;
            if (go.GetComponent<GooglePlayManager>() != null)
                continue;
            if (go.GetComponent<ELog>() != null)
                continue;
            if (go.GetComponent<Pushwoosh>() != null)
                continue;
            if( go.GetComponent<PushNotificationsIOS>() != null )
                continue;
            if( go.GetComponent<PushNotificationsAndroid>() != null )
                continue;
            if (go.GetComponent<VALBEVIK.IAPPurchaser>() != null)
                continue;
            if( go.GetComponent<ShopPurchaseManager>() != null )
                continue;
            if (string.Equals(go.name, "Unity IAP"))
                continue;
            if (string.Equals(go.name, "IAPUtil"))
                continue;

            if (go.GetComponent<Singleton>())
            {
                singletonGos.Add(go);
            }
            else
            {
                nonSingletonGos.Add(go);
            }
        }

        // Non-singleton objects are destroyed before singleton objects. Both are queued in the
        // same frame.
        foreach (GameObject go in nonSingletonGos)
        {
            Destroy(go);
        }

        foreach (GameObject go in singletonGos)
        {
            Destroy(go);
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // Created after the FindObjectsOfType snapshot, so it is not in either destroy list. On
        // its first Update it loads the start scene and destroys itself.
        GameObject helperGO = new GameObject("_restartHelper");
        helperGO.AddComponent<StartSceneReloadHelper>();
    }
}
