/// <summary>
/// The game's constants; Brain holds the instance made at start.
/// </summary>
public class GameConsts
{
}
