/*
 * Drives a persistent set of loading overlays: an input blocker, a small translucent spinner, a
 * full-screen big load (either the first-load screen or a prefab loaded from Resources under
 * spineParent), and a black fade used to switch between them. ShowBigLoad and HideBigLoad both run
 * FadeAndDoAction, so the screens are swapped while the fade is fully black. The small load fades
 * its own panel and text instead. Progress values go through the progress setter, which rescales
 * them past any share fixed by MarkPartialProgress, and ApproachProgress lets Update ease the
 * display toward a target. LateUpdate keeps the active objects in step with
 * HideLoading.LoadingHidden().
 */
using System;
using System.Collections;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Core;
using I2.Loc;
using System.Linq;
using DB;

/// <summary>
/// Start marks the object DontDestroyOnLoad, so one instance lasts across scenes. loadingText is
/// shared by the small and big loads, which is why hides and shows reset its alpha to 1.
/// </summary>
public class LoadingManager : Singleton<LoadingManager> {

  #region Public SerializeField/Object Variables

  public GameObject inputBlocker;

  public GameObject bigLoad;

  public Transform spineParent;

  public GameObject smallLoad;
  public Image smallLoadBackground;
  public GameObject smallLoadSpinner;
  public Text loadingText;

  public Image fade;

  public GameObject firstLoad;
  public Text firstLoadLoadingText;
  public Image firstLoadLoadingBar;

  public Text loadingTip;

  #endregion

  #region Public Properties

  public bool isFading { get; private set; }

  #endregion

  #region Private/Protected SerializeField Variables

  [SerializeField]
  private Text bytesText;

  #endregion

  #region Private/Protected Variables


  /// <summary>
  /// Used for every fade, so a big-load show or hide takes two fades of this length, one to black
  /// and one back.
  /// </summary>
  private float fadeTime = .1f;

  private int lastProgressDisplayed = 0;
  private float lastProgress = 0;
  /// <summary>
  /// Share of the bar, from 0 to 1, already locked in by MarkPartialProgress; each ShowBigLoad and
  /// ShowSmallLoad resets it to 0.
  /// </summary>
  private float partialProgress = 0;

  private bool inputBlockerEnabled = false;

  private bool showingSmallLoad = false;
  private bool showingBigLoad = false;
  // Set by ShowBigLoad at once (showingBigLoad only at full black), so a HideBigLoad during the fade-in isn't lost.
  private bool bigLoadRequested = false;
  private bool showingFirstLoad = false;

  public bool isFirstLoad = true;

  private float smallLoadRotation = 0f;
  private float smallLoadRotationSpeed = -50f;

  private float bigLoadStart = 0;

  /// <summary>
  /// Current alpha of the small load, written back by the fade callbacks so a hide fades down from
  /// whatever alpha the show reached.
  /// </summary>
  private float smallLoadAlpha = 0;

  private bool approachingProgress = false;
  private float approachProgressStart = -1;
  /// <summary>
  /// Update eases only while lastProgress is below this; MarkPartialProgress sets -1 to stop the
  /// easing.
  /// </summary>
  private float approachProgressEnd = -1;
  private float approachTimeStart = -1;
  private float approachTimeEnd = -1;

  #endregion


  /// <summary>
  /// Counts enables minus disables and is only logged; a single DisableInputBlocker clears
  /// inputBlockerEnabled whatever the count.
  /// </summary>
  private int m_RefCount = 0;

  #region Properties

