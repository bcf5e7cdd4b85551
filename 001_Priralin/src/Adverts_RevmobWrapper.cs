/*
 * Starts RevMob with a table of per-platform app ids, taking the Android id from the Amazon or
 * Google Play key depending on the store. It then forwards show calls. Until Init has run, revmob
 * is null and both show methods do nothing; the location argument is not passed on.
 */
using UnityEngine;

class Adverts_RevmobWrapper
{
	/// <summary>
	/// Keys are "Android" and "IOS", and the table is handed to RevMob.Start.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, string> appIds;
	static RevMob revmob = null;

    public static void Init(Priralin.ConfigFileContents advertConfig)
    {
		appIds = new System.Collections.Generic.Dictionary<string, string>();
		if (Middleware.GetAppStore() == AppStore.Amazon) {
			appIds["Android"] = advertConfig.GetString("revmob_amazon");
		}
		else {
			appIds["Android"] = advertConfig.GetString("revmob_googleplay");
		}
		appIds["IOS"] = advertConfig.GetString("revmob_ios");

		// Init object
		revmob = RevMob.Start(appIds);
    }

    public static void ShowFullscreen(string location)
    {
		if (revmob != null){
			revmob.ShowFullscreen ();
		}
    }

    public static void ShowInterstitial(string location)
    {
		if (revmob != null) {
			revmob.ShowPopup();
		}
    }
}
