/*
 * Implements MessagingPlugin by forwarding each call to native functions linked into the iOS
 * player. The native side holds the queue and its head. The getters read the head without
 * advancing it, and Messaging.Update calls NextMessage to move on.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class MessagingPlugin_iOS : MessagingPlugin {

	[DllImport ("__Internal")]
	public static extern bool _Messaging_HasPendingMessages();
	[DllImport ("__Internal")]
	public static extern bool _Messaging_NextMessage();
	[DllImport ("__Internal")]
	public static extern string _Messaging_PendingMessage_Function();
	[DllImport ("__Internal")]
	public static extern string _Messaging_PendingMessage_Message();

	
	public bool HasPendingMessages() {
		return _Messaging_HasPendingMessages();
	}

	public bool NextMessage () {
		return _Messaging_NextMessage();
	}

	public string GetPendingMethod () {
		return _Messaging_PendingMessage_Function();
	}

	public string GetPendingMessage () {
		return _Messaging_PendingMessage_Message();
	}
}
