/*
 * iOS Flurry backend that calls native functions compiled into the app. Each call is guarded by a
 * platform check, so it does nothing elsewhere. Shutdown is empty because there is no native
 * shutdown binding.
 */
using UnityEngine;
using System.Runtime.InteropServices;

class Analytics_iOS : AnalyticsInterface
{
    #region IOS_BINDINGS
    /// <summary>
    /// "__Internal" resolves against symbols in the iOS player binary, which is why every caller
    /// checks for IPhonePlayer first.
    /// </summary>
    [DllImport ("__Internal")]
    public static extern void _FlurryInit(string apiKey);

    [DllImport ("__Internal")]
    public static extern void _FlurryLogEvent(string eventName);
    
    [DllImport ("__Internal")]
    public static extern void _FlurrySetUserId(string userId);

    #endregion





    #region AnalyticsInterface implementation

    public void Init(string apiKey)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _FlurryInit(apiKey);
        }
    }
    
    
    public void LogEvent(string eventName)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _FlurryLogEvent(eventName);
        }
    }


    public void SetUserId(string userId)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _FlurrySetUserId(userId);
        }
    }


    public void Shutdown()
    {
    }


    #endregion









}
