/*
 * Runs a settings menu with three tabs: options, an auto-scrolling about page and a feedback form.
 * It also handles Facebook account linking. OnEnable calls Setup, which syncs the sound toggles
 * and labels, rebuilds the tab map and selects the options tab. Every tab switch goes through
 * SetState, and Update scrolls the about content only while that tab is active. A Facebook login
 * leads to a server link request whose reply either confirms, opens one of two conflict
 * confirmations, or is logged. The language dropdown's parent panel is hidden whenever one of
 * these popups opens and is shown again by the accept, decline and close handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;
using I2.Loc;

public class menu_Options02 : GameMenu, IGameMenu
{
    /// <summary>
    /// Marker objects for the sound channels; Setup, Button_SFX and Button_Music keep each one
    /// active exactly when its channel is disabled.
    /// </summary>
    public GameObject sfxX;
    public GameObject musicX;

    public Text userID;
    public Text gameVersion;
    public InputField feedback;

    /// <summary>
    /// Tab roots, keyed by state in tabs; SetState activates only the one matching the current
    /// state.
    /// </summary>
    public GameObject optionsTab;
    public GameObject aboutTab;
    public GameObject feedbackTab;

    /// <summary>
    /// For the selected tab, its button is made non-interactable and its parent moved to the last
    /// sibling, which Unity UI draws over earlier siblings; the other pair is moved first.
    /// </summary>
    public Button optionsButton;
    public GameObject optionsButtonParent;
    public Button aboutButton;
    public GameObject aboutButtonParent;

    /// <summary>
    /// Moved by Update while the About tab is shown; its parent's height sets where each scroll
    /// pass starts.
    /// </summary>
    public RectTransform scrollContent;

    public GameObject gameCenterButton;
    public GameObject googlePlayButton;

    public enum OptionsMenuState
    {
        Options,
        About,
        Feedback
    };

    public GameObject connectTag;

    public GameObject devCheatButton;

    public Dropdown languageDropdown;

    public Text credits;

    [SerializeField]
    [Header("conflict")]
    GameObject m_ConflictPopup;

    [SerializeField]
    GameObject m_AccountConflictPopup;

    [SerializeField]
    Text m_ConflictDesc;

    [SerializeField]
    GameObject m_IDConflictPopup;

    [SerializeField]
    GameObject m_SuccessPopup;

    /// <summary>
    /// Built anew by Setup, so SetState needs Setup to have run first.
    /// </summary>
    Dictionary<OptionsMenuState, GameObject> tabs;
    OptionsMenuState state;

    /// <summary>
    /// Scroll position is derived, not accumulated: y = scrollStartY + (now - scrollStartTime) *
    /// scrollSpeed, in UI units per second.
    /// </summary>
    float scrollStartTime;
    float scrollStartY;       
    const float scrollSpeed = 25f;

    void OnEnable()
    {
        // The dev cheat button is destroyed on the first enable and the field is nulled, so later
        // enables skip this.
        if (devCheatButton != null)
        {
            Destroy(devCheatButton);
            devCheatButton = null;
        }
        
        base.OnEnable();
        Setup ();
    }

    public void Setup()
    {
        AudioManager audManager = Singleton<AudioManager>.Instance;

        bool isEnabled = audManager.IsSFXEnabled ();
        sfxX.SetActive(!isEnabled);

        isEnabled = audManager.IsMusicEnabled ();
        musicX.SetActive(!isEnabled);

		LocUtil.AssignText(userID, ScriptLocalization.TXT_SCRIPTS_Options_ID + "" +BlitzHelper.currentUser.ID.ToString());

        gameVersion.text = Application.version;

        credits.text = GSProperties.ByIdAsString("credits");

        // Rebuilt on each enable from the serialized tab objects; Button_Options then leaves only
        // the options tab active.
        tabs = new Dictionary<OptionsMenuState, GameObject>
        {
            {OptionsMenuState.Options, optionsTab},
            {OptionsMenuState.About, aboutTab},
            {OptionsMenuState.Feedback, feedbackTab},
        };

        Button_Options();

        gameCenterButton.SetActive(false);
        googlePlayButton.SetActive(false);

        // Removing before adding keeps a single listener, even though Setup runs on every enable.
        languageDropdown.onValueChanged.RemoveListener(Button_ChangeLanguage);
        languageDropdown.onValueChanged.AddListener(Button_ChangeLanguage);

        Singleton<LoadingManager>.Instance.HideSmallLoad();
    }

    void Update()
    {
        if (state == OptionsMenuState.About)
        {
            Vector2 pos = scrollContent.anchoredPosition;

            float currT = Time.time - scrollStartTime;
            // With a parent 400 high, Button_About starts the pass at -200, so after 8 seconds y =
            // -200 + 8 * 25 = 0.
            pos.y = scrollStartY + currT * scrollSpeed;

            float parentHeight = scrollContent.parent.GetComponent<RectTransform>().rect.size.y;
            float containerHeight = scrollContent.rect.size.y;

            // Once the content has scrolled past its own height, the pass restarts from 0.9 of the
            // parent height below, e.g. -360 for a 400 parent. The new start takes effect from the
            // next frame, because pos was already computed for this one.
            if (pos.y > containerHeight)
            {
                // reset position
                scrollStartTime = Time.time;
                scrollStartY = -parentHeight * 0.9f;
            }

            scrollContent.anchoredPosition = pos;
        }
    }

    void SetState(OptionsMenuState state)
    {
        this.state = state;

        foreach (var kv in tabs)
        {
            kv.Value.SetActive(kv.Key == state);
        }
    }

    public void Button_ChangeLanguage ( int index )
    {
        // The index is not used; any accepted change restarts the game. Changes are ignored when
        // the dropdown has no SetLanguageDropdown component or that component does not yet report
        // m_Initialized.
        SetLanguageDropdown setLanguageDropdown = languageDropdown.GetComponent <SetLanguageDropdown>();
        if( setLanguageDropdown == null || !setLanguageDropdown.m_Initialized  )
        {
            return;
        }

        StartSceneManager.RestartGame();
    }

    public void Button_Facebook()
    {
        // Logs in with profile and email read permissions if needed; otherwise it goes straight to
        // the callback with a null result, which the callback never reads.
        if( !FB.IsLoggedIn )
        {
            FB.LogInWithReadPermissions(new List<string> {"public_profile", "email" }, FacebookAuthCallback);
            return;
        }

        FacebookAuthCallback(null);
    }

    void FacebookAuthCallback(ILoginResult result)
    {        
        // If FB.IsLoggedIn is still false after the login attempt, nothing is sent.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            Debug.Log("fb userid: " + aToken.UserId);

            ServerManager.Instance.SendMSG_LinkFB( aToken.UserId, (response) => {

                // A failed reply does nothing, and a reply with no conflict shows the success
                // popup. Conflict type 0 counts as success when the linked account is the current
                // user, and opens the account-conflict prompt otherwise. Type 1 opens the
                // ID-conflict prompt, and any other type is only logged.
                if (response.success)
                {
                    if(response.conflict)
                    {
                        if (response.conflictType == 0)
                        {
                            if (response.existingUser.id == BlitzHelper.currentUser.ID)
                            {
                                m_SuccessPopup.SetActive(true);
                                languageDropdown.transform.parent.gameObject.SetActive(false);
                            }
                            else
                            {
                                DisplayConflict(response.existingUser.username, response.existingUser.level);
                            }
                        }
                        else if (response.conflictType == 1)
                        {
                            DisplayIdConflict();
                        }
                        else
                        {
                            Debug.LogWarning("UNKNOWN FACEBOOK LINKING WARNING:" + response.conflictType);
                        }
                    }
                    else
                    {                        
                        m_SuccessPopup.SetActive(true);
                        languageDropdown.transform.parent.gameObject.SetActive(false);
                    }
                }
            });
        }
    }

    public void Button_GooglePlay()
    {
        // Both platform buttons show the same achievements view; Setup hides both buttons.
        SingletonWithoutMonoBehaviour<SocialManager>.Instance.ShowAchievements();
    }

    public void Button_GameCenter()
    {
        SingletonWithoutMonoBehaviour<SocialManager>.Instance.ShowAchievements();
    }

    public void Button_Options()
    {
        SetState(OptionsMenuState.Options);
        optionsButton.interactable = false;
        optionsButtonParent.transform.SetAsLastSibling();
        aboutButton.interactable = true;
        aboutButtonParent.transform.SetAsFirstSibling();
    }

    public void Button_About()
    {
        SetState(OptionsMenuState.About);
        aboutButton.interactable = false;
        aboutButtonParent.transform.SetAsLastSibling();
        optionsButton.interactable = true;
        optionsButtonParent.transform.SetAsFirstSibling();

        // Content snaps to y = 0 now; the first Update then moves it to half the parent height
        // below, timed from this call.
        Vector2 pos = scrollContent.anchoredPosition;

        pos.y = 0;
        scrollContent.anchoredPosition = pos;

        scrollStartTime = Time.time;

        float parentHeight = scrollContent.parent.GetComponent<RectTransform>().rect.size.y;
        scrollStartY = -parentHeight * 0.5f;
    }

    public void Button_SFX()
    {
        AudioManager audManager = Singleton<AudioManager>.Instance;

        bool isEnabled = audManager.IsSFXEnabled ();
        // Toggles from the manager's current value rather than from the UI mark, so each press
        // resyncs the mark to the manager's state.
        isEnabled = !isEnabled;

        audManager.SetSFXEnabled(isEnabled);
        sfxX.SetActive(!isEnabled);
    }

    public void Button_Music()
    {
        AudioManager audManager = Singleton<AudioManager>.Instance;

        bool isEnabled = audManager.IsMusicEnabled ();
        isEnabled = !isEnabled;

        audManager.SetMusicEnabled(isEnabled);
        musicX.SetActive(!isEnabled);
    }

    public void Button_ContactCustomerSupport()
    {
        SetState(OptionsMenuState.Feedback);        
    }

    public void ButtonCSEmail(string subject)
    {
        CSEmail("Dark Moon Feedback - " + subject, BlitzHelper.currentUser.ID, BlitzHelper.currentUser.GetUsername(), BlitzHelper.currentUser.GetLevel());
    }


    /// <summary>
    /// Static, so it needs no menu instance.
    /// </summary>
    public static void CSEmail(string subject, int userID, string username, int level)
    {
        string email = "Contact@MelvaRio.example";
        // Body lists account and device details, then an empty Message section for the player to
        // fill in.
        string body = "userID: " + userID + " \n\rname: " + username + " \n\rlevel: " + level + " \n\rversion: v." + Application.version +
                      " \n\rplatform: " + Application.platform + " \n\rmodel: " + SystemInfo.deviceModel + " \n\rgpu model: " + SystemInfo.graphicsDeviceName + 
                      " \n\ros: " + SystemInfo.operatingSystem + " \n\r\n\rMessage: \n\r\n\r";

        // Each part is percent-escaped with Uri.EscapeDataString, so spaces, line breaks and any &
        // or ? in the subject cannot break the mailto query.
        string url = "mailto:" + System.Uri.EscapeDataString(email)
            + "?subject=" + System.Uri.EscapeDataString(subject)
            + "&body=" + System.Uri.EscapeDataString(body);

        Application.OpenURL(url);

        Debug.Log("Customer Support\n" + url);
    }

    public void Button_CancelFeedback()
    {
        SetState(OptionsMenuState.Options);
    }

    public void Button_SendFeedback()
    {
        string platform = Application.platform.ToString();
        string model = SystemInfo.deviceModel;
        string operatingSystem = SystemInfo.operatingSystem;

        ServerManager.Instance.SendMSG_feedback( feedback.text, 
                                                 platform, 
                                                 model, 
                                                 operatingSystem, 
                                                 (resp) => 
                                                 {
                                                    // Returns to the options tab whatever the reply. A
                                                    // null reply counts as failure, and the typed text
                                                    // is cleared only after a successful send.
                                                    SetState(OptionsMenuState.Options);

                                                    if (resp != null && resp.success)
                                                    {
                                                        PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Feedback_Sent, ScriptLocalization.TXT_SCRIPTS_Feedback_ThankYou);
                                                        feedback.text = null;
                                                    }
                                                    else 
                                                    {
                                                        PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Feedback_NotSent, ScriptLocalization.TXT_SCRIPTS_Feedback_Issue);
                                                    }
                                                 });
    }

    public void Button_MelvaRio()
    {
        Application.OpenURL("https://www.web.melvario.example/");
    }

    void DisplayIdConflict()
    {
        // Yes leads to AcceptIDConflict and No to DeclineConflict; the account-conflict popup
        // object is hidden here.
        PopupManager.Instance().NewConfirmationPopup(ScriptLocalization.Text_Facebook_Id_Conflict_Title, ScriptLocalization.Text_Facebook_Id_Conflict_Desc, ScriptLocalization.TXT_UI_Generic_Yes, ScriptLocalization.TXT_UI_Generic_No, AcceptIDConflict, DeclineConflict, ColorConstants.buttonYellow, ColorConstants.buttonRed);
        languageDropdown.transform.parent.gameObject.SetActive(false);
        m_AccountConflictPopup.SetActive(false);
    }

    void DisplayConflict(string username, int level)
    {
        // Falls back to level 0 and a single-space name when there is no current user. The other
        // account's name is passed through GameUtil.DecodeNonAsciiString before formatting.
        int mylevel = BlitzHelper.currentUser == null ? 0 : BlitzHelper.currentUser.GetLevel();
        string myname = BlitzHelper.currentUser == null ? " " : BlitzHelper.currentUser.GetUsername();
        string decodedusername = GameUtil.DecodeNonAsciiString( username );

        // Format arguments are, in order, the other account's name and level, then the current
        // user's name and level.
        string description = string.Format(ScriptLocalization.TXT_SCRIPTS_AccountConflict_Description, decodedusername, level, myname, mylevel);

        PopupManager.Instance().NewConfirmationPopup(ScriptLocalization.TXT_UI_AccountConflict_AccountFound, description, ScriptLocalization.TXT_UI_Generic_Yes, ScriptLocalization.TXT_UI_Generic_Cancel, AcceptConflict, DeclineConflict, ColorConstants.buttonYellow, ColorConstants.buttonRed);
        languageDropdown.transform.parent.gameObject.SetActive(false);
        m_IDConflictPopup.SetActive(false);
    }

    public void AcceptConflict()
    {
        // The panel is restored and the conflict popup hidden before the request is sent, so both
        // happen whatever the reply.
        languageDropdown.transform.parent.gameObject.SetActive(true);
        m_ConflictPopup.SetActive(false);
        // The stored userID and the in-memory ID switch to the existing account, then a restart
        // loads that account. A failed reply changes nothing.
        ServerManager.Instance.SendMSG_OverrideFB(AccessToken.CurrentAccessToken.UserId, delegate(ServerObjects.ServerObj_Response response)
        {
            if (response == null || !response.success || response.existingUser == null)
            {
                return;
            }
            BlitzPlayerPrefs.SetInt("userID", response.existingUser.id);
            BlitzHelper.currentUser.ID = response.existingUser.id;
            StartSceneManager.RestartGame();
        });
    }

    public void AcceptIDConflict()
    {
        languageDropdown.transform.parent.gameObject.SetActive(true);
        m_ConflictPopup.SetActive(false);
        // On success only the success popup is shown. Unlike AcceptConflict, the stored and
        // in-memory user IDs are left unchanged and nothing restarts.
        ServerManager.Instance.SendMSG_OverrideFB(AccessToken.CurrentAccessToken.UserId, delegate(ServerObjects.ServerObj_Response response)
        {
            if (response == null || !response.success)
            {
                return;
            }
            m_SuccessPopup.SetActive(true);
            languageDropdown.transform.parent.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Restores the panel hidden by the conflict displays and hides the conflict popup, sending
    /// nothing to the server.
    /// </summary>
    public void DeclineConflict()
    {
        languageDropdown.transform.parent.gameObject.SetActive(true);
        m_ConflictPopup.SetActive(false);
    }

    /// <summary>
    /// Undoes the success state: hides the popup and shows the panel again.
    /// </summary>
    public void CloseSuccess()
    {
        m_SuccessPopup.SetActive(false);
        languageDropdown.transform.parent.gameObject.SetActive(true);
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
