// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform), a Social platform. Sign-in is not rebuilt:
// it always refuses (the callback gets false), so scores are never sent; it logs what was asked.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;    // kept as set; this stand-in always logs

        // Makes Play Games the active Social platform.
        public static void Activate()
        {
            Social.Active = new PlayGamesPlatform();
            Log("activated");
        }

        public ILocalUser localUser => this;
        public bool authenticated => false;

        public void Authenticate(Action<bool> callback)
        {
            Log("sign-in asked: refused");
            callback?.Invoke(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("score " + score + " for " + board + " asked: not signed in, not sent");
            callback?.Invoke(false);
        }

        public void ShowLeaderboardUI(string leaderboardId) { Log("leaderboard " + leaderboardId + " shown"); }

        public void SignOut() { Log("signed out"); }

        static void Log(string what) { UnityEngine.Debug.Log("PlayGames: " + what); }
    }
}
