using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Base of the tests that run the game as the example host starts it (Host.Start, Host.Execute, Host.Stop) in
/// virtual time. Each test plays on a fresh save folder (UNITY_PERSISTENT_DATA_PATH; the host's server stand-in
/// keeps its accounts there too). The game keeps its state in statics and one process runs every test, so each
/// start first resets them as the game itself does (StartSceneManager.RestartGame).
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly string[] s_Settings = { "UNITY_PERSISTENT_DATA_PATH", "GAME_ENDPOINTS_URL", "PLATFORM_USER_ID" };
    private readonly Dictionary<string, string> m_SavedSettings = new Dictionary<string, string>();
    private readonly List<string> m_Folders = new List<string>();
    private GameServer.Server m_Server;

    /// <summary>The scenes the game went through while RunUntil ran, each once per load.</summary>
    protected readonly List<string> Scenes = new List<string>();

    protected GameTest()
    {
        foreach (string setting in s_Settings)
        {
            m_SavedSettings[setting] = Environment.GetEnvironmentVariable(setting);
            Environment.SetEnvironmentVariable(setting, null);
        }
        NewDevice();
    }

    public void Dispose()
    {
        Host.Stop();
        StartSceneManager.RestartGame();
        Engine.Reset();
        if (m_Server != null)
        {
            m_Server.Stop();
        }
        foreach (KeyValuePair<string, string> setting in m_SavedSettings)
        {
            Environment.SetEnvironmentVariable(setting.Key, setting.Value);
        }
        // A request still in flight when its server stopped may write the server's state once more: delete again.
        for (int attempt = 0; attempt < 3 && m_Folders.Exists(Directory.Exists); attempt++)
        {
            foreach (string folder in m_Folders.FindAll(Directory.Exists))
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            }
            System.Threading.Thread.Sleep(50);
        }
    }

    protected static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>A new save folder: another device, or the same one after a reinstall.</summary>
    protected void NewDevice()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        m_Folders.Add(folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
    }

    /// <summary>
    /// Starts a server stand-in that outlives the game's starts (the game finds it by GAME_ENDPOINTS_URL), so that
    /// several devices share it. Its state file is returned.
    /// </summary>
    protected string StartOwnServer()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-server-" + Guid.NewGuid().ToString("N"));
        m_Folders.Add(folder);
        string state = Path.Combine(folder, "server-state.json");
        m_Server = GameServer.Server.Start(0, state);
        Environment.SetEnvironmentVariable("GAME_ENDPOINTS_URL", m_Server.BaseUrl + "endpoints");
        return state;
    }

    protected void StopOwnServer()
    {
        m_Server.Stop();
    }

    /// <summary>
    /// Set by the tests of the intro tutorial. Without it the game's dev start options skip the intro (devStart_doIntro
    /// 0 marks it completed; devStart_newUser 0 leaves out the onboarding catch-up): a new player starts as one past it.
    /// </summary>
    protected bool PlaysIntro;

    /// <summary>Starts the game as the example does, after the reset the game does when it restarts.</summary>
    protected void Start()
    {
        Host.Stop();
        StartSceneManager.RestartGame();
        if (!PlaysIntro)
        {
            Engine.Reset();
            UnityEngine.PlayerPrefs.SetInt("devStart_doIntro", 0);
            UnityEngine.PlayerPrefs.SetInt("devStart_newUser", 0);
        }
        Host.Start();
        Scenes.Clear();
        Scenes.Add(Scene);
    }

    /// <summary>Runs virtual time until the condition holds (at most maxSeconds); records the scenes passed.</summary>
    protected bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
    {
        return Engine.RunUntil(() =>
        {
            if (Scenes.Count == 0 || Scenes[Scenes.Count - 1] != Scene)
            {
                Scenes.Add(Scene);
            }
            return condition();
        }, maxSeconds);
    }

    /// <summary>Runs a host command that prints nothing when it works (press, call of a void method, wait).</summary>
    protected static void Do(string command)
    {
        Assert.Equal("", Host.Execute(command));
    }

    /// <summary>The active texts on screen, "path: text" a line, as the show command prints them.</summary>
    protected static string Show()
    {
        return Host.Execute("show");
    }

    /// <summary>A field of the object, private or declared on a base class, as the scene file would set it.</summary>
    protected static T Field<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new ArgumentException(name);
    }

    /// <summary>Starts the game and brings the player into the village as its call would (a button in the editor).</summary>
    protected void EnterVillage()
    {
        Start();
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan && UnityEngine.Object.FindObjectOfType<IntroTutorialManager>() != null));
        Do("call PostBattleClearManager EnterVillage");
        Assert.True(RunUntil(() => VillageBuilt));
        CloseDailyRewards();
        // Ready, and the intro's catch-up and the conditional tutorials that lock the village's buttons are over.
        Assert.True(RunUntil(() => VillageManager.Instance.IsReady() && !IntroTutorialManager.isTutorial && !IntroTutorialManager.pendingConditionalCheck));
        Do("wait 1");
    }

    /// <summary>The village is built and shown (it is ready once the menus queued on entry have closed).</summary>
    protected static bool VillageBuilt
    {
        get { return VillageManager.Instance != null && !LoadingManager.Instance.IsLoading(); }
    }

    /// <summary>The daily rewards that open on entry: the reward sequence is continued, then the menu closed.</summary>
    protected void CloseDailyRewards()
    {
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence), 5));
        Do("call RewardSequenceScreen ButtonContinue");
        Do("wait 1");
        Do("call menu_DailyRewards ButtonClose");
        Do("wait 1");
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_DailyRewards));
    }

    protected bool RunUntilLoggedIn(float maxSeconds = 30f)
    {
        return RunUntil(() => LoginManager.loggedIn && BlitzHelper.currentUser != null, maxSeconds);
    }
}
