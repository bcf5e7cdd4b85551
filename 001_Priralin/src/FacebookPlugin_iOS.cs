/*
 * Forwards each Priralin.FacebookPlugin call unchanged to a native function that "__Internal"
 * resolves from the iOS player binary itself, so it works only in an iOS build. Session state
 * lives on the native side, and no argument is checked or converted here.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class FacebookPlugin_iOS : Priralin.FacebookPlugin
{
	[DllImport("__Internal")]
	public static extern void _Facebook_OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI);

	[DllImport("__Internal")]
	public static extern void _Facebook_CloseSession();

	[DllImport("__Internal")]
	public static extern bool _Facebook_IsSessionOpen();

	[DllImport("__Internal")]
	public static extern void _Facebook_SendRequest(string message, string friendList);

	public FacebookPlugin_iOS()
	{
	}

	public void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI)
	{
		_Facebook_OpenActiveSessionWithReadPermissions(permissions, showLoginUI);
	}

	public void CloseSession()
	{
		_Facebook_CloseSession();
	}

	public bool IsSessionOpen()
	{
		return _Facebook_IsSessionOpen();
	}

	public void SendRequest(string message, string friendList)
	{
		_Facebook_SendRequest(message, friendList);
	}
}
