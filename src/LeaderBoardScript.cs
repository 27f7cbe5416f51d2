/*
 * Activates Google Play Games as the social platform in Awake, then waits two seconds after start
 * and tries to sign in if the device has network access. Buttons call the other methods to show
 * the leaderboard, report a fixed score, sign out, or load scenes by build index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using VoxelBusters.AssetStoreProductUtility;
using VoxelBusters.NativePlugins.Internal;
using VoxelBusters.NativePlugins;

public class LeaderBoardScript : MonoBehaviour
{

    public string leaderboard;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(2);

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {

            LogIn();
        }
    }

    void Awake()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }

    public void LogIn()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Login Sucess");
            }
            else
            {
                Debug.Log("Login failed");
            }
        });
    }

    public void OnShowLeaderBoard()
    {
        // Social.Active is cast to PlayGamesPlatform, which it became when Activate ran in Awake.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            (Social.Active as PlayGamesPlatform).ShowLeaderboardUI(leaderboard);
        }
    }

    public void OnAddScoreToLeaderBorad()
    {
        // Reports only when the device is online and the user is signed in. The score sent is
        // always 100, whatever the game state.
        if (Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated)
        {
            Social.ReportScore(100, leaderboard, (bool success) =>
            {
                if (success)
                {
                    Debug.Log("Update Score Success");
                }
                else
                {
                    Debug.Log("Update Score Fail");
                }
            });
        }
    }

    public void OnLogOut()
    {
        (Social.Active as PlayGamesPlatform).SignOut();
    }

    public void OnNextScene()
    {
        // LoadLevel takes build indices, so 1 and 3 must match the scene order in the build
        // settings.
        Application.LoadLevel(1);
    }

    public void OnNotificationScene()
    {
        Application.LoadLevel(3);
    }
}
