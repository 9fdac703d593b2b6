using System.Collections;
using UnityEngine;

public class RealStartSceneManager : MonoBehaviour
{
    [SerializeField] public GameObject elogPrefab;
    [SerializeField] public GameObject loadingManagerPrefab;
    [SerializeField] public GameObject audioListenerPrefab;

    private static bool hasInstantiatedELog = false;

    IEnumerator Start()
    {
        if(Caching.spaceOccupied >= 3000000000L)
        {
            Caching.ClearCache();
        }

        if(!hasInstantiatedELog)
        {
            hasInstantiatedELog = true;
            Instantiate(elogPrefab);
            ELog.initAndSetAutoInit("http://tools.example/phpTools/elog_log.php", true, true);
        }

        float iapInitTimeout = 2f;
        Debug.Log("Initializing IAPPurchaser");
        if(VALBEVIK.IAPPurchaser.Instance != null)
        {
            while(!VALBEVIK.IAPPurchaser.Instance.IsInitialized() && iapInitTimeout > 0)
            {
                iapInitTimeout -= Time.deltaTime;
                if(iapInitTimeout <= 0)
                {
                    Debug.LogWarning ("IAPPurchaser failed to initialize within 2 seconds");
                }
                yield return null;
            }
        }

        Analytics.Instance.UpdateCommonAttribute("buildNum", StartSceneManager.m_buildNum);
        Analytics.Instance.UpdateCommonAttribute("platform", Application.platform.ToString());

        GameObject audioListener = Instantiate(audioListenerPrefab);
        DontDestroyOnLoad(audioListener);

    #if (UNITY_IOS || UNITY_ANDROID) && !UNITY_EDITOR
        Analytics.Instance.UpdateCommonAttribute("livemode", "true");
    #else
        Analytics.Instance.UpdateCommonAttribute("livemode", "false");
    #endif

        LoadingManager preExistingLoadingManager = FindObjectOfType<LoadingManager>();


        if (preExistingLoadingManager == null)
        {
            GameObject loadingManager = Instantiate(loadingManagerPrefab);
            DontDestroyOnLoad(loadingManager);
        }

        LoadingManager.Instance.ShowBigLoad(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
        }, -1f);

        yield break;
    }
}
