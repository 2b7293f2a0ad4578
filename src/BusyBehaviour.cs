/// <summary>
/// What a window request does when another window is busy on screen.
/// </summary>
public enum BusyBehaviour
{
	Queue,
}
