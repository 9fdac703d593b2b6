/*
 * Decides, after social sign-in, whether to keep this device's account or switch to the account
 * already linked to the social ID. Awake starts a coroutine that authenticates and, when a
 * platform ID exists, asks the server for linked accounts. The server's callback compares the
 * linked account with the stored userID and may show up to two confirmation popups. Every path
 * ends in Proceed, which marks the check-in done. Proceed then either swaps in the linked
 * account's credentials and restarts, or loads StartScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SocialAccountCheckSceneManager : MonoBehaviour
{
    /// <summary>
    /// Set from the server response before any branch that can reach UseSocialData, whose case
    /// reads its userID and password.
    /// </summary>
    ServerObjects.AccountConflictObj conflictObj;

    void Awake ()
    {
        StartCoroutine (ConflictCheckProcess ());
    }

    IEnumerator ConflictCheckProcess ()
    {
        Debug.LogWarning ("[SOCIAL SCENE TEST] starting conflict check");

        // These locals are captured by the callback, and the wait loop polls them.
        bool authenticationDone = false;
        bool authenticationSuccessful = false;
        SocialManager.Instance.Authenticate ((bool success) => {
            authenticationDone = true;
            authenticationSuccessful = success;
        });

        // Real time ignores time scale. After 180 seconds without a callback, the coroutine
        // continues anyway.
        float breakOut = Time.realtimeSinceStartup + 180f;
        while (authenticationDone == false && Time.realtimeSinceStartup < breakOut)
        {
            yield return null;
        }

        // A failed or timed-out sign-in that leaves no platform ID keeps local data.
        if (string.IsNullOrEmpty (SocialManager.Instance.PlatformID ())) {
            Proceed (ConflictCaseResolution.UseLocalData, 11);
            yield break;
        }
        
        // The coroutine ends right after sending this request. The decision is made inside the
        // response callback.
        ServerManager.Instance.SendMSG_checkLinkedAccounts (SocialManager.Instance.GetPlatformString(), SocialManager.Instance.PlatformID(), (ServerObjects.ServerObj_Response resp)=>{

            Debug.LogWarning ("[SOCIAL SCENE TEST] response received: " + resp.success);

            if (resp.success && resp.accountConflicts != null) {
                Debug.LogWarning ("[SOCIAL SCENE TEST] response received 2");
                Debug.LogWarning ("[SOCIAL SCENE TEST] r userID: " + resp.accountConflicts.userID);
                Debug.LogWarning ("[SOCIAL SCENE TEST] r platuserID: " + SocialManager.Instance.PlatformID());

                conflictObj = resp.accountConflicts;

                // With no stored userID on this device, the linked account is adopted.
                if (!BlitzPlayerPrefs.HasKey ("userID")) {
                    Proceed (ConflictCaseResolution.UseSocialData, 2);
                }
                else if (BlitzPlayerPrefs.HasKey ("userID") && BlitzPlayerPrefs.GetInt ("userID") == conflictObj.userID) {
                    Proceed (ConflictCaseResolution.UseLocalData, 3);
                }
                else {
                    // Different accounts: "Yes" loads the linked account. "No" opens a second
                    // popup asking whether to replace it.
                    PopupManager.Instance().NewConfirmationPopup(I2.Loc.ScriptLocalization.TXT_UI_AccountConflict_AccountFound,
                        string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_FoundWantToLoad, conflictObj.username, conflictObj.level),
                        I2.Loc.ScriptLocalization.TXT_UI_Generic_Yes.ToUpper(),
                        I2.Loc.ScriptLocalization.TXT_UI_Generic_No.ToUpper(), () => {
                            Proceed (ConflictCaseResolution.UseSocialData, 4);
                        },
                        () => {
                            PopupManager.Instance().NewConfirmationPopup(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_ReplaceAccount, 
                                string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_ReplaceStoredProgress, conflictObj.username, conflictObj.level),
                                I2.Loc.ScriptLocalization.TXT_UI_Generic_Yes.ToUpper(), 
                                I2.Loc.ScriptLocalization.TXT_UI_Generic_No.ToUpper(), () => {
                                    // Local data is used after the unlink reply, whatever that
                                    // reply reports.
                                    ServerManager.Instance.SendMSG_removeSocialLink(conflictObj.platform, conflictObj.platformID, conflictObj.userID, conflictObj.password, (ServerObjects.ServerObj_Response removeLinkResp) => {
                                        Proceed (ConflictCaseResolution.UseLocalData, 4);
                                    });
                                }, () => {
                                    Proceed (ConflictCaseResolution.UseLocalData, 4);
                                }, ColorConstants.buttonYellow, ColorConstants.buttonRed);
                        }, ColorConstants.buttonYellow, ColorConstants.buttonRed);
                }
            } else {
                // A failed request or a response without conflicts keeps local data.
                Proceed (ConflictCaseResolution.UseLocalData, 1);
            }
        });

        yield break;
    }

    /// <summary>
    /// debugNum is only logged. It tells which branch called, for example 11 for no platform ID or
    /// 3 for matching user IDs.
    /// </summary>
    private void Proceed (ConflictCaseResolution solution, int debugNum)
    {
        // This stops the wait loop if Proceed is reached while the coroutine is still running.
        StopAllCoroutines ();
        Debug.LogWarning ("[SOCIAL SCENE TEST]: proceeding with: " + solution.ToString () + " num: " + debugNum);

        SocialManager.Instance.userCheckinDone = true;
        switch (solution) {
            case ConflictCaseResolution.UseSocialData:
                // Every PlayerPrefs key is wiped before the linked account's userID and password
                // are stored and the game restarts.
                PlayerPrefs.DeleteAll();
                BlitzPlayerPrefs.SetInt("userID", conflictObj.userID);

                BlitzPlayerPrefs.SetString("userPass", conflictObj.password);

                StartSceneManager.RestartGame();
            break;

            case ConflictCaseResolution.noConflict:
            // UseLocalData has no case of its own, so it falls through here and loads StartScene
            // like noConflict.
            default:
                SceneManager.LoadScene("StartScene");
            break;
        }
    }

    private enum ConflictCaseResolution
    {
        noConflict,
        UseSocialData,
        UseLocalData
    }

    private string GetPlatformString ()
    {
        return "GP";
    }
}
