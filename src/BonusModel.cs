/// <summary>
/// The timed bonus's state.
/// </summary>
public class BonusModel
{
}
