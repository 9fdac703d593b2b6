using System;
using UnityEngine;

/// <summary>
/// Shows the game's popups: okay and confirmation dialogs, and the story dialogue. The open dialog
/// is kept as a Popup; a press on one of its buttons closes it and runs that button's action.
/// </summary>
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// An open dialog: its texts, and per button its text, colour and action.
    /// </summary>
    public class Popup
    {
        public string title;
        public string description;
        public string[] buttonTexts;
        public Color[] buttonColors;
        public Action[] buttonActions;
    }

    private static PopupManager s_Instance;

    private Popup m_Popup;
    private DB.StoryDB.BattleStory m_Story;
    private Action m_OnStoryComplete;

    public static PopupManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType<PopupManager>();
        }
        return s_Instance;
    }

    public Popup currentPopup
    {
        get { return m_Popup; }
    }

    public bool IsPopupActive()
    {
        return m_Popup != null || m_Story != null;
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
    /// Closes the open dialog and runs the action of its button at index.
    /// </summary>
    public void PressButton(int index)
    {
        Popup popup = m_Popup;
        m_Popup = null;
        if (popup != null && popup.buttonActions[index] != null)
        {
            popup.buttonActions[index]();
        }
    }

    /// <summary>
    /// Shows the story's dialogue; onComplete runs when it is closed.
    /// </summary>
    public void NewStoryPopup(DB.StoryDB.BattleStory story, Action onComplete, bool hideBattleUI = false)
    {
        m_Story = story;
        m_OnStoryComplete = onComplete;
    }

    /// <summary>
    /// Shows the story's dialogue until CloseStoryPopup.
    /// </summary>
    public void NewStoryPopup(DB.StoryDB.BattleStory story, bool closeOnEnd, bool hideBattleUI)
    {
        m_Story = story;
        m_OnStoryComplete = null;
    }

    public void CloseStoryPopup()
    {
        Action onComplete = m_OnStoryComplete;
        m_Story = null;
        m_OnStoryComplete = null;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void Open(string title, string description, string[] buttonTexts, Color[] buttonColors, Action[] buttonActions)
    {
        m_Popup = new Popup();
        m_Popup.title = title;
        m_Popup.description = description;
        m_Popup.buttonTexts = buttonTexts;
        m_Popup.buttonColors = buttonColors;
        m_Popup.buttonActions = buttonActions;
    }
}
