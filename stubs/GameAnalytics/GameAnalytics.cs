// Stand-in for the GameAnalytics SDK: not rebuilt; it refuses events before Initialize and logs each event it takes.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        static GameObject session;  // alive while initialized; EngineHost.Reset destroys it, so a new world starts uninitialized

        public static void Initialize()
        {
            if (session == null)
            {
                session = new GameObject("~GameAnalytics");
                Object.DontDestroyOnLoad(session);
            }
            Debug.Log("GameAnalytics: initialized");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            if (session == null)
                Debug.Log("GameAnalytics: refused progression event " + progressionStatus + " " + progression01 + ": Initialize must come first");
            else
                Debug.Log("GameAnalytics: progression event " + progressionStatus + " " + progression01);
        }
    }
}
