/*
 * Moves the game into a battle. EnterBattle raises a flag, and the next Update sets the battle
 * state, shows the big loading screen and starts Transition. Transition swaps in an empty scene,
 * clears bundles and memory, and falls back to StartScene if that scene has not run and this is
 * not a battle test. Otherwise it starts character, map, bundle-list, effects and battle-scene
 * loads and waits on the bundle managers. It then passes the map prefab and CharLoader to
 * BattleManager and sets m_Done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class PreBattleClearManager : Singleton<PreBattleClearManager>
{
    private bool m_EnterBattle = false;
    private bool m_Done = true;
    private Coroutine m_Transition = null;
    /// <summary>
    /// Starting at -1 makes the first UpdateProgress call refresh the byte text immediately.
    /// </summary>
    private int m_TimeSlice = -1;

    public bool IsDone()
    {
        return m_Done;
    }

    public void EnterBattle()
    {
        Debug.Log("PreBattleClearManager.EnterBattle() Transition requested");
        m_EnterBattle = true;
        m_Done = false;
    }

    public void StopTransition()
    {
        if(m_EnterBattle)
        {
            Debug.Log("PreBattleClearManager.StopTransition() Transition stopped");
        }

        m_EnterBattle = false;
        // A stopped coroutine leaves m_Done false, so IsDone keeps reporting unfinished.
        if(m_Done == false && m_Transition != null)
        {
            StopCoroutine(m_Transition);
        }
    }

    IEnumerator Transition()
    {
        Debug.Log(Core.Str.Build("PreBattleClearManager.Transition() Start ", LoadingManager.Instance.GetBigLoadTime().ToString()));

        while(LoadingManager.Instance.isFading)
        {
            yield return null;
        }

        Debug.Log(Core.Str.Build("PreBattleClearManager.Transition() Load empty scene ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        // LoadScene applies next frame, so the yield ensures the previous scene is gone before
        // bundles are cleared.
        SceneManager.LoadScene("PreBattleClear");
        yield return null;

        Debug.Log(Core.Str.Build("PreBattleClearManager.Transition() Unload bundles ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        Core.ABMs.Clear();
        SpriteSwapper.SetSpritesLoaded(false);
        yield return null;

        Debug.Log(Core.Str.Build("PreBattleClearManager.Transition() Unloading assets and collect garbage ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return null;

        LoadingManager.Instance.progress = 0.0f;

        // When the start scene has never run, the game is routed there first. Battle tests skip
        // this check.
        if (!BlitzHelper.startSceneRan && !BattleInitData.isBattleTest)
        {
            SceneManager.LoadScene("StartScene");
            yield break;
        }

        Debug.Log("PreBattleClearManager.Transition() Start loading bundles " + LoadingManager.Instance.GetBigLoadTime());

        if(IntroTutorialManager.isTutorial == true)
        {
            MenusABM.Get().LoadBundle("intro");
        }

        CharLoader charLoader = new CharLoader();
        charLoader.Initialize();
        // An empty map asset name leaves levelHandle null, and BattleManager then receives a null
        // level prefab.
        Core.BundleAssetHandle<GameObject> levelHandle = Core.Str.IsEmpty(BattleInitData.map.assetName) == false ? DMBundleUtil.LoadAssetAsync<GameObject>(BattleInitData.map.assetName) : null;
        MenusABM.Get().LoadBundleList(BattleManager.REQUIRED_BUNDLE_LIST);
        CharABM.Get().LoadBundle("fx");
        Core.BundleLevelHandle mainSceneHandle = MenusABM.Get().LoadSceneAsync(BattleManager.BATTLE_SCENE_BUNDLE, "Battle");
        LoadingManager.Instance.SetBytesTextActive(true);

        // The loop waits on the bundle managers as a whole rather than on individual handles, so
        // it covers the CharLoader, effects and bundle-list loads too.
        while(Core.ABMs.IsLoading() == true)
        {
            UpdateProgress();
            yield return null;
        }

        Debug.Log("PreBattleClearManager.Transition() Wait for requried downloads " + LoadingManager.Instance.GetBigLoadTime());
        // Required bundle downloads must also finish before the battle is initialized.
        while(Core.ABMs.IsDownloadingRequiredBundles() == true)
        {
            UpdateProgress();
            yield return null;
        }
        
        LoadingManager.Instance.SetBytesTextActive(false);

        SpriteSwapper.SetSpritesLoaded(true);
        BattleManager.Instance().StartInitialization(levelHandle != null ? levelHandle.GetAsset() : null, charLoader);
        Debug.Log(Core.Str.Build("PreBattleClearManager.Transition() Done ", LoadingManager.Instance.GetBigLoadTime().ToString()));
        m_Done = true;
    }

    void UpdateProgress()
    {
        float progress = Core.ABMs.GetProgress();
        // The load covers 90% of the bar. For example, a manager progress of 0.5 shows as 0.45.
        LoadingManager.Instance.progress = progress * 0.9f;

        if(m_TimeSlice > 0)
        {
            m_TimeSlice--;
            return;
        }

        // The byte text updates every sixth call: one refresh, then five skipped calls.
        m_TimeSlice = 5;

        long bytes = 0;
        long allBytes = 0;
        Core.ABMs.GetBytes(ref bytes, ref allBytes);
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
        if(m_EnterBattle == true)
        {
            // The flag is cleared first so the request starts one coroutine only.
            m_EnterBattle = false;
            GameStateManager.SetGameState(GameState.Battle);
            m_Done = false;
            LoadingManager.Instance.ShowBigLoad(null, -1.0f);
            m_Transition = StartCoroutine(Transition());
        }
    }
}
