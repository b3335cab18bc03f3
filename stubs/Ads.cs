// Stand-ins for the AdMob (Android) and AdColony SDKs: they show nothing and log what they are asked.
using UnityEngine;

public static class AdMobAndroid
{
    static bool interstitialReady;

    public static void init(string publisherId) { Debug.Log("AdMob init " + publisherId); }

    public static void requestInterstital(string unitId)
    {
        Debug.Log("AdMob interstitial requested " + unitId);
        interstitialReady = true;
    }

    public static bool isInterstitalReady() => interstitialReady;

    public static void displayInterstital()
    {
        Debug.Log("AdMob interstitial displayed");
        interstitialReady = false;
    }

    public static void hideBanner(bool hide) { Debug.Log("AdMob banner hidden " + hide); }
    public static void refreshAd() { Debug.Log("AdMob ad refreshed"); }
}

public static class AdColony
{
    /// <summary>
    /// Always true here; the AdColony SDK reports whether a video is ready for the zone.
    /// </summary>
    public static bool IsVideoAvailable(string zoneId) => true;
    public static void ShowVideoAd(string zoneId) { Debug.Log("AdColony video shown " + zoneId); }
}
