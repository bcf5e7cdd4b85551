/// <summary>
/// Holds one global debug switch, enableMap, which starts switched on.
/// </summary>
public class GameDebug
{
    public static bool enableMap = true;
}
