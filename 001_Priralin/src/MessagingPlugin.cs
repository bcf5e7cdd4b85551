/// <summary>
/// A queue of messages from native code, each naming a static "Class.Method" and its string
/// argument. The pending method and message refer to the queue's head until NextMessage.
/// </summary>
public interface MessagingPlugin {
	bool HasPendingMessages();
	bool NextMessage();
	string GetPendingMethod();
	string GetPendingMessage();
}
