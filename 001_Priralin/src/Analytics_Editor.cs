/*
 * Backend used away from devices: Init does nothing, and the other calls only write to the Unity
 * console so events can be checked in the editor.
 */
using UnityEngine;

public class Analytics_Editor : AnalyticsInterface
{
    #region AnalyticsInterface implementation
	public void Init (string apiKey)
	{
		
	}
	
	public void LogEvent (string eventName)
	{
		Debug.Log ("Analytics.LogEvent(" + eventName + ")");
	}
	
	public void SetUserId (string userId)
	{
		Debug.Log ("Analytics.SetUserId(" + userId + ")");
	}
	
	public void Shutdown ()
	{
		Debug.Log ("Analytics.Shutdown()");
	}
	#endregion
    
}