  public float progress {
    set {
      string progressText = ScriptLocalization.TXT_UI_Generic_Loading;

      // Maps value into the range left after partialProgress, e.g. partial 0.4 and value 0.5 give
      // 0.4 + 0.5 * 0.6 = 0.7, shown as "70%". A negative value, such as the default -1 start,
      // shows the label with no percentage.
      float availablePartial = 1f - partialProgress;
      float normalizedProgress = partialProgress + (value * availablePartial);
      lastProgress = normalizedProgress;

      if (normalizedProgress >= 0) {
        int progressPercent = Mathf.RoundToInt(normalizedProgress * 100);
        progressText += progressPercent + "%";
        lastProgressDisplayed = progressPercent;
      }

      if (showingFirstLoad) {
        firstLoadLoadingText.text = progressText;
        // The first-load bar grows from a width of 36 at 0 to 600 at 1, e.g. 0.5 gives 36 + 282 =
        // 318; its height is left as it is.
        firstLoadLoadingBar.rectTransform.sizeDelta = new Vector2(36f + 564f * normalizedProgress,
                                                                   firstLoadLoadingBar.rectTransform.sizeDelta.y);
      } else {
        loadingText.text = progressText;
      }
    }
  }

  #endregion

  #region MonoBehaviour Functions

  private void Awake() {
    isFading = false;
  }

  private void Start() {

    DontDestroyOnLoad(gameObject);
  }

  public void SetBytesText(long bytes, long total) {
    string txt = Str.Build(UIUtil.BytesToString(bytes), " / ", UIUtil.BytesToString(total), " ",
                           LocUtil.Localize("TXT_SCRIPTS_Bytes_MB"));

    if (bytesText != null) {
      bytesText.text = txt;
    }
  }

  public void SetBytesTextActive(bool active) {
    if (bytesText != null) {
      bytesText.gameObject.SetActive(active);
    }
  }

  /// <summary>
  /// Starts an eased move from the current displayed progress to percent, timed on real time so it
  /// keeps going when Time.timeScale changes.
  /// </summary>
  public void ApproachProgress(float percent, float seconds) {
    approachTimeStart = Time.realtimeSinceStartup;
    approachTimeEnd = approachTimeStart + seconds;
    approachProgressStart = lastProgress;
    approachProgressEnd = percent;
  }
  #endregion

  #region Update Functions

  private void Update() {
    if (showingSmallLoad) {
      // Spins at 50 degrees per second of scaled frame time while the small load is showing.
      smallLoadRotation += Time.deltaTime * smallLoadRotationSpeed;
      smallLoadSpinner.transform.rotation = Quaternion.Euler(0, 0, smallLoadRotation);
    }

    if (lastProgress < approachProgressEnd) {
      float approachSeconds = (approachTimeEnd - approachTimeStart);
      float approachPercent = (Time.realtimeSinceStartup - approachTimeStart) / approachSeconds;

      float distance = approachProgressEnd - approachProgressStart;

      // With x the elapsed share of the approach time, the curve gives 0 at x = 0 and 0.75 at x =
      // 1, then only nears 1. So from 0.2 toward 0.6 the display sits at 0.2 + 0.4 * 0.75 = 0.5
      // when the given seconds are up and keeps creeping on.
      approachPercent = approachPercent + 1f; // f(x) = 1 - (1 / (x + 1)^2)
      float progressLevel = approachProgressStart + (distance * (1f - (1f / Mathf.Pow(approachPercent, 2f))));

      // Undoes the partial rescaling done by the setter, so lastProgress ends up equal to
      // progressLevel.
      this.progress = (progressLevel - partialProgress) / (1f - partialProgress);
    }
  }

  public void MarkPartialProgress(float progress) {
    float availablePartial = 1f - partialProgress;
    float normalizedProgress = partialProgress + (progress * availablePartial);
    // Folds progress into the locked base, e.g. marking 0.5 from 0 sets the base to 0.5, and a
    // later progress of 0.5 then shows 75%.
    partialProgress = normalizedProgress;

    approachProgressEnd = -1;
  }

  #endregion

  #region Public Loading Functions

  // This can be used to check if the loading object is blocking and thus will manipulate
  // the game in a way that locks input.
  public bool IsLoading() {
    return inputBlockerEnabled || showingBigLoad || showingFirstLoad || showingSmallLoad;
  }

