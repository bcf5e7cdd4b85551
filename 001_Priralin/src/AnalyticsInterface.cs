/// <summary>
/// One analytics back end per platform; Analytics picks the implementation.
/// </summary>
public interface AnalyticsInterface
{
	void Init(string apiKey);
	void LogEvent(string eventName);
	void SetUserId(string userId);
	void Shutdown();
}
