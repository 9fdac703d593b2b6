/*
 * Plays the rank-up presentation. Setup clones the character model under this object, frames it
 * with m_Camera, flashes the screen white, sets the star display and starts AnimateStatsIn. That
 * coroutine waits, then starts the buff animation, fills the popup, and chains tweens that return
 * the stars, slide the stats panel in, and finally shake the UI while the popup animates its
 * stats. OnEnable and OnDisable block and restore clicks on the village canvas.
 */
using System;
using DarkTonic.MasterAudio;
using DB;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Purchasing;

public class RankupCameraController : MonoBehaviour
{
    /// <summary>
    /// Seconds AnimateStatsIn waits before the stars move, unless the left mouse button is held
    /// earlier.
    /// </summary>
    public float m_WaitForAnimTime = 5.1f;

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private RectTransform m_MenuStats;

    [SerializeField]
    private subMenu_RankUpgrade m_RankupPopup;

    [SerializeField]
    private GameObject m_CamHolder;

    [SerializeField]
    private GameObject m_StarParent;

    [SerializeField]
    private RankStars m_Stars;

    private Character m_Char;

    [SerializeField]
    private Image m_WhiteFlash;

    public float m_WhiteFlashFadeTime;

    private GameObject m_Go;

    [SerializeField]
    private GameObject[] m_3DStars;

    private GameObject m_TargetStarAnim;

    private Vector3 m_StarParentOrigPos = Vector3.zero;

    /// <summary>
    /// Local position the star parent jumps to before tweening back to the position read in Setup.
    /// </summary>
    private Vector3 m_StarParentAnimPos = new Vector3(2.26f, 3.03f, -5.35f);

    private float m_UIShakeTimeLeft;

    private float m_UIShakeElapsed;

    [SerializeField]
    private RectTransform m_UIShakeUIElement;

    private Vector2 m_UIShakeUIOrigAnchoredPosition = Vector2.zero;

    private Camera m_HeroCollectionCamera;

