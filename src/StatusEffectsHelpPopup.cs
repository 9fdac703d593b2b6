/*
 * Closes a help popup: the close button calls Hide, which fades the CanvasGroup to zero over 0.2
 * seconds and then deactivates the object. SetUpdate(true) keeps the fade running while time scale
 * is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StatusEffectsHelpPopup : MonoBehaviour
{
    public GameObject popup;
    public GameObject positiveGroup;
    public GameObject negativeGroup;
    public GameObject lightRow;
    public GameObject darkRow;
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(() => Hide());
    }

    public void Hide()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.DOFade(0, 0.2f).SetUpdate(true).OnComplete(
            () =>
       {
           gameObject.SetActive(false);
       });
    }
}
