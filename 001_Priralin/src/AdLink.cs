/// <summary>
/// Abstract ad link contract: subclasses implement opening, load checking and releasing.
/// </summary>
public abstract class AdLink
{
	public abstract void Open();
	public abstract bool IsAdLoaded();
	public abstract void Release();
}
