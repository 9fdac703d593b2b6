/*
 * Moves the game from a battle back to the village. EnterVillage only raises a request flag and
 * clears m_Done. The next Update consumes that flag, shows the big loading screen and starts the
 * Transition coroutine. Transition swaps in an empty scene, releases bundles and memory, then
 * loads the village scenes, bundle list and prefab asynchronously while UpdateProgress drives the
 * loading bar. At the end it hands the prefab to VillageManager. Callers poll IsDone, and
 * StopTransition cancels either a pending request or a running coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class PostBattleClearManager : Singleton<PostBattleClearManager>
{
    private bool m_EnterVillage = false;
    /// <summary>
    /// Starts true so IsDone reports finished before any request. It becomes true again only on
    /// Transition's last line, so StopTransition leaves it false.
    /// </summary>
    private bool m_Done = true;
    private Coroutine m_Transition = null;
    /// <summary>
    /// Starting at -1 makes the first UpdateProgress call refresh the byte text at once. The value
    /// is not reset between transitions.
    /// </summary>
    private int m_TimeSlice = -1;

    public bool IsDone()
    {
        return m_Done;
    }

    /// <summary>
    /// Only queues the request. The work starts in the next Update, so several calls before then
    /// still start one coroutine.
    /// </summary>
    public void EnterVillage()
    {
        Debug.Log("PostBattleClearManager.EnterVillage() Transition requested");
        m_EnterVillage = true;
        m_Done = false;
    }

    public void StopTransition()
    {
        if(m_EnterVillage)
        {
            Debug.Log("PostBattleClearManager.StopTransition() Transition stopped");
        }

        m_EnterVillage = false;
        // The coroutine is stopped only while a transition is unfinished and a handle exists.
        if(m_Done == false && m_Transition != null)
        {
            StopCoroutine(m_Transition);
        }
    }

    IEnumerator Transition()
    {
        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Start ", LoadingManager.Instance.GetBigLoadTime().ToString()));

        // The scene is replaced only once LoadingManager reports that no fade is in progress.
        while(LoadingManager.Instance.isFading)
        {
            yield return null;
        }

        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Load empty scene ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        // SceneManager.LoadScene takes effect on the following frame, so the yield lets the battle
        // scene go before its bundles are cleared.
        SceneManager.LoadScene("PostBattleClear");
        yield return null;

        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Unloading bundles ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        Core.ABMs.Clear();
        SpriteSwapper.SetSpritesLoaded(false);
        yield return null;

        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Unloading assets and collect garbage ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        // Runs after the bundles are cleared, so assets they held are no longer referenced and can
        // be unloaded before a full garbage collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return null;

        // A battle test returns to the tester scene and ends here, without loading the village or
        // setting m_Done.
        if(BattleInitData.isBattleTest == true)
        {
            SceneManager.LoadScene("BattleTester");
            yield break;
        }

        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Start loading bundles ", LoadingManager.Instance.GetBigLoadTime().ToString()));

        LoadingManager.Instance.progress = 0.0f;

        ServerManager.Instance.SendMSG_getDailyReward(false);

        if(IntroTutorialManager.isTutorial == true)
        {
            MenusABM.Get().LoadBundle("intro");
            MenusABM.Get().LoadBundle("tutorial");
        }

        Core.BundleLevelHandle menusSceneHandle = null;

        // The tutorial menus are used while tutorial progress is at or before the checkpoint. With
        // progress equal to the checkpoint the tutorial scene loads; one step past it, the normal
        // menus load.
        if(IntroTutorialManager.isTutorial == true && IntroTutorialManager.GetIntroTutorialProgress() <= IntroTutorialManager.PRE_SKEIN_BATTLE_TWO_CHECKPOINT)
        {
            menusSceneHandle = MenusABM.Get().LoadSceneAsync(VillageManager.TUTORIAL_SCENE_BUNDLE, "VillageMenus_Tutorial");
        }
        else
        {
            menusSceneHandle = MenusABM.Get().LoadSceneAsync(VillageManager.MENUS_SCENE_BUNDLE, "VillageMenus");
        }

        Core.BundleLevelHandle mainSceneHandle = MenusABM.Get().LoadSceneAsync(VillageManager.VILLAGE_SCENE_BUNDLE, "Village");
        Core.BundleListHandle listHandle = MenusABM.Get().LoadBundleList(VillageManager.REQUIRED_BUNDLE_LIST);
        Core.BundleAssetHandle<GameObject> villageHandle = DMBundleUtil.LoadAssetAsync<GameObject>("Village03_Main");
        LoadingManager.Instance.SetBytesTextActive(true);

        // Each frame it keeps polling until all four loads report done, updating the bar
        // meanwhile.
        while(listHandle.IsDone() == false ||
                villageHandle.IsDone() == false ||
                mainSceneHandle.IsDone() == false ||
                menusSceneHandle.IsDone() == false)
        {
            UpdateProgress();
            yield return null;
        }

        Debug.Log("PostBattleClearManager.Transition() Wait for requried downloads " + LoadingManager.Instance.GetBigLoadTime());
        // Loaded handles are not enough: required bundle downloads must also finish before the
        // village is initialized.
        while(Core.ABMs.IsDownloadingRequiredBundles() == true)
        {
            UpdateProgress();
            yield return null;
        }
        
        LoadingManager.Instance.SetBytesTextActive(false);

        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() All bundles finished ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        SpriteSwapper.SetSpritesLoaded(true);
        VillageManager.Instance.StartInitialization(villageHandle.GetAsset());
        Debug.Log(Core.Str.Build("PostBattleClearManager.Transition() Done ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        m_Done = true;
    }

    void UpdateProgress()
    {
        float progress = Core.ABMs.GetProgress();
        // The load covers 70% of the bar. For example, a manager progress of 0.5 shows as 0.35.
        LoadingManager.Instance.progress = progress * 0.7f;

        if(m_TimeSlice > 0)
        {
            m_TimeSlice--;
            return;
        }

        // The byte text refreshes on one call, then skips the next five as the counter goes 5 to
        // 0, so it updates every sixth frame.
        m_TimeSlice = 5;

        long bytes = 0;
        long allBytes = 0;
        Core.ABMs.GetBytes(ref bytes, ref allBytes);
        // With no byte total to report, the byte text is hidden instead of showing zeros.
        if(allBytes == 0)
        {
            LoadingManager.Instance.SetBytesTextActive(false);
        }
        else
        {
            LoadingManager.Instance.SetBytesText(bytes, allBytes);
        }
    }

    void Update()
    {
        if(m_EnterVillage == true)
        {
            // The flag is cleared before the coroutine starts, so one request starts exactly one
            // Transition.
            m_EnterVillage = false;
            GameStateManager.SetGameState(GameState.Village);
            m_Done = false;
            LoadingManager.Instance.ShowBigLoad(null, -1.0f);
            m_Transition = StartCoroutine(Transition());
        }
    }
}
