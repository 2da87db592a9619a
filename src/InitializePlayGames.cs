/*
 * Turns on the Google Play Games platform and signs the local user in if they are not already
 * signed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitializePlayGames : MonoBehaviour
{
    /// <summary>
    /// Log into playgames and activate leaderboards and achievements.
    /// </summary>

    static System.Action<bool> authCallback;

    void Start()
    {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
        
        if (!Social.localUser.authenticated)
        {
            // The outcome is only logged, so a failed sign-in does not stop the game.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Google Play Games Login Sucess");
                }
                else
                {
                    Debug.Log("Google Play Games Login Failed");
                }
            });
        }
    }
}
