/*
 * Sends GameAnalytics progression events across the app lifecycle. A start event follows
 * initialisation, a complete event is sent on pause and on quit, and a start event is sent on
 * resume.
 */
using UnityEngine;
using GameAnalyticsSDK;
using UnityEngine.Advertisements;

public class ReportAnalytics : MonoBehaviour
{
    bool isGamePause;
    // Start is called before the first frame update
    void Start()
    {
        GameAnalytics.Initialize();
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "GameStart");
        
    }

    private void OnApplicationPause(bool isPause)
    {
        if(isPause == true)
        {
            isGamePause = isPause;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "GamePaused");
        }
        else
        {
            // Only an unpause that follows a recorded pause is reported, so an unpause with no
            // earlier pause sends nothing.
            if (isGamePause == true)
            {
                isGamePause = isPause;
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "GameResume");
            }
            
        }
    }

    private void OnApplicationQuit()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "GameQuit");

    }
}
