/// <summary>
/// Brain's holder for the dynamic tuning in play; nothing in the running game uses it yet.
/// </summary>
public class DynamicTuningManager
{
}
