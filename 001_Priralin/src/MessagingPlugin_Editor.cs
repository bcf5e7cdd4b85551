/*
 * Implements MessagingPlugin as an in-memory first-in-first-out queue for platforms without native
 * messaging. AddMessage appends entries, the getters read the head entry, and NextMessage removes
 * it. On an empty queue the getters return null and NextMessage returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessagingPlugin_Editor : MessagingPlugin {

	private struct Message {
		public string method;
		public string message;

		public Message (string method, string message) {
			this.method = method;
			this.message = message;
		}
	}

	private List<Message> messages = new List<Message>();


	/// <summary>
	/// An entry with a null or empty method name is dropped without notice; the message text may be
	/// null.
	/// </summary>
	public void AddMessage(string method, string message) {
		if (method != null && method.Length > 0) {
			messages.Add(new Message(method, message));
		}
	}

	public bool HasPendingMessages() {
		return (messages.Count > 0);
	}

	public bool NextMessage () {
		if (messages.Count > 0) {
			// Removing index 0 shifts every remaining entry down by one.
			messages.RemoveAt(0);
			return true;
		}
		return false;
	}

	public string GetPendingMethod () {
		if (messages.Count > 0) {
			return messages[0].method;
		}
		return null;
	}

	public string GetPendingMessage () {
		if (messages.Count > 0) {
			return messages[0].message;
		}
		return null;
	}
}