  public void EnableInputBlocker() {

    // Each call pairs with DisableInputBlocker, which HideBigLoad and HideSmallLoad also call.
    m_RefCount++;

    Debug.Log("Enabled Blocker, InputBlockers: " + m_RefCount);
    
    inputBlockerEnabled = true;

    // While loading is hidden only the flag is set; LateUpdate turns the blocker on once
    // HideLoading lets it show.
    if (!HideLoading.LoadingHidden()) {
      inputBlocker.SetActive(true);
    }
  }

  public void DisableInputBlocker() {

    m_RefCount--;

    Debug.Log("Disabled Blocker, InputBlockers: " + m_RefCount);
    
    inputBlockerEnabled = false;

    inputBlocker.SetActive(false);
  }

  public void ShowBigLoad(System.Action actionWhileBlack = null, float startingProgress = -1, System.Action actionAfterShown = null) {
    // A second request while the big load is up runs both callbacks at once with no fade.
    if (showingBigLoad) {
      if (actionWhileBlack != null) {
        actionWhileBlack();
      }

      if (actionAfterShown != null) {
        actionAfterShown();
      }

      return;
    }

    // Keeps the screen awake and raises background loading priority; HideBigLoad restores both and
    // turns background downloads back on.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    Application.backgroundLoadingPriority = ThreadPriority.High;

    ABMs.SetBackgroundDownloadingAllowed(false);

    bigLoadStart = Time.realtimeSinceStartup;
    bigLoadRequested = true;
    partialProgress = 0f;
    approachProgressEnd = 0;

    // The small load is hidden first, since ShowSmallLoad refuses to show while the big load is
    // up.
    if (showingSmallLoad) {
      HideSmallLoad();
    }

    if (isFirstLoad) {
      showingFirstLoad = true;

      // turn off auto sleep because loading takes longer than 60s sometimes
      // will turn back on when this scene unloads, the 100% certainty comes from HideBigLoad
      Screen.sleepTimeout = SleepTimeout.NeverSleep;

      SetBytesTextActive(false);

      firstLoadLoadingText.transform.ApplyRecursively(t => t.GetComponent<CanvasRenderer>().SetAlpha(1));
    } else {

      GameObject loadingScreenPrefab = null;

      if (BattleInitData.draftDungeon) {
        loadingScreenPrefab = Resources.Load<GameObject>("UI/DraftDungeon_Loading");
      } else {
        loadingScreenPrefab = Resources.Load<GameObject>("UI/SC_00_Loading");
      }

      GameObject loadingScreen = Instantiate(loadingScreenPrefab);

      loadingScreen.transform.SetParent(spineParent, false);

      loadingScreen.transform.localScale = Vector3.one;
      loadingScreen.transform.localPosition = Vector3.zero;

      loadingText.transform.ApplyRecursively(t => t.GetComponent<CanvasRenderer>().SetAlpha(1));
    }

    // Set after the first-load flag so the setter writes to the right text and bar.
    progress = startingProgress;

    StartCoroutine(FadeAndDoAction(delegate () {
      // Runs at full black, so the screen switch is never seen; a HideBigLoad made before this
      // point is already allowed by bigLoadRequested.
      showingBigLoad = true;

        if (isFirstLoad) {
          if (!HideLoading.LoadingHidden()) {
            firstLoad.SetActive(true);
            firstLoadLoadingText.gameObject.SetActive(true);
          }
        } else {
          if (!HideLoading.LoadingHidden()) {
            bigLoad.SetActive(true);
            loadingText.gameObject.SetActive(true);
          }
          
          loadingTip.text = GSLoadingTip.PickLoadingTip();
        }

        if (actionWhileBlack != null) {
          actionWhileBlack();
        }
      }, actionAfterShown)
    );
  }

