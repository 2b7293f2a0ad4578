/// <summary>
/// The screen the UiManager is on.
/// </summary>
public enum UiState
{
	FrontScreen,
	Lobby,
	SlotMachine
}
