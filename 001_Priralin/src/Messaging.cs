/*
 * Delivers queued messages from a platform plugin to static methods found by reflection. The
 * static constructor picks the plugin once. Update then drains the plugin's queue. Each entry
 * names a fully qualified "Class.Method", and its string payload becomes that method's single
 * argument.
 */
using System;
using UnityEngine;

public static class Messaging {

	private static MessagingPlugin _plugin;

	/// <summary>
	/// On Android the editor plugin is used, so messages arrive only when something calls its
	/// AddMessage.
	/// </summary>
	static Messaging() {
		if (Application.platform == RuntimePlatform.Android) {
			Middleware.LogError("Messaging plugin not yet implemented on Android");
			_plugin = new MessagingPlugin_Editor();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_plugin = new MessagingPlugin_iOS();
		} else {
			_plugin = new MessagingPlugin_Editor();
		}
	}


	public static MessagingPlugin plugin {
		get {
			return _plugin;
		}
	}

	/// <summary>
	/// Every path that skips a message calls NextMessage first; without that, the loop would keep
	/// reading the same bad head forever.
	/// </summary>
	public static void Update () {
		while(_plugin.HasPendingMessages()) {
			string method = _plugin.GetPendingMethod();
			if (method == null) {
				Debug.LogError("Received message has a null method name!");
				_plugin.NextMessage();
				continue;
			}

			// For example, "Game.Store.OnPurchase" splits into className "Game.Store" and
			// methodName "OnPurchase".
			int lastPeriod = method.LastIndexOf('.');
			if (lastPeriod == -1) {
				Debug.LogError("Invalid method: " + method);
				_plugin.NextMessage();
				continue;
			}
			string methodName = method.Substring(lastPeriod+1);
			string className = method.Substring(0, lastPeriod);
			
			// A trailing period ("Store.") leaves methodName empty, and a leading one
			// (".OnPurchase") leaves className empty.
			if (methodName == null || methodName.Length == 0 || className == null|| className.Length == 0) {
				Debug.LogError("Invalid method name.");
				_plugin.NextMessage();
				continue;			
			}

			// With a bare name, Type.GetType searches only the calling assembly and mscorlib. The
			// loop then retries with the name qualified by each loaded assembly.
			Type type = Type.GetType(className);
			if (type == null) {
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for(int i=0; assemblies != null && i < assemblies.Length; ++i) {
					string name = className + "," + assemblies[i].GetName();

					type = Type.GetType(name);
					if (type != null) {
						break;
					}
				}
			}

			if (type == null) {
				Debug.LogError("Invalid type: " + className);
				_plugin.NextMessage();
				continue;
			}

			// Only a public method taking exactly one string matches. Invoke gets a null target,
			// so the method must be static.
			var methodInfo = type.GetMethod(methodName, new Type[] {typeof(string)});
			if (methodInfo == null) {
				Debug.LogError("Invalid method: " + method);
				_plugin.NextMessage();
				continue;
			}

			string message = _plugin.GetPendingMessage();
			// If the invoked method throws, the exception leaves Update before NextMessage runs,
			// so that message stays at the head.
			methodInfo.Invoke(null, new object[] {message});			
			_plugin.NextMessage();
		}
	}
}
