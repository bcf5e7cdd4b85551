/*
 * Static front for Facebook login and friend requests. The static constructor picks the native iOS
 * plugin on iOS and the emulating editor plugin everywhere else, including Android, and the other
 * calls forward to it. DialogCompleteWithUrl takes the URL reported when the request dialog
 * finishes and passes it to a listener. It also extracts recipient ids not recommended before and
 * remembers them in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Priralin
{
public static class Facebook 
{
	public static MessagingDelegate dialogCompleteWithUrlDelegate;
	public delegate void MessagingDelegate(string message);
	
	public static FriendsRecommendedDelegate newFriendsRecommendedDelegate;
	public delegate void FriendsRecommendedDelegate(string[] friends);

	private static FacebookPlugin _plugin;
	
	static Facebook()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Middleware.LogError("Facebook plugin not yet implemented on Android");
			_plugin = new FacebookPlugin_Editor();
		}
		else
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			_plugin = new FacebookPlugin_iOS();
		else
			_plugin = new FacebookPlugin_Editor();
	}
	
	public static void OpenActiveSessionWithReadPermissions(string permissions = null, bool showLoginUI = false)
	{
		_plugin.OpenActiveSessionWithReadPermissions(permissions, showLoginUI);
	}
	
	public static void CloseSession()
	{
		_plugin.CloseSession();		
	}
	
	public static bool IsSessionOpen()
	{
		return _plugin.IsSessionOpen();
	}
	
	public static void SendRequest(string message, string friendList = null)
	{
		_plugin.SendRequest(message, friendList);
	}
	
	public static void DialogCompleteWithUrl(string url)
	{
		if (dialogCompleteWithUrlDelegate != null)
			dialogCompleteWithUrlDelegate(url);
		
		if (newFriendsRecommendedDelegate != null)
		{
			if (url != null)
			{
				List<string> recommendedUsers = new List<string>();

				string[] fragments = url.Split('=');
				for (int i=2; fragments != null && fragments.Length>2 && i<fragments.Length; i+=1)
				{
					string val = fragments[i];
					
					int idx = val.IndexOf('&');
					if (idx != -1)
					{
						val = val.Substring(0, idx);
					}

					bool add = true;
					for (int j=0; PlayerPrefs.HasKey("FGC_Facebook_Recommended_Friend_"+j); j++)
					{
						string other = PlayerPrefs.GetString("FGC_Facebook_Recommended_Friend_"+j, string.Empty);
						if (other == val)
						{
							Debug.Log("Already recommended user: "+val);
							add = false;
							break;
						}
					}

					if (add)
					{
						recommendedUsers.Add(val);
					}
				}
				
				
				// Stored ids use keys numbered from 0 without gaps, and new ones are added after
				// the last.
				int offset = 0;
				for (; PlayerPrefs.HasKey("FGC_Facebook_Recommended_Friend_"+offset); offset++){}
				
				for (int i=0; i<recommendedUsers.Count; i++)
				{
					PlayerPrefs.SetString("FGC_Facebook_Recommended_Friend_"+(offset+i), recommendedUsers[i]);
				}

				newFriendsRecommendedDelegate(recommendedUsers.ToArray());
			}
		}
	}
}

}
