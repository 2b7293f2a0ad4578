/// <summary>
/// A component that reads the game's settings.
/// </summary>
public interface IRequireGameSettings
{
    GameSettings _gameSettings { get; set; }
}