  public void ShowSmallLoad(float opacity = .6f, System.Action actionOnceDone = null, float startingProgress = -1) {
    // A no-op, other than running the callback at once, while either load is already showing.
    if (showingBigLoad || showingSmallLoad) {
      if (actionOnceDone != null) {
        actionOnceDone();
      }

      return;
    }

    Debug.Log("LoadingManager: Showing small load");
    showingSmallLoad = true;
    partialProgress = 0f;

    progress = startingProgress;

    smallLoadRotation = 0f;
    smallLoadSpinner.transform.rotation = Quaternion.Euler(0, 0, smallLoadRotation);

    if (!HideLoading.LoadingHidden()) {
      smallLoad.SetActive(true);
      loadingText.gameObject.SetActive(true);
    }

    StartCoroutine(FadeSmallLoadCoroutine(opacity, actionOnceDone));
  }

  private IEnumerator FadeSmallLoadCoroutine(float opacity, System.Action actionOnceDone) {
    isFading = true;

    // The text fade runs alongside, and only the panel fade is waited on; both write to
    // smallLoadAlpha.
    StartCoroutine(Util.Fade(loadingText.transform, opacity, fadeTime, smallLoadAlpha, delegate (float a) { smallLoadAlpha = a; }));
    yield return Util.Fade(smallLoad.transform, opacity, fadeTime, smallLoadAlpha, delegate (float a) { smallLoadAlpha = a; });

    isFading = false;

    if (actionOnceDone != null) {
      actionOnceDone();
    }
  }

  private IEnumerator HideSmallLoadCoroutine(System.Action actionOnceDone) {
    yield return FadeSmallLoadCoroutine(0f, null);

    showingSmallLoad = false;

    loadingText.gameObject.SetActive(false);
    smallLoad.SetActive(false);
    // Restores full text alpha, since the big load reuses this text after the small load faded it
    // to 0.
    loadingText.transform.ApplyRecursively(t => t.GetComponent<CanvasRenderer>().SetAlpha(1));

    if (actionOnceDone != null) {
      actionOnceDone();
    }
  }

  public float GetBigLoadTime() {
    // Measured from the last ShowBigLoad; hiding does not reset it.
    return Time.realtimeSinceStartup - bigLoadStart;
  }

