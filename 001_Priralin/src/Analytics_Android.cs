/*
 * Android Flurry backend. It builds a Java plugin object from the current Unity activity and
 * forwards each interface call to it by method name. Every call is skipped if the plugin object is
 * null.
 */
using UnityEngine;

public class Analytics_Android : AnalyticsInterface
{
    AndroidJavaObject m_Plugin;


    public Analytics_Android()
    {
        Debug.Log("Creating Unity->Java Flurry interface");
        AndroidJavaClass players = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The plugin's constructor takes the running activity, read from UnityPlayer's static
        // currentActivity field.
        AndroidJavaObject activity = players.GetStatic<AndroidJavaObject>("currentActivity");
        m_Plugin = new AndroidJavaObject("com.priralin.flurry.FlurryPlugin", activity);
        if(m_Plugin != null)
        {
            Debug.Log("Flurry plugin created successfully.");
        }
    }




    public void Init(string apiKey)
    {
        if(m_Plugin != null)
        {
            // The method name string must match a method on the Java plugin; Call invokes it with
            // the given arguments.
            m_Plugin.Call("Init", apiKey);
        }
    }


    public void LogEvent(string eventName)
    {
        if(m_Plugin != null)
        {
            m_Plugin.Call ("LogEvent", eventName);
        }
    }


    public void SetUserId(string userId)
    {
        if(m_Plugin != null)
        {
            m_Plugin.Call ("SetUserId", userId);
        }
    }


    public void Shutdown()
    {
        if(m_Plugin != null)
        {
            m_Plugin.Call("Shutdown");
        }
    }
    
    
}
