/// <summary>
/// A component that works on the UI manager.
/// </summary>
public interface IRequireUiManager
{
    UiManager _uiManager { get; set; }
}
