// Stand-in for the ConsoliAds ad network: not rebuilt; it keeps whether the banner shows and logs what was asked.
using UnityEngine;

public class ConsoliAds : MonoBehaviour
{
    static ConsoliAds instance;

    public bool hideAds;
    bool bannerShowing = true;

    // Made on first use, kept across loads; EngineHost.Reset destroys it and the next use makes a fresh one.
    public static ConsoliAds Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("ConsoliAds");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ConsoliAds>();
            }
            return instance;
        }
    }

    public void HideBanner()
    {
        bannerShowing = false;
        Debug.Log("ConsoliAds: HideBanner, banner showing: " + bannerShowing);
    }
}
