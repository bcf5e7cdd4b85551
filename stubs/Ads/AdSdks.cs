// Stand-ins for two advert SDKs, RevMob and Chartboost's Android plugin. No advert service is
// reached: each call only logs what it was asked to do.
using System.Collections.Generic;
using UnityEngine;

public class RevMob
{
    public static RevMob Start(Dictionary<string, string> appIds)
    {
        Debug.Log("RevMob.Start(" + string.Join(", ", appIds) + ")");
        return new RevMob();
    }

    public void ShowFullscreen() => Debug.Log("RevMob.ShowFullscreen()");

    public void ShowPopup() => Debug.Log("RevMob.ShowPopup()");
}

public static class ChartBoostAndroid
{
    public static void init(string appId, string appSignature) => Debug.Log("ChartBoostAndroid.init(" + appId + ")");
    public static void showInterstitial(string location) => Debug.Log("ChartBoostAndroid.showInterstitial(" + location + ")");
    public static void cacheMoreApps() => Debug.Log("ChartBoostAndroid.cacheMoreApps()");
    public static void showMoreApps() => Debug.Log("ChartBoostAndroid.showMoreApps()");
}
