/*
 * Reports whether music is playing by asking native code on iOS. Every other platform gets false.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PlatformSpecificUtils
{
    #region "Native Objective C calls for iOS"
    
    [DllImport ("__Internal")]
    public static extern bool _IsMusicPlaying();

    #endregion
    
    public static bool IsMusicPlaying()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The native call is made only on iOS, where the "__Internal" function is linked into
            // the player.
            return _IsMusicPlaying();
        }
        
        return false;
    }
}
