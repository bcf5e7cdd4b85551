/*
 * Emulates the Facebook session and request dialog where no native plugin is used. Login is a
 * PlayerPrefs flag that survives restarts. SendRequest posts a random fake dialog-completion URL
 * through the editor messaging plugin to Priralin.Facebook.DialogCompleteWithUrl.
 */
using UnityEngine;

public class FacebookPlugin_Editor : Priralin.FacebookPlugin
{
	private bool sessionOpen;

	private static string prefsKey = "Priralin.FacebookPlugin_Editor.WasSessionOpen";

	public FacebookPlugin_Editor()
	{
	}

	public void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI)
	{
		Debug.Log("OpenActiveSessionWithReadPermissions("+permissions+", "+showLoginUI+")");

		// A stored flag opens the session even without showLoginUI. Otherwise the session opens,
		// and the flag is stored, only when showLoginUI is true. The permissions are only logged.
		if (PlayerPrefs.GetInt(prefsKey, 0) == 1)
		{
			sessionOpen = true;
			return;
		}

		if (showLoginUI)
		{
			PlayerPrefs.SetInt(prefsKey, 1);
			sessionOpen = true;
		}
	}

	public void CloseSession()
	{
		PlayerPrefs.SetInt(prefsKey, 0);
		sessionOpen = false;
	}

	public bool IsSessionOpen()
	{
		return sessionOpen;
	}

	public void SendRequest(string message, string friendList)
	{
		Debug.Log("SendRequest("+message+", "+friendList);

		if (!sessionOpen)
		{
			Debug.Log("(session is closed, nothing done)");
			return;
		}

		MessagingPlugin_Editor plugin = Messaging.plugin as MessagingPlugin_Editor;
		if (plugin != null)
		{
			string target = "Priralin.Facebook.DialogCompleteWithUrl";

			// Random.Range with ints excludes the upper bound, so this picks one of the cases 0 to
			// 4. The fixed ids repeat across calls, while ids drawn from 1073741823 up to
			// int.MaxValue are almost always new, which exercises the repeat filtering in
			// DialogCompleteWithUrl.
			int scenario = Random.Range(0, 5);
			switch (scenario)
			{
				case 0:
					Debug.Log("Emulating three of the same users");
					plugin.AddMessage(target, "fbconnect://success?request=100000000000001&to%5B0%5D=100000000000011&to%5B1%5D=100000000000012&to%5B2%5D=100000000000013");
					break;
				case 1:
					Debug.Log("Emulating no users selected");
					plugin.AddMessage(target, "fbconnect://success");
					break;
				case 2:
					Debug.Log("Emulating one new user");
					plugin.AddMessage(target, "fbconnect://success?request=100000000000001&to%5B0%5D="+Random.Range(1073741823, int.MaxValue));
					break;
				case 3:
					Debug.Log("Emulating one of the same user");
					plugin.AddMessage(target, "fbconnect://success?request=100000000000001&to%5B0%5D=100000000000011");
					break;
				case 4:
					Debug.Log("Emulating four new users");
					string url = "fbconnect://success?request=100000000000001";
					for (int i=0; i<4; i++)
					{
						url = url+"&to%5B"+i+"%5D="+Random.Range(1073741823, int.MaxValue);
					}
					plugin.AddMessage(target, url);
					break;
			}
		}
	}
}
