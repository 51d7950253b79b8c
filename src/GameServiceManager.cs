using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Sign-in to the phone's game service (through Unity's Social API) and the player's
/// achievements there. Without a signed-in account the player is a guest.
/// </summary>
public class GameServiceManager : MonoBehaviour
{
    IAchievement[] achievements = new IAchievement[0];

    public bool IsConnected { get { return Social.localUser.authenticated; } }

    public string UserID { get { return IsConnected ? Social.localUser.id : string.Empty; } }

    public void SignIn(Action<bool> onFinished, bool silent)
    {
        Social.localUser.Authenticate(onFinished);
    }

    public void LoadAcheivementList()
    {
        if (!IsConnected)
            return;

        Social.LoadAchievements(list => achievements = list);
    }
}
