/// <summary>
/// Abstract fullscreen ad contract: subclasses implement showing, load checking and releasing.
/// </summary>
public abstract class Fullscreen
{
	public abstract void Show ();
	public abstract bool IsAdLoaded();
	public abstract void Release();
}
