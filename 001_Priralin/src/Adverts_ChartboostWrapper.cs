/*
 * Sends Chartboost calls to the right backend for the running platform. On iOS it calls native
 * functions linked into the app; on Android it calls ChartBoostAndroid; anywhere else it only logs
 * the call. Initialisation has three entry points: iOS is chosen by runtime platform, while Google
 * Play and Amazon are chosen by Middleware.GetAppStore(). The two store paths call the same
 * Android init, each with its own credentials.
 */
using UnityEngine;
using System.Runtime.InteropServices;

class Adverts_ChartboostWrapper
{
    /// <summary>
    /// "__Internal" binds to symbols compiled into the iOS player itself, so these externs are only
    /// called when the platform is IPhonePlayer.
    /// </summary>
    [DllImport ("__Internal")]
	public static extern void _ChartBoostInit(string appId, string appSignature);    
		
	[DllImport ("__Internal")]
	public static extern void _ChartBoostShowInterstitial(string location);

    [DllImport ("__Internal")]
    public static extern void _ChartBoostCacheMoreApps();

    [DllImport ("__Internal")]
    public static extern void _ChartBoostShowMoreApps();


    public static void Init_Chartboost_iOS(string appId, string appSignature)
    {
        // Only on iOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ChartBoostInit(appId, appSignature);
        }
    }

    public static void Init_Chartboost_GooglePlay(string appId, string appSignature)
    {
		// The store check does not check the platform, so the Android init runs whenever the store
		// value matches.
		if (Middleware.GetAppStore() == AppStore.GooglePlay) {
			// Only on Android
			ChartBoostAndroid.init(appId, appSignature);
		}
    }
		
	public static void Init_Chartboost_Amazon(string appId, string appSignature)
	{
		if (Middleware.GetAppStore() == AppStore.Amazon) {
			// Only on Android
			ChartBoostAndroid.init(appId, appSignature);
		}
	}

    public static void ShowInterstitial(string location)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ChartBoostShowInterstitial(location);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            ChartBoostAndroid.showInterstitial(location);
        }
        else
        {
            // Editor and other platforms only record the requested location.
            Middleware.Log("ChartBoost.ShowAdvert(\"" + location + "\")");
        }
    }

    // For now, showinterstitial == showfullscreen
    public static void ShowFullscreen(string location)
    {
        // Fullscreen and interstitial requests show the same Chartboost ad.
        ShowInterstitial(location);
    }


    public static void CacheMoreApps()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ChartBoostCacheMoreApps();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            ChartBoostAndroid.cacheMoreApps();
        }
        else
        {
            Debug.Log("ChartBoost.CacheMoreApps()");
        }
    }


    public static void ShowMoreApps()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ChartBoostShowMoreApps();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            ChartBoostAndroid.showMoreApps();
        }
        else
        {
            Debug.Log("ChartBoost.ShowMoreApps()");
        }
    }
}