  public void HideBigLoad(bool keepFirstLoad = false) {
    // Guarded by the request flag rather than showingBigLoad, so a hide during the show fade still
    // runs.
    if (!bigLoadRequested) {
      return;
    }
    bigLoadRequested = false;

    DisableInputBlocker();

    Screen.sleepTimeout = SleepTimeout.SystemSetting;
    Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;

    ABMs.SetBackgroundDownloadingAllowed(true);

    StartCoroutine(FadeAndDoAction(delegate () {
      
      Singleton<AnalyticsManager>.Instance.LoadScreen(Time.realtimeSinceStartup - bigLoadStart, isFirstLoad);

      Debug.Log("LoadingManager: Loading time " + (Time.realtimeSinceStartup - bigLoadStart));
      if (showingFirstLoad) {
        firstLoad.SetActive(false);
        firstLoadLoadingText.gameObject.SetActive(false);

        showingFirstLoad = false;

        // With keepFirstLoad the first-load screen is only hidden and isFirstLoad stays true, so
        // the next ShowBigLoad reuses it. Otherwise its images, textures and object are destroyed
        // and later loads take the prefab path.
        if (!keepFirstLoad) {
          isFirstLoad = false;
          foreach (Image i in firstLoad.GetComponentsInChildren<Image>()) {
            if (i.mainTexture != null) {
              Resources.UnloadAsset(i.mainTexture);
            }
            Destroy(i);
          }

          Destroy(firstLoad);

          firstLoad = null;
          firstLoadLoadingBar = null;
          firstLoadLoadingText = null;


          GC.Collect(100);
        }

      } else {
        loadingText.gameObject.SetActive(false);
        bigLoad.SetActive(false);

        // Tears down the prefab placed under spineParent by ShowBigLoad: textures are unloaded,
        // materials destroyed at once, then every child is destroyed.
        foreach (Image i in spineParent.GetComponentsInChildren<Image>()) {
          if (i.mainTexture != null) {
            Resources.UnloadAsset(i.mainTexture);
          }
          Destroy(i);
        }

        foreach (Renderer r in spineParent.GetComponentsInChildren<Renderer>()) {
          foreach (Material m in r.materials) {
            if (m.mainTexture != null) {
              Resources.UnloadAsset(m.mainTexture);
            }
            DestroyImmediate(m);
          }
        }

        foreach (Transform child in spineParent) {
          Destroy(child.gameObject);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect(100);
      }

      showingBigLoad = false;
    }, null)
    );


  }

  public void HideSmallLoad(System.Action actionOnceDone = null) {
    if (!showingSmallLoad) {
      if (actionOnceDone != null) {
        actionOnceDone();
      }

      return;
    }

    Debug.Log("LoadingManager: Hiding small load");

    DisableInputBlocker();

    StartCoroutine(HideSmallLoadCoroutine(actionOnceDone));
  }

  #endregion

  #region Private/Protected Helper Functions

  private IEnumerator FadeAndDoAction(System.Action during, System.Action after = null) {
    // Fades the overlay up to black, runs during, fades back out, and only then calls after;
    // isFading stays true for the whole sequence.
    isFading = true;

    fade.gameObject.SetActive(true);
    yield return Util.Fade(fade.transform, 1, fadeTime, 0);

    during();

    yield return Util.Fade(fade.transform, 0, fadeTime, 1);

    fade.gameObject.SetActive(false);
    

    isFading = false;

    if (after != null) {
      after();
    }
  }

  /// <summary>
  /// Reports what is actually active in the scene, while IsLoading reports what has been requested.
  /// </summary>
  private bool IsShowingLoading() {
    return (inputBlocker != null && inputBlocker.activeInHierarchy) ||
            (smallLoad != null && smallLoad.activeInHierarchy) ||
            (bigLoad != null && bigLoad.activeInHierarchy) ||
            // This is a special case because firstload will not have loaded by the time we need to load the screen.
            (firstLoad != null && firstLoad.activeInHierarchy);
  }

  #endregion

  private void LateUpdate() {
    if (!IsLoading()) {
      return;
    }

    // Returns when the scene already matches HideLoading (hidden and nothing shown, or not hidden
    // and something shown); only a mismatch is corrected below.
    if (HideLoading.LoadingHidden() != IsShowingLoading()) {
      return;
    }
      
    var loadingActive = !HideLoading.LoadingHidden();
    if (smallLoad != null && showingSmallLoad) {
      
      smallLoad.SetActive(loadingActive);
      loadingText.gameObject.SetActive(loadingActive);
    }
    if (inputBlocker != null && inputBlockerEnabled) {
      
      inputBlocker.SetActive(loadingActive);
      loadingText.gameObject.SetActive(loadingActive && showingSmallLoad);
    }
    if (bigLoad != null && showingBigLoad) {
      if (loadingActive) {
        // When loading becomes visible again the big screen comes back through FadeBackIn; when
        // hidden it is switched off without a fade.
        StartCoroutine(FadeBackIn());
      }  else {
        if (isFirstLoad) {
          firstLoad.SetActive(false);
          firstLoadLoadingText.gameObject.SetActive(false);
        }  else {
          bigLoad.SetActive(false);
          loadingText.gameObject.SetActive(false);
        }
      }
    }
  }

  private IEnumerator FadeBackIn() {
    
      fade.gameObject.SetActive(true);
      yield return Util.Fade(fade.transform, 0, fadeTime, 1);
      fade.gameObject.SetActive(false);

      if (isFirstLoad) {
        if (!HideLoading.LoadingHidden()) {
          firstLoad.SetActive(true);
          firstLoadLoadingText.gameObject.SetActive(true);
        }
      } else if (!HideLoading.LoadingHidden()) {
          bigLoad.SetActive(true);
          loadingText.gameObject.SetActive(true);
      }

      
  }
}
