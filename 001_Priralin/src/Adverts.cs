/*
 * Picks one of two ad networks at random, in proportion to per-provider weights, and passes each
 * show request to that network's wrapper. Weights start at 0.5 each. Init overrides them with
 * config values and then with values saved in PlayerPrefs by earlier runs. If the config holds an
 * ads-config URL, Init also starts a download. Update must then be called every frame: once the
 * download finishes, it stores any returned weights in PlayerPrefs and reloads them, so the new
 * split applies for the rest of this run and in later runs. More-apps requests always go to
 * Chartboost.
 */
using UnityEngine;

public class Adverts
{
    public enum Provider
    {
        ChartBoost,
        Revmob
    }


    /// <summary>
    /// Weights need not add up to 1. SelectProvider divides by their sum, so 2 and 2 behave the
    /// same as 0.5 and 0.5.
    /// </summary>
    static System.Collections.Generic.Dictionary<Provider, float> weights;
    /// <summary>
    /// Pending weight download. It is null when none was started or after Update has handled the
    /// result.
    /// </summary>
    static WWW www;

    static Adverts()
    {
        weights = new System.Collections.Generic.Dictionary<Provider, float>();
        www = null;
        weights[Provider.ChartBoost] = 0.5f;
        weights[Provider.Revmob] = 0.5f;
    }

    /// <summary>
    /// Called from Init, so weights stored by earlier runs apply at once, and from Update after a
    /// successful download.
    /// </summary>
    static void LoadPlayerPrefsWeights()
    {
        if (PlayerPrefs.HasKey("mw_chartboost_weight"))
        {
            weights[Provider.ChartBoost] = PlayerPrefs.GetFloat("mw_chartboost_weight");
            Debug.Log("New chartboost weight is " + weights[Provider.ChartBoost]);
        }
        if (PlayerPrefs.HasKey("mw_revmob_weight"))
        {
            weights[Provider.Revmob] = PlayerPrefs.GetFloat("mw_revmob_weight");
            Debug.Log("New revmob weight is " + weights[Provider.Revmob]);
        }
    }

    public static void Init(Priralin.ConfigFileContents config)
    {
        // ChartBoost iOS
        Adverts_ChartboostWrapper.Init_Chartboost_iOS(config.GetString("chartboost_ios_id"), config.GetString("chartboost_ios_signature"));
		
		// ChartBoost GooglePlay
		Adverts_ChartboostWrapper.Init_Chartboost_GooglePlay(config.GetString("chartboost_googleplay_id"), config.GetString("chartboost_googleplay_signature"));

		// ChartBoost Amazon
		Adverts_ChartboostWrapper.Init_Chartboost_Amazon(config.GetString("chartboost_amazon_id"), config.GetString("chartboost_amazon_signature"));
		
        // Revmob
        Adverts_RevmobWrapper.Init (config);
		
		// Weights
        float weight;
        // A missing or unparsable value leaves the current weight (0.5 by default) in place.
        if(config.ContainsKey("chartboost_weight") && float.TryParse(config.GetString("chartboost_weight"), out weight))
        {
            weights[Provider.ChartBoost] = weight;
        }
		
		if(config.ContainsKey("revmob_weight") && float.TryParse(config.GetString("revmob_weight"), out weight))
        {
            weights[Provider.Revmob] = weight;
        }
        // Runs after the config values, so weights saved from an earlier download take precedence
        // over the config file.
        LoadPlayerPrefsWeights();


        // Retrieve dynamic weights
        if (!config.ContainsKey("mw_adsconfig_url"))
            return;


        string id = "DEFAULT";
        if (config.ContainsKey("mw_appid"))
        {
            id = config.GetString("mw_appid");
        }

        // Send away random parameter so that we don't hit cache
        string rRand = Random.value.ToString();
        // Gives a URL of the form base?appid=ID&r=RANDOM. The appid is "DEFAULT" when mw_appid is
        // absent.
        www = new WWW(config.GetString("mw_adsconfig_url") + "?appid=" + id + "&r=" + rRand);
    }

    // Set weight for specific provider
    public static void SetProviderWeight(Provider provider, float weight)
    {
        weights[provider] = weight;
    }






    // Randomly selects provider based on weighting
    private static Provider SelectProvider()
    {
        float totalWeights = 0f;

        // Sum weights
        foreach(System.Collections.Generic.KeyValuePair<Provider, float> kvpair in weights)
        {
            totalWeights += kvpair.Value;
        }


        // Randomly figure out which one we're using
        Provider provider;

        float value = Random.value; 
        // Example: ChartBoost 3 and Revmob 1 give a total of 4 and a threshold of 0.75, so
        // Random.value up to 0.75 picks ChartBoost. If both weights are 0, the threshold is 0/0
        // (NaN), the comparison is false and Revmob is always chosen.
        if (value <= (weights[Provider.ChartBoost] / totalWeights))
        {
            provider = Provider.ChartBoost;
        }
        else
        {
            provider = Provider.Revmob;
        }

        return provider;
    }



    public static void ShowFullscreen(string location)
    {
        Provider provider = SelectProvider();
        if (provider == Provider.ChartBoost)
        {
            Adverts_ChartboostWrapper.ShowFullscreen(location);
        }
        else if (provider == Provider.Revmob)
        {
            Adverts_RevmobWrapper.ShowFullscreen(location);
        }
        else
        {
            Debug.LogError("Unhandled provider.");
        }

    }

    public static void ShowInterstitial(string location)
    {
        Provider provider = SelectProvider();
        if (provider == Provider.ChartBoost)
        {
            Adverts_ChartboostWrapper.ShowInterstitial(location);
        }
        else if (provider == Provider.Revmob)
        {
            Adverts_RevmobWrapper.ShowInterstitial(location);
        }
        else
        {
            Debug.LogError("Unhandled provider.");
        }
    }

    public static void CacheMoreApps()
    {
        Adverts_ChartboostWrapper.CacheMoreApps();
    }


    public static void ShowMoreApps()
    {
        Adverts_ChartboostWrapper.ShowMoreApps();
    }




    // Called every frame so that it can process async results
    public static void Update()
    {
        // Returns while no download exists or it is still in progress.
        if(www == null || !www.isDone)
            return;

        // Set weighting
        if (www.error == null)
        {
            // The response uses the same key/value format as config files, with the keys "revmob"
            // and "chartboost".
            Priralin.ConfigFileContents cfg = Priralin.ConfigFileParser.ParseString(www.text);
            
            float weight;
            if (cfg.ContainsKey("revmob") && float.TryParse(cfg.GetString("revmob"), out weight))
            {
                PlayerPrefs.SetFloat("mw_revmob_weight", weight);
            }
            if (cfg.ContainsKey("chartboost") && float.TryParse(cfg.GetString("chartboost"), out weight))
            {
                PlayerPrefs.SetFloat("mw_chartboost_weight", weight);
            }
            
            // Values reach the live weights only through PlayerPrefs. On a failed download,
            // nothing is stored and the current weights stay as they are.
            LoadPlayerPrefsWeights();
        }
        else
        {
            Debug.LogWarning(www.error);
        }

        // Finally cancel this reference in memory
        www = null;
    }
}
