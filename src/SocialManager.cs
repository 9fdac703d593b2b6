using System;
using UnityEngine;

/// <summary>
/// The platform's social sign-in (Game Center or Google Play) and its achievements screen.
/// </summary>
public class SocialManager : SingletonWithoutMonoBehaviour<SocialManager>
{
    /// <summary>
    /// True once the start scene has checked this platform account against the linked accounts.
    /// </summary>
    public bool userCheckinDone;

    public bool authenticationSuccessful;

    public void Authenticate(Action<bool> onDone)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            authenticationSuccessful = success;
            if (onDone != null)
            {
                onDone(success);
            }
        });
    }

    /// <summary>
    /// The signed-in platform account's id; null when not signed in.
    /// </summary>
    public string PlatformID()
    {
        return authenticationSuccessful ? Social.localUser.id : null;
    }

    public string GetPlatformString()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "gamecenter" : "googleplay";
    }

    public void ShowAchievements()
    {
        if (authenticationSuccessful)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void Reset()
    {
        userCheckinDone = false;
        authenticationSuccessful = false;
    }
}
