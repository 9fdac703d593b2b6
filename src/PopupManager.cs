using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the game's popups: okay and confirmation dialogs, and the story dialogue. A dialog is a
/// "Popup" object under this object's canvas with a Title and a Description text and one button per
/// choice ("Button1", "Button2", each with a Text); a press closes the dialog and runs that button's
/// action. Kept across scene loads; made on first use when no scene has one.
/// </summary>
public class PopupManager : MonoBehaviour
{
    private static PopupManager s_Instance;

    private readonly List<GameObject> m_Popups = new List<GameObject>();
    private DB.StoryDB.BattleStory m_Story;
    private Action m_OnStoryComplete;
    private GameObject m_StoryPopup;
    private int m_StoryLine;

    public static PopupManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType<PopupManager>();
            if (s_Instance == null)
            {
                GameObject go = new GameObject("PopupManager", typeof(RectTransform), typeof(Canvas));
                s_Instance = go.AddComponent<PopupManager>();
                DontDestroyOnLoad(go);
            }
        }
        return s_Instance;
    }

    public bool IsPopupActive()
    {
        m_Popups.RemoveAll(p => p == null);
        return m_Popups.Count > 0 || m_Story != null;
    }

    public void NewOkayPopup(string title, string description, Action onOkay = null)
    {
        Open(title, description, new string[] { I2.Loc.ScriptLocalization.TXT_UI_Generic_OKAY },
            new Color[] { ColorConstants.buttonYellow }, new Action[] { onOkay });
    }

    public void NewConfirmationPopup(string title, string description, string button1Text, string button2Text,
        Action onButton1, Action onButton2, Color button1Color, Color button2Color)
    {
        Open(title, description, new string[] { button1Text, button2Text },
            new Color[] { button1Color, button2Color }, new Action[] { onButton1, onButton2 });
    }

    /// <summary>
    /// Yes/no question; the callback gets true for yes.
    /// </summary>
    public void NewYesNoPopup(string title, string description, Action<bool> onAnswer)
    {
        NewConfirmationPopup(title, description, I2.Loc.ScriptLocalization.TXT_UI_Generic_Yes, I2.Loc.ScriptLocalization.TXT_UI_Generic_No,
            () => { if (onAnswer != null) onAnswer(true); },
            () => { if (onAnswer != null) onAnswer(false); },
            ColorConstants.buttonGreen, ColorConstants.buttonRed);
    }

    /// <summary>
    /// Shows the story's dialogue; onComplete runs when it is closed.
    /// </summary>
    public void NewStoryPopup(DB.StoryDB.BattleStory story, Action onComplete, bool hideBattleUI = false)
    {
        OpenStory(story, onComplete, true);
    }

    /// <summary>
    /// Shows the story's dialogue until CloseStoryPopup.
    /// </summary>
    public void NewStoryPopup(DB.StoryDB.BattleStory story, bool closeOnEnd, bool hideBattleUI)
    {
        OpenStory(story, null, closeOnEnd);
    }

    public void CloseStoryPopup()
    {
        Action onComplete = m_OnStoryComplete;
        m_Story = null;
        m_OnStoryComplete = null;
        DestroyStory();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// The "Story" popup: the current line's Speaker and Text, and a Next button that steps through the lines; past
    /// the last line it closes the story (when closeOnEnd) or stays there until CloseStoryPopup.
    /// </summary>
    private void OpenStory(DB.StoryDB.BattleStory story, Action onComplete, bool closeOnEnd)
    {
        DestroyStory();
        m_Story = story;
        m_OnStoryComplete = onComplete;
        m_StoryLine = 0;
        m_StoryPopup = NewChild(transform, "Story", typeof(Image));
        Text speaker = NewChild(m_StoryPopup.transform, "Speaker", typeof(Text)).GetComponent<Text>();
        Text text = NewChild(m_StoryPopup.transform, "Text", typeof(Text)).GetComponent<Text>();
        GameObject next = NewChild(m_StoryPopup.transform, "Next", typeof(Image), typeof(Button));
        NewChild(next.transform, "Text", typeof(Text)).GetComponent<Text>().text = I2.Loc.ScriptLocalization.TXT_UI_Generic_OKAY;
        Action showLine = () =>
        {
            DB.StoryDB.StoryLine line = story.lines[m_StoryLine];
            speaker.text = I2.Loc.ScriptLocalization.Get(line.speaker);
            text.text = I2.Loc.ScriptLocalization.Get(line.text);
        };
        next.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (m_StoryLine + 1 < story.lines.Length)
            {
                m_StoryLine++;
                showLine();
            }
            else if (closeOnEnd)
            {
                CloseStoryPopup();
            }
        });
        if (story.lines != null && story.lines.Length > 0)
        {
            showLine();
        }
    }

    private void DestroyStory()
    {
        if (m_StoryPopup != null)
        {
            m_StoryPopup.SetActive(false);
            Destroy(m_StoryPopup);
        }
    }

    /// <summary>
    /// Builds the dialog on top of any open one (named "Popup2", "Popup3"... while others are open).
    /// </summary>
    private void Open(string title, string description, string[] buttonTexts, Color[] buttonColors, Action[] buttonActions)
    {
        m_Popups.RemoveAll(p => p == null);
        string popupName = "Popup";
        for (int n = 2; m_Popups.Exists(p => p.name == popupName); n++)
        {
            popupName = "Popup" + n;
        }
        GameObject popup = NewChild(transform, popupName, typeof(Image));
        m_Popups.Add(popup);
        NewChild(popup.transform, "Title", typeof(Text)).GetComponent<Text>().text = title;
        NewChild(popup.transform, "Description", typeof(Text)).GetComponent<Text>().text = description;
        for (int i = 0; i < buttonTexts.Length; i++)
        {
            GameObject buttonGO = NewChild(popup.transform, "Button" + (i + 1), typeof(Image), typeof(Button));
            buttonGO.GetComponent<Image>().color = buttonColors[i];
            NewChild(buttonGO.transform, "Text", typeof(Text)).GetComponent<Text>().text = buttonTexts[i];
            Action action = buttonActions[i];
            buttonGO.GetComponent<Button>().onClick.AddListener(() =>
            {
                m_Popups.Remove(popup);
                Destroy(popup);
                if (action != null)
                {
                    action();
                }
            });
        }
    }

    private static GameObject NewChild(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }
}
