/*
 * Holds the app store and config chosen at start-up and passes them to Adverts and Analytics. It
 * forwards per-frame updates, pause, resume and shutdown to the subsystems, and routes log output
 * through a single on/off flag. Init must run before GetAppStore or GetConfig, which log an error
 * when called before that.
 */
using UnityEngine;
using Priralin;


public class Middleware
{
    public static bool logging = true;
	private static ConfigFileContents sConfig;
	private static AppStore sStore;


	/// <summary>
	/// Parses the named text resource into config, then hands off to the other overload.
	/// </summary>
	public static void Init (string configFilePath, AppStore appStore) {

		ConfigFileContents config = Priralin.ConfigFileParser.ParseTextResource(configFilePath, null);

		Init(config, appStore);
	}

	public static void Init (ConfigFileContents config, AppStore appStore) {

		// A mismatched store is logged and replaced: iOS is forced to iTunes, and Android accepts
		// Amazon or GooglePlay but otherwise uses GooglePlay.
		if (Application.platform == RuntimePlatform.IPhonePlayer && appStore != AppStore.iTunes) {
			LogError("Invalid store for iOS platform");
			appStore = AppStore.iTunes;
		}

		if (Application.platform == RuntimePlatform.Android && appStore != AppStore.Amazon && appStore != AppStore.GooglePlay) {
			LogError("Invalid store for Android platform. Defaulting to google play.");
			appStore = AppStore.GooglePlay;
		}

		// An NA store or a null config is only logged. It is still stored and passed to Adverts
		// and Analytics.
		if (appStore == AppStore.NA) {
			LogError("Invalid middleware appStore");
		}

		if (config == null) {
			LogError("Invalid middleware config");
		}

		sStore = appStore;
		sConfig = config;

		Adverts.Init(config);
		Analytics.Init(config, appStore);
	}


	public static AppStore GetAppStore() {
		if (sStore == AppStore.NA) {
			LogError("Middleware was not initialised.");
		}

		return sStore;
	}

	public static ConfigFileContents GetConfig() {
		if (sConfig == null) {
			LogError("Middleware was not initialised!");
		}
		return sConfig;
	}

	/// <summary>
	/// Each frame, queued messages are dispatched first, then adverts update, then in-app
	/// purchases.
	/// </summary>
	public static void Update() {
		Messaging.Update();
		Adverts.Update();
		InAppPurchaseManager.Get().Update();

	}

	public static void OnPause() {
		InAppPurchaseManager.Get().Pause();
	}

	public static void OnResume() {
		InAppPurchaseManager.Get().Resume();
	}

	public static void Shutdown() {
		Analytics.Shutdown();
	}
	
    /// <summary>
    /// When logging is false, all three helpers print nothing; Messaging.Update calls Debug
    /// directly and is not affected by this flag.
    /// </summary>
    public static void Log(string s)
	{
        if (logging)
		{
			Debug.Log(s);
		}
	}
	
    public static void LogError(string s)
	{
        if (logging)
		{
			Debug.LogError(s);
		}
	}
	
    public static void LogWarning(string s)
	{
        if (logging)
		{
			Debug.LogWarning(s);
		}
	}
}
