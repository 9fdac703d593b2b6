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
                Root<LoginManager>("LoginManager");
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
        });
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
    /// The intro tutorial's manager with the canvas (and its Background), camera and overlay it makes.
    /// </summary>
    private static GameObject IntroTutorialPrefab()
    {
        GameObject prefab = Engine.Prefab("IntroTutorialManager", typeof(IntroTutorialManager));
        IntroTutorialManager manager = prefab.GetComponent<IntroTutorialManager>();
        manager.introTutorialCanvasPrefab = Engine.Prefab("IntroTutorialCanvas", typeof(RectTransform), typeof(Canvas));
        Engine.Prefab("Background", typeof(RectTransform), typeof(Image)).transform.SetParent(manager.introTutorialCanvasPrefab.transform, false);
        manager.introTutorialCameraPrefab = Engine.Prefab("IntroTutorialCamera", typeof(Camera));
        manager.overlayCanvasPrefab = Engine.Prefab("IntroTutorialOverlay", typeof(RectTransform), typeof(Canvas), typeof(IntroTutorialOverlay));
        return prefab;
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

    private static void ButtonTo(GameObject canvas, string name, UnityEngine.Events.UnityAction action)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(canvas.transform, false);
        go.GetComponent<Button>().onClick.AddListener(action);
        GameObject label = new GameObject("Text", typeof(RectTransform), typeof(Text));
        label.transform.SetParent(go.transform, false);
        label.GetComponent<Text>().text = name;
    }
}
