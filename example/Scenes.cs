// The host's scene table: what Unity's scene files hold for each scene the game loads. A scene is its
// root objects carrying the game's own components, with the prefab fields whose component matters and
// the UI that the code reads; every other serialized field gets the engine's blank placeholder.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // The least the transition to the village starts (its managers); VillageScenes registers the village over
        // these.
        Scene("Village", () => Root<VillageManager>("VillageManager"));
        foreach (string name in new[] { "VillageMenus", "VillageMenus_Tutorial" })
        {
            Scene(name, () => Root<MenuManager>("MenuManager", typeof(RectTransform), typeof(Canvas)));
        }
        VillageScenes.Register();
        GameObject loadingManagerPrefab = LoadingManagerPrefab();
        GameObject introTutorialPrefab = IntroTutorialPrefab();

        // The build's settings asset; its internal version is the build number.
        SettingsScriptableObject settings = ScriptableObject.CreateInstance<SettingsScriptableObject>();
        settings.name = "Settings";
        settings.internalGameVersion = StartSceneManager.m_buildNum;

        Scene("real_start_scene", () =>
        {
            RealStartSceneManager manager = Root<RealStartSceneManager>("RealStartSceneManager");
            manager.elogPrefab = Engine.Prefab("ELog", typeof(ELog));
            manager.loadingManagerPrefab = loadingManagerPrefab;
            manager.audioListenerPrefab = Engine.Prefab("AudioListener");
        });

        Scene("StartScene", () =>
        {
            MainCamera();
            DebugCanvasManager debugCanvas = Root<DebugCanvasManager>("DebugCanvas", typeof(RectTransform), typeof(Canvas));
            StartSceneManager manager = Root<StartSceneManager>("StartSceneManager");
            manager.settings = settings;
            manager.loadingManager = loadingManagerPrefab;
            manager.introTutorialPrefab = introTutorialPrefab;
            manager.debugCanvas = debugCanvas;
        });

        Scene("SocialAccountCheck", () =>
        {
            MainCamera();
            Root<SocialAccountCheckSceneManager>("SocialAccountCheckSceneManager");
        });

        // The custom settings scene's start button goes to the connection scene: the login scene under
        // the name that scene uses.
        foreach (string name in new[] { "LoginScene", "ConnectionScene" })
        {
            Scene(name, () =>
            {
                MainCamera();
                LoginManager manager = Root<LoginManager>("LoginManager");
                GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                ButtonTo(canvas, "DevStart", manager.DevStart);
            });
        }

        Scene("CustomSettings", () =>
        {
            MainCamera();
            SettingsSceneManager manager = Root<SettingsSceneManager>("SettingsSceneManager");
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            ButtonTo(canvas, "StartGame", manager.startGame);
            ButtonTo(canvas, "TestBattle", manager.testBattlePressed);
            ButtonTo(canvas, "English", () => manager.setLanguage("EN"));
            ButtonTo(canvas, "Deutsch", () => manager.setLanguage("DE"));
        });

        // The battle tester, reached from the settings and login scenes (TestBattleSetup) and after a test
        // battle (BattleTester): one slot a dropdown, the area and battle dropdowns, the full AI toggle.
        foreach (string name in new[] { "TestBattleSetup", "BattleTester" })
        {
            Scene(name, () => BattleTester(loadingManagerPrefab));
        }

        // The empty scenes between the village and a battle.
        Scene("PreBattleClear", () => { });
        Scene("PostBattleClear", () => { });

        // The battle scene of the scene_battle bundle.
        Scene("Battle", Battle);
    }

    private static void BattleTester(GameObject loadingManagerPrefab)
    {
        MainCamera();
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        menu_BattleTester menu = Child<menu_BattleTester>(canvas, "BattleTester");
        listItem_BattleTesterHeroSelect[] slots = new listItem_BattleTesterHeroSelect[9];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Child<listItem_BattleTesterHeroSelect>(menu.gameObject, i < 4 ? "Hero" + (i + 1) : "Enemy" + (i - 3));
            slots[i].dropdown = DropdownOn(slots[i].gameObject);
        }
        menu.playerTeam1 = slots[0];
        menu.playerTeam2 = slots[1];
        menu.playerTeam3 = slots[2];
        menu.playerTeam4 = slots[3];
        menu.enemyTeam1 = slots[4];
        menu.enemyTeam2 = slots[5];
        menu.enemyTeam3 = slots[6];
        menu.enemyTeam4 = slots[7];
        menu.enemyTeam5 = slots[8];
        menu.areaDropdown = DropdownOn(new GameObject("Area", typeof(RectTransform)), menu.gameObject);
        menu.battleDropdown = DropdownOn(new GameObject("Battle", typeof(RectTransform)), menu.gameObject);
        menu.fullAIToggle = Child<Toggle>(menu.gameObject, "FullAI");
        Label(menu.fullAIToggle.gameObject, "Full AI");
        menu.heroInfo = Child<submenu_BattleTesterHeroInfo>(menu.gameObject, "HeroInfo");
        menu.heroInfo.m_NameText = Child<Text>(menu.heroInfo.gameObject, "Name");
        menu.heroInfo.m_StatsText = Child<Text>(menu.heroInfo.gameObject, "Stats");
        menu.heroInfo.gameObject.SetActive(false);
        ButtonTo(menu.gameObject, "Fight", menu.FightPressed);
        ButtonTo(menu.gameObject, "SortAlphabetically", menu.SortAlphabetically);
        ButtonTo(menu.gameObject, "SortInDataOrder", menu.SortInDataOrder);
        ButtonTo(menu.gameObject, "DevStart", menu.DevStartButton);
        menu.gameObject.SetActive(false);

        BattleTesterSceneManager manager = Root<BattleTesterSceneManager>("BattleTesterSceneManager");
        manager.menu = menu;
        manager.loadingManagerPrefab = loadingManagerPrefab;
    }

    /// <summary>
    /// The battle: its manager with the turn manager and reticles, the battle UI (skill panel with four
    /// buttons, wave banner, skill banner, options, battle-over panel), the boss intro, the camera.
    /// </summary>
    private static void Battle()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(PostEffectBehaviour));
        camera.tag = "MainCamera";
        Root<CameraMovementController>("CameraMovementController");
        Root<IntroManager>("IntroManager");
        Root<DialogueManager>("DialogueManager");

        BattleManager manager = Root<BattleManager>("BattleManager");
        manager.characterTurnManager = Child<CharTurnManager>(manager.gameObject, "CharTurnManager");
        CharIndicatorManager indicators = manager.characterTurnManager.gameObject.AddComponent<CharIndicatorManager>();
        manager.characterTurnManager.indicatorManager = indicators;
        indicators.indicatorPrefab = Engine.Prefab("CharIndicator", typeof(CharIndicator), typeof(Billboard));

        GameObject canvas = new GameObject("BattleUI", typeof(RectTransform), typeof(Canvas));
        BattleUIManager ui = canvas.AddComponent<BattleUIManager>();
        SetField(manager, "battleUIManager", ui);

        SkillSelectionPanelBehaviour skills = Child<SkillSelectionPanelBehaviour>(canvas, "SkillSelectionPanel", typeof(CanvasGroup));
        ui.skillSelectionPanel = skills;
        skills.mCooldownTooltipID = "SkillCooldown";
        skills.mSilenceTooltipID = "SkillSilenced";
        skills.mSkillLockTooltipID = "SkillLocked";
        skills.mSelectionIndicatorPrefab = Engine.Prefab("SelectedSkill", typeof(RectTransform), typeof(SelectedSkillBehaviour));
        SelectedSkillBehaviour selected = skills.mSelectionIndicatorPrefab.GetComponent<SelectedSkillBehaviour>();
        selected.mRectTransform = selected.GetComponent<RectTransform>();
        for (int i = 0; i < skills.mSkillButtons.Length; i++)
        {
            SkillButtonBehaviour button = Child<SkillButtonBehaviour>(skills.gameObject, "Skill" + (i + 1), typeof(Image), typeof(Button));
            button.mRectTransform = button.GetComponent<RectTransform>();
            button.mTurnsUntilUseableText = Child<Text>(button.gameObject, "TurnsUntilUseable");
            // The icon's mask, where the intro's forced-skill step draws its glow.
            button.mIconMask = Child<RectTransform>(button.gameObject, "IconMask").gameObject;
            button.GetComponent<Button>().onClick.AddListener(() => button.Press(0f));
            skills.mSkillButtons[i] = button;
        }
        skills.gameObject.SetActive(false);

        WaveIndicatorPanelBehaviour wave = Child<WaveIndicatorPanelBehaviour>(canvas, "WaveIndicatorPanel");
        ui.waveIndicatorPanel = wave;
        wave.area = Child<Core.UI.UISizeFromText>(wave.gameObject, "Area");
        wave.areaText = wave.area.m_Text = wave.area.gameObject.AddComponent<Text>();
        wave.wave = Child<Core.UI.UISizeFromText>(wave.gameObject, "Wave");
        wave.waveText = wave.wave.m_Text = wave.wave.gameObject.AddComponent<Text>();
        wave.sequence = wave.gameObject.AddComponent<UIAnimationSequence>();

        ui.skillActivationPanel = Child<CanvasGroup>(canvas, "SkillActivationPanel");
        ui.skillActivationText = Child<Text>(ui.skillActivationPanel.gameObject, "SkillName");
        ui.skillActivationPanel.gameObject.SetActive(false);

        ui.battleOptionsMenu = Child<menu_BattleOptions>(canvas, "BattleOptions");
        Toggle autoBattle = Child<Toggle>(ui.battleOptionsMenu.gameObject, "AutoBattle");
        autoBattle.isOn = menu_BattleOptions.IsAutoBattleOn();
        autoBattle.onValueChanged.AddListener(menu_BattleOptions.ToggleAutoBattle);
        ButtonTo(ui.battleOptionsMenu.gameObject, "GameSpeed", () => ui.battleOptionsMenu.ChangeGameSpeed((ui.battleOptionsMenu.GetGameSpeed() + 1) % ui.battleOptionsMenu.m_GameSpeeds.Length));
        ButtonTo(ui.battleOptionsMenu.gameObject, "Flee", ui.battleOptionsMenu.FleeNoQuestionsAsked);

        ui.battleOverPanel = new GameObject("BattleOverPanel", typeof(RectTransform));
        ui.battleOverPanel.transform.SetParent(canvas.transform, false);
        ui.battleOverText = Child<Text>(ui.battleOverPanel, "Result");
        ButtonTo(ui.battleOverPanel, "Continue", ui.ContinuePressed);
        // A won battle's hero rows, and the level-up popup: its okay counts up the gains, its close goes on.
        ui.heroRewardRows = Child<RectTransform>(ui.battleOverPanel, "HeroRows");
        ui.levelUpPopup = Child<submenu_LevelUp>(canvas, "LevelUpPopup");
        ButtonTo(ui.levelUpPopup.gameObject, "Okay", ui.levelUpPopup.ButtonOkay);
        ButtonTo(ui.levelUpPopup.gameObject, "Close", ui.levelUpPopup.CloseMenu);
        ui.levelUpPopup.gameObject.SetActive(false);
        // The arena's shared art (the level-up banner's icon).
        Root<PVPManager>("PVPManager");
        ui.battleOverPanel.SetActive(false);

        ui.draftDungeonMenu = Child<BattleUIManager.DraftDungeonBattleMenu>(canvas, "DraftDungeonMenu");
        ui.draftDungeonMenu.gameObject.SetActive(false);
        ui.draftDungeonPostBattle = Child<BattleUIManager.DraftDungeonPostBattlePanel>(canvas, "DraftDungeonPostBattle");
        ButtonTo(ui.draftDungeonPostBattle.gameObject, "Continue", ui.draftDungeonPostBattle.Continue);
        ui.draftDungeonPostBattle.gameObject.SetActive(false);

        // The targeted unit's info panel: its name, stats and skills (one TeamPanelSkill row each).
        ui.teamPanel = Child<TeamPanel>(canvas, "TeamPanel");
        ui.teamPanel.skillPrefab = Engine.Prefab("TeamPanelSkill", typeof(RectTransform), typeof(TeamPanelSkill));
        ui.teamPanel.skillPrefab.GetComponent<TeamPanelSkill>().description.gameObject.AddComponent<ContextualTooltip>();

        StatusEffectsHelpPopup help = Child<StatusEffectsHelpPopup>(canvas, "StatusEffectsHelpPopup", typeof(CanvasGroup));
        help.closeButton = Child<Button>(help.gameObject, "Close", typeof(Image));
        Label(help.gameObject, "Status effects");
        help.gameObject.SetActive(false);
        // The panel's status bar: a press opens the help.
        ui.teamPanel.m_StatusBar = Child<DMStatusBar>(ui.teamPanel.gameObject, "StatusBar", typeof(Image), typeof(Button));
        ui.teamPanel.m_StatusBar.helpPopup = help;
        ui.teamPanel.m_StatusBar.GetComponent<Button>().onClick.AddListener(ui.teamPanel.m_StatusBar.ShowHelp);
    }

    private static T Child<T>(GameObject parent, string name, params System.Type[] others) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        foreach (System.Type t in others)
        {
            go.AddComponent(t);
        }
        return go.AddComponent<T>();
    }

    // A private [SerializeField] field, as the scene file sets it.
    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    // A Dropdown on the object (put under the parent, if given) with its caption as the child "Label".
    private static Dropdown DropdownOn(GameObject go, GameObject parent = null)
    {
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        Dropdown dropdown = go.AddComponent<Dropdown>();
        dropdown.captionText = Label(go, "");
        return dropdown;
    }

    private static Text Label(GameObject go, string text)
    {
        Text label = Child<Text>(go, "Label");
        label.text = text;
        return label;
    }

    /// <summary>
    /// The persistent loading overlay: panels start hidden, the tip and the spine parent sit on the
    /// big-load panel, the bar on the first-load panel, the spinner on the small-load panel.
    /// </summary>
    private static GameObject LoadingManagerPrefab()
    {
        GameObject prefab = Engine.Prefab("LoadingManager", typeof(RectTransform), typeof(Canvas), typeof(LoadingManager));
        LoadingManager manager = prefab.GetComponent<LoadingManager>();
        manager.loadingTip.transform.SetParent(manager.bigLoad.transform, false);
        manager.spineParent.SetParent(manager.bigLoad.transform, false);
        manager.firstLoadLoadingBar.transform.SetParent(manager.firstLoad.transform, false);
        manager.smallLoadBackground.transform.SetParent(manager.smallLoad.transform, false);
        manager.smallLoadSpinner.transform.SetParent(manager.smallLoad.transform, false);
        foreach (GameObject hidden in new GameObject[] { manager.inputBlocker, manager.bigLoad, manager.smallLoad, manager.firstLoad,
            manager.fade.gameObject, manager.loadingText.gameObject, manager.firstLoadLoadingText.gameObject,
            prefab.transform.Find("bytesText").gameObject })
        {
            hidden.SetActive(false);
        }
        return prefab;
    }

    /// <summary>
    /// The intro tutorial's manager with the canvas (its Background and prefab screen), camera, overlay and button glow.
    /// </summary>
    private static GameObject IntroTutorialPrefab()
    {
        GameObject prefab = Engine.Prefab("IntroTutorialManager", typeof(IntroTutorialManager));
        IntroTutorialManager manager = prefab.GetComponent<IntroTutorialManager>();
        manager.introTutorialCanvasPrefab = Engine.Prefab("IntroTutorialCanvas", typeof(RectTransform), typeof(Canvas));
        Engine.Prefab("Background", typeof(RectTransform), typeof(Image)).transform.SetParent(manager.introTutorialCanvasPrefab.transform, false);
        Engine.Prefab("TutorialPrefabScreen", typeof(RectTransform), typeof(TutorialPrefabScreen)).transform.SetParent(manager.introTutorialCanvasPrefab.transform, false);
        manager.buttonGlowPrefab2 = Engine.Prefab("ButtonGlow", typeof(RectTransform), typeof(Spine.Unity.SkeletonGraphic));
        manager.introTutorialCameraPrefab = Engine.Prefab("IntroTutorialCamera", typeof(Camera));
        manager.overlayCanvasPrefab = IntroTutorialOverlayPrefab();
        return prefab;
    }

    /// <summary>
    /// The tutorial overlay: the prompts, arrows and pictures that the steps show start hidden, texts sit on their
    /// boxes (the battle prompts carry their text), the hidden skip button has a renderer (its alpha is set), labels
    /// come from their own prefab.
    /// </summary>
    private static GameObject IntroTutorialOverlayPrefab()
    {
        GameObject prefab = Engine.Prefab("IntroTutorialOverlay", typeof(RectTransform), typeof(Canvas), typeof(IntroTutorialOverlay));
        IntroTutorialOverlay overlay = prefab.GetComponent<IntroTutorialOverlay>();
        Transform focus = prefab.transform.Find("m_Focus");
        prefab.transform.Find("m_FocusText").SetParent(focus, false);
        overlay.arrowGeneralText.transform.SetParent(overlay.arrowGeneralTextBox, false);
        overlay.zoopUseAoeTextHead.transform.SetParent(overlay.zoopUseAoe, false);
        overlay.zoopUseAoeTextBody.transform.SetParent(overlay.zoopUseAoe, false);
        overlay.skipButton.gameObject.AddComponent<CanvasRenderer>();
        overlay.zoopTapToAttack.SetParent(overlay.tapToAttack.transform, false);
        Prompt(overlay.zoopTapToAttack.gameObject, "TXT_Tutorial_TapToAttack");
        Prompt(overlay.SelectEnemiesArrows, "TXT_Tutorial_SelectEnemy");
        GameObject labelPlaceholder = overlay.labelPrefab.gameObject;
        overlay.labelPrefab = Engine.Prefab("TutorialLabel", typeof(RectTransform), typeof(UITutorialLabel)).GetComponent<UITutorialLabel>();
        foreach (GameObject hidden in new GameObject[] { labelPlaceholder, focus.gameObject, overlay.overlayButton.gameObject,
            overlay.arrowGeneral.gameObject, overlay.arrowGeneralTextBox.gameObject, overlay.SelectEnemiesArrows, overlay.tapToAttack,
            overlay.specialActionKey, overlay.specialActionKey2, overlay.specialActionDefeatPotions, overlay.specialActionPropertyWheel,
            overlay.specialActionSlot4UnlockAnim, overlay.specialActionPropertyDialog.gameObject, overlay.zoopTapToAttack.gameObject,
            overlay.zoopUseAoe.gameObject, overlay.zoopDefeatPotions.gameObject })
        {
            hidden.SetActive(false);
        }
        return prefab;
    }

    // The prompt text of a tutorial picture, shown while the picture is.
    private static void Prompt(GameObject picture, string term)
    {
        Text text = Engine.Prefab("Text", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        text.transform.SetParent(picture.transform, false);
        text.text = term;
    }

    // A scene of the table; its build is logged, so a run shows the scenes it goes through.
    private static void Scene(string name, System.Action build)
    {
        Engine.RegisterScene(name, () =>
        {
            Debug.Log("Scene " + name);
            build();
        });
    }

    private static T Root<T>(string name, params System.Type[] others) where T : Component
    {
        GameObject go = new GameObject(name, others);
        return go.AddComponent<T>();
    }

    private static void MainCamera()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
    }

    // A labelled button under parent that calls action (the editor's wiring); the village scenes use it too.
    internal static GameObject ButtonTo(GameObject parent, string name, UnityEngine.Events.UnityAction action)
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
