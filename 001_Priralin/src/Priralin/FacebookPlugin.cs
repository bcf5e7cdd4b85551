namespace Priralin
{
/// <summary>
/// The platform side of Facebook: session handling and app requests.
/// </summary>
public interface FacebookPlugin
{
	void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI);
	void CloseSession();
	bool IsSessionOpen();
	void SendRequest(string message, string friendList);
}

}
