/// <summary>
/// Abstract banner contract: subclasses implement showing, hiding and deactivating the banner.
/// </summary>
public abstract class Banner
{
	public abstract void Show();
	public abstract void Hide();
	public abstract void Deactivate();
}
