/*
 * Wraps the AdMobAndroid plugin in one lazily created shared instance. The first read of Instance
 * runs the constructor, which initialises the plugin and requests an interstitial ad. The other
 * methods pass banner visibility, refresh and interstitial calls straight to the plugin.
 */
using UnityEngine;

public class AdMobSelector
{
    private static AdMobSelector inst = null;


    public AdMobSelector()
    {
        StartAndroid();
    }


    public static AdMobSelector Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new AdMobSelector();
            }

            return inst;
        }
    }

    #region Android

    private static void StartAndroid()
    {
        AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
        AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
    }

    #endregion

   

    #region iOs

    private void StartIOs()
    {

    }

    #endregion

    public void Hide()
    {
        AdMobAndroid.hideBanner(true);
    }

    public void Show()
    {

        AdMobAndroid.hideBanner(false);
    }

    public void ShowInterstitial()
    {

        // The ad is displayed only when the plugin reports one loaded. Otherwise nothing happens,
        // and isAvailable lets callers check beforehand.
        if (AdMobAndroid.isInterstitalReady())
        {
            AdMobAndroid.displayInterstital();
        }
    }

    public void RefreshAd()
    {
        AdMobAndroid.refreshAd();
    }


    public bool isAvailable()
    {
        return AdMobAndroid.isInterstitalReady();
    }
}
