using System;

using UnityEngine;

using Priralin;

public class UpsellConfig
{
    private static ConfigFileContents config = null;
    private static WWW www = null;

    /// <summary>
    /// Time in seconds
    /// </summary>
    private static float upsellTimeA = 100f;
    private static float upsellTimeB = 100f;
    
    /// <summary>
    /// Each player is assigned to group 0 or 1 once, and the assignment is stored in PlayerPrefs so
    /// it stays the same across sessions.
    /// </summary>
    static UpsellConfig()
    {
        www = new WWW("http://config.example/content/config.txt");

        // A/B testing to check for faster upsell speed
        if (!PlayerPrefs.HasKey("ABTestUser"))
        {
            // Using 50/50
            PlayerPrefs.SetInt("ABTestUser", (UnityEngine.Random.value < 0.5f) ? 0 : 1);
        }
    }

    public static float GetTrialTime()
    {
        // Using A/B version?
        if (PlayerPrefs.GetInt("ABTestUser") == 1)
        {
            return upsellTimeB;
        }
        else
        {
            return upsellTimeA;
        }
    }

    /// <summary>
    /// Must be polled. The request is handled once, then www is set to null. Keys that are missing
    /// keep the previous times, and the 300 default is used only if a key is present but cannot be
    /// read.
    /// </summary>
    public static void Update()
    {
        if (www != null && www.isDone)
        {
            if (www.error == null)
            {
                config = Priralin.ConfigFileParser.ParseString(www.text);

                if (config != null)
                {
                    if (config.ContainsKey("timeout_A"))
                    {
                        // The value is truncated to whole seconds.
                        upsellTimeA = (int)config.GetInt("timeout_A", 300);
                    }
                    if (config.ContainsKey("timeout_B"))
                    {
                        upsellTimeB = (int)config.GetInt("timeout_B", 300);
                    }
                }

                Debug.Log("upsellTimeA=" + upsellTimeA);
                Debug.Log("upsellTimeB=" + upsellTimeB);
                
                Debug.Log("New upsell times A=" + upsellTimeA + " B=" + upsellTimeB);
            }
            else
            {
                Debug.LogWarning(www.error);
            }

            // www is one-shot and is now given non-null value from webplayer
            // setting to null means that we will not process the
            // www object any more times
            www = null;
        }
    }
}
