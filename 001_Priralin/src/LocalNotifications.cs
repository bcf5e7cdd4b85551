/*
 * Schedules and cancels local notifications by calling native functions linked into the iOS
 * player. Each public method checks Application.platform on every call. On Android it only logs a
 * warning, and on any other platform it logs the call and its arguments.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class LocalNotifications {

	#region "Native iOS Code"

	/// <summary>
	/// "__Internal" binds to functions statically linked into the iOS player binary, so these must
	/// only be called when running on iOS.
	/// </summary>
	[DllImport("__Internal")]
	public static extern bool _ScheduleLocalNotification (int Year, int Month, int Day, int Hour, int Minute, string message, int notificationId);

	[DllImport("__Internal")]
	public static extern int _CancelAllNotifications();

	[DllImport("__Internal")]
	public static extern int _CancelNotificationsWithId(int notificationId);

	#endregion

	/// <summary>
	/// Only year, month, day, hour and minute are passed, so seconds are dropped. The native result
	/// is not used, and every path returns true.
	/// </summary>
	public static bool Schedule(DateTime when, string message, int notificationId = -1)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS Version
			_ScheduleLocalNotification(when.Year, when.Month, when.Day, when.Hour, when.Minute, message, notificationId);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Middleware.LogWarning("Local notification support not implemented.");
		}
		else
		{
			// Other platform
			Middleware.Log("LocalNotifications.Schedule(" + when + ", " + message + ", " + notificationId + ")");
		}
		
		return true;
	}

	/// <summary>
	/// Returns the native function's result on iOS and 0 on every other platform.
	/// </summary>
	public static int CancelAll()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS Version
			return _CancelAllNotifications();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Middleware.LogWarning("Local notification support not implemented.");
		}
		else
		{
			// Other platform
			Middleware.Log("LocalNotifications.CancelAll()");
		}
		return 0;
	}

	/// <summary>
	/// Returns the native result on iOS and 0 elsewhere. The id is the same one given to Schedule,
	/// where -1 is the default.
	/// </summary>
	public static int CancelNotificationsWithId(int notificationId)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS Version
			return _CancelNotificationsWithId(notificationId);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Middleware.LogWarning("Local notification support not implemented.");
		}
		else
		{
			// Other platform
			Middleware.Log("LocalNotifications.CancelNotificationsWithId(" + notificationId + ")");
		}
		return 0;
	}


}
