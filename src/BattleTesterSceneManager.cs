using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

/// <summary>
/// The battle tester scene's own component (scenes TestBattleSetup and BattleTester). Started on
/// its own, the scene first does what the start scene would: the loading screen, the server's
/// endpoints, the asset bundle managers with the start-up bundles and the download queue, and the
/// static tables. Then it hides the loading screen (a test battle comes back here behind it) and
/// sets up the tester menu.
/// </summary>
public class BattleTesterSceneManager : MonoBehaviour
{
    public menu_BattleTester menu;
    public GameObject loadingManagerPrefab;

    IEnumerator Start()
    {
        if (FindObjectOfType<LoadingManager>() == null)
        {
            DontDestroyOnLoad(Instantiate(loadingManagerPrefab));
        }

        if (string.IsNullOrEmpty(Settings.serverAddress))
        {
            yield return EndpointManager.Instance.Initialize(StartSceneManager.InitializeFromEndpoints);
            if (string.IsNullOrEmpty(Settings.serverAddress))
            {
                yield break;
            }
        }

        if (!ABMs.Exists(MenusABM.NAME))
        {
            ABM menusABM = MenusABM.Create(Settings.assetBundleAddress);
            EnvABM.Create(Settings.assetBundleAddress);
            CharABM.Create(Settings.assetBundleAddress);
            while (!ABMs.Initialized())
            {
                yield return null;
            }
            DMBundleUtil.Initialize();
            BundleListHandle handle = menusABM.LoadBundleList(new List<string>() { "audiosource", "languagesource", "bindata" });
            while (!handle.IsDone())
            {
                yield return null;
            }
            StartSceneManager.LoadedAudioSource(menusABM.LoadAsset<GameObject>("audiosource", "MasterAudio"));
            StartSceneManager.LoadedLanguageSource(menusABM.LoadAsset<GameObject>("languagesource", "LanguageSourceMain"));
            foreach (GSDownloadQueue entry in GSDownloadQueue.sortedDownloadQueue())
            {
                if (entry.directory != null && ABMs.Exists(entry.directory))
                {
                    ABMs.Get(entry.directory).AddBundleToDownloadQueue(entry.assetbundle);
                }
            }
        }

        if (!GSStaticData<GSCharacter>.IsLoaded)
        {
            DB.ClassDB.init();
        }

        while (Singleton<LoadingManager>.Instance.isFading)
        {
            yield return null;
        }
        Singleton<LoadingManager>.Instance.HideBigLoad();
        menu.Setup();
    }
}