    /// <summary>
    /// Records the shake element's rest position, which Update restores.
    /// </summary>
    public void Setup(GameObject aGo, Character c, Camera heroCollectionCamera)
    {
        m_HeroCollectionCamera = heroCollectionCamera;
        MenuModelLoader.SetupCamera(aGo, m_Camera);
        m_UIShakeUIOrigAnchoredPosition = m_UIShakeUIElement.anchoredPosition;
        m_Char = c;
        // The clone is shown here, not aGo itself. OnDisable hands this clone back to the hero
        // collection camera.
        m_Go = UnityEngine.Object.Instantiate(aGo);
        m_Go.transform.parent = base.gameObject.transform;
        m_Go.transform.localPosition = Vector3.zero;
        m_Go.transform.localScale = new Vector3(1f, 1f, 1f);
        m_Go.transform.localEulerAngles = new Vector3(0f, 301f, 0f);
        SkinnedMeshRenderer[] skinnedMeshRenderers = m_Go.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            skinnedMeshRenderers[i].enabled = true;
        }
        // The origin is read before StartCoroutine, which runs the body up to its first yield:
        // when the wait loop ends without yielding (mouse held, or m_WaitForAnimTime <= 0), the
        // stars move at once.
        m_StarParentOrigPos = m_StarParent.transform.localPosition;
        StartCoroutine(AnimateStatsIn());
        StartUIFlash();
        for (int i = 0; i < m_3DStars.Length; i++)
        {
            m_3DStars[i].SetActive(false);
        }
        if (UnityEngine.Object.FindObjectOfType<VillageEffects>() != null)
        {
            VillageEffects.Get().InstantiateEffect(VillageEffects.EffectType.FX_Magic_RankUp, m_Go.transform.position, Vector3.zero, 18f);
        }
        // Shows one star more than the character's current rank value.
        m_Stars.SetStars(c.rank + 1, 6);
    }

    public void ButtonClose()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        // Stops AnimateStatsIn so that it cannot keep running while the Destroy, which takes
        // effect later in the frame, is pending.
        StopAllCoroutines();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void StartUIFlash()
    {
        m_WhiteFlash.gameObject.SetActive(true);
        m_WhiteFlash.color = new Color(1f, 1f, 1f, 1f);
        // The overlay fades to transparent over m_WhiteFlashFadeTime, but its GameObject stays
        // active.
        m_WhiteFlash.DOColor(new Color(1f, 1f, 1f, 0f), m_WhiteFlashFadeTime);
    }

    private void StartUIShake()
    {
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_character_rankup_rumble", false);
        // The shake lasts 0.5 s.
        m_UIShakeTimeLeft = 0.5f;
        m_UIShakeElapsed = 0f;
    }

    private IEnumerator AnimateStatsIn()
    {
        float rankupStartTime = Time.time;
        PlaySoundResult rankupSFX = Singleton<AudioManager>.Instance.PlaySound("ui_character_rankup", 0f, false);
        // Polls once per frame. Holding the left button skips the rest of the wait and fades the
        // rank-up sound out over 2 s.
        while (Time.time - rankupStartTime < m_WaitForAnimTime)
        {
            if (Input.GetMouseButton(0))
            {
                if (rankupSFX.ActingVariation != null)
                {
                    rankupSFX.ActingVariation.FadeOutNow(2f);
                }
                break;
            }
            yield return null;
        }
        Animator animator = m_Go.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetBool(BattleChar.ANIMATOR_TRIGGER_GETBUFF, true);
        }
        m_RankupPopup.Setup(m_Char);
        m_StarParent.transform.localPosition = m_StarParentAnimPos;
        // The chain runs in order: the stars travel back over 1.97 s, the stats panel slides in
        // over 0.65 s, and then StatsPopinFinish starts the shake and the stats animation.
        m_StarParent.transform.DOLocalMove(m_StarParentOrigPos, 1.97f).OnComplete(delegate
        {
            m_MenuStats.DOAnchorPos(new Vector2(-97f, -80f), 0.65f).OnComplete(delegate
            {
                StatsPopinFinish();
            });
        });
        yield return null;
    }

    private void StatsPopinFinish()
    {
        StartUIShake();
        m_RankupPopup.StartStatsAnim();
    }

    private void OnEnable()
    {
        // Disables the village canvas raycaster while this screen is up, so clicks do not reach
        // the village UI underneath.
        if (VillageManager.Instance.m_villageMain.GetComponentInParent<Canvas>() != null)
        {
            VillageManager.Instance.m_villageMain.GetComponentInParent<Canvas>().GetComponent<GraphicRaycaster>().enabled = false;
        }
    }

    private void OnDisable()
    {
        if (VillageManager.Instance.m_villageMain.GetComponentInParent<Canvas>() != null)
        {
            VillageManager.Instance.m_villageMain.GetComponentInParent<Canvas>().GetComponent<GraphicRaycaster>().enabled = true;
        }
        if (VillageManager.TryGetMenu<menu_HeroCollections>() != null)
        {
            VillageManager.TryGetMenu<menu_HeroCollections>().StartWhiteFlash();
        }
        if (m_Go != null && m_HeroCollectionCamera != null)
        {
            MenuModelLoader.SetupCamera(m_Go, m_HeroCollectionCamera);
        }
    }

    private void Update()
    {
        if (m_UIShakeTimeLeft > 0f)
        {
            m_UIShakeElapsed += Time.deltaTime;
            m_UIShakeTimeLeft -= Time.deltaTime;
            // For the first 0.15 s each random offset builds on the last, so the element drifts.
            // After that the element is reset every frame and only jitters. The integer
            // Random.Range yields -10 to 9.
            if (m_UIShakeElapsed > 0.15f)
            {
                m_UIShakeUIElement.anchoredPosition = m_UIShakeUIOrigAnchoredPosition;
            }
            m_UIShakeUIElement.anchoredPosition = new Vector2(m_UIShakeUIElement.anchoredPosition.x, m_UIShakeUIElement.anchoredPosition.y + UnityEngine.Random.Range(-10, 10));
            if (m_UIShakeTimeLeft <= 0f)
            {
                m_UIShakeUIElement.anchoredPosition = m_UIShakeUIOrigAnchoredPosition;
            }
        }
    }
}
