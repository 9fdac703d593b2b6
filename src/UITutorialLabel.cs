/*
 * A text label over a tutorial prefab screen. StartTutorialLabel makes one from the overlay's label
 * prefab; it appears after the data's delay and removes itself after its duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialLabel : MonoBehaviour
{
    [SerializeField] private Text m_Text;
    [SerializeField] private RectTransform m_RectTransform;

    public static UITutorialLabel StartTutorialLabel(UITutorialLabel labelPrefab, Transform parent, TutorialLabelData data)
    {
        UITutorialLabel label = Instantiate(labelPrefab, parent, false);
        label.StartCoroutine(label.Run(data));
        return label;
    }

    private IEnumerator Run(TutorialLabelData data)
    {
        LocUtil.LocalizeAndAssignText(m_Text, data.text);
        if (m_RectTransform != null)
        {
            m_RectTransform.anchoredPosition = data.anchoredPosition;
        }
        m_Text.gameObject.SetActive(false);
        if (data.delay > 0f)
        {
            yield return new WaitForSeconds(data.delay);
        }
        m_Text.gameObject.SetActive(true);
        if (data.duration > 0f)
        {
            yield return new WaitForSeconds(data.duration);
            Destroy(gameObject);
        }
    }
}
