/*
 * Static front end to one analytics backend, chosen by platform on first use and kept for the rest
 * of the process. Init picks a Flurry key by store and platform. It then assigns or clears a
 * persistent A/B test group, creates a stored user id if none exists, and initialises the backend
 * last. LogEvent adds the test-group suffix to every event name, so the same event is reported
 * separately for each group.
 */
using UnityEngine;


public class Analytics
{
    static AnalyticsInterface _analytics = null;
    /// <summary>
    /// Lazily created. iOS and Android get their native backends, and every other platform,
    /// including the editor, gets the logging-only Analytics_Editor.
    /// </summary>
    static AnalyticsInterface GetAnalytics()
    {
        if(_analytics == null)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _analytics = new Analytics_iOS();
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                _analytics = new Analytics_Android();
            }
            else
            {
                _analytics = new Analytics_Editor();
            }
        }

        return _analytics;
    }




    public static void Init(Priralin.ConfigFileContents config, AppStore store)
    {
        // Only logs; execution carries on.
        if(config == null)
            Debug.LogError("config is null");

        AnalyticsInterface cInterface = GetAnalytics();

        // On platforms other than iOS or Android, the key stays null and no warning is given.
        string key = null;
        if(store == AppStore.GooglePlay && Application.platform == RuntimePlatform.Android)
        {
            key = config.GetString("flurry_googleplay");
        }
        else if(store == AppStore.Amazon && Application.platform == RuntimePlatform.Android)
        {
            key = config.GetString("flurry_amazon");
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            key = config.GetString("flurry_ios");
        }

        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if(key == null)
            {
                Debug.LogWarning("Analytics key not configured properly.");
            }
        }


        // AB test:
        // If config has ab_test_enable == "true", pick a random test group once and store it,
        // otherwise clear any stored test group
        if (config.ContainsKey("ab_test_enable") && config.GetString("ab_test_enable") == "true")
        {
            // The group is drawn only once and then kept in PlayerPrefs. Random.value above 0.5
            // gives "_A", otherwise "_B", which splits users roughly in half.
            if (!PlayerPrefs.HasKey("ZALLAFEN_Analytics_ABTestGroup"))
            {
                if (Random.value > 0.5f)
                {
                    PlayerPrefs.SetString("ZALLAFEN_Analytics_ABTestGroup", "_A");
                }
                else
                {
                    PlayerPrefs.SetString("ZALLAFEN_Analytics_ABTestGroup", "_B");
                }

            }
        }
        else
        {
            // Turning the test off removes the group, so GetTestGroup returns "" and event names
            // go out unchanged.
            PlayerPrefs.DeleteKey("ZALLAFEN_Analytics_ABTestGroup");
        }








        // Create randomized USER ID if it doesn't currently exist
        string uid = GetUserId();
        // A new id is made only when none is stored. It hashes local time, a random int and the
        // device model into a non-negative number, for example "user_184467".
        if (uid == null)
        {
            string today = System.DateTime.Now.ToLocalTime().ToString();
            string randomNum = Random.Range(0, int.MaxValue).ToString();
            string deviceName = SystemInfo.deviceModel;
            int i = Mathf.Abs((today + randomNum + deviceName).GetHashCode());
            string a = "user_"+i;
            Debug.Log(a);
            // Stores the id and forwards it to the backend, which happens before the backend's
            // Init call.
            SetUserId(a);
        }
        
        
        // Runs after the user id is set, with a null key off-device.
        cInterface.Init(key);
    }
    
    
    public static string GetTestGroup()
    {
        // Returns "" when A/B testing is off or no group was drawn.
        return PlayerPrefs.GetString("ZALLAFEN_Analytics_ABTestGroup", string.Empty);
    }
    
    
    public static void LogEvent(string eventName)
    {
        AnalyticsInterface cInterface = GetAnalytics();
        if(cInterface != null)
        {
            // For example, "LevelStart" is logged as "LevelStart_A" for users in group A.
            cInterface.LogEvent(eventName + GetTestGroup());
        }
    }
    
    
    public static void SetUserId(string userId)
    {
        // Kept in PlayerPrefs so that later runs reuse the same id.
        PlayerPrefs.SetString("AnalyticsUserId", userId);
        
        AnalyticsInterface cInterface = GetAnalytics();
        if(cInterface != null)
        {
            cInterface.SetUserId(userId);
        }
    }
    
    
    public static string GetUserId()
    {
        if (PlayerPrefs.HasKey("AnalyticsUserId"))
        {
            return PlayerPrefs.GetString("AnalyticsUserId");
        }
        else
        {
            return null;
        }
    }
    
    
    public static void Shutdown()
    {
        AnalyticsInterface cInterface = GetAnalytics();
        if(cInterface != null)
        {
            cInterface.Shutdown();
        }
    }

}
