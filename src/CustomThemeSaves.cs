using JsonFx.Json;

/// <summary>
/// A theme's own saved data: read from the save's key-value collection when the theme loads (new
/// when there is none) and written back after each spin and when the theme unloads, so the data
/// goes with the game's next save.
/// </summary>
public class CustomThemeSaves<T> : CustomMechanics where T : new()
{
    public T _data;

    string _key;

    protected override void Init()
    {
        _key = "ThemeSaves_" + SlotMachine.instance._themeId;
        string json;
        GenericKeyValueCollection values = _brain.GetGenericKeyValueCollection();
        _data = values._values.TryGetValue(_key, out json) ? JsonReader.Deserialize<T>(json) : new T();
        SlotMachine.instance.OnEndOfSpinSequenceDone += Save;
    }

    public override void Unload()
    {
        SlotMachine.instance.OnEndOfSpinSequenceDone -= Save;
        Save();
    }

    void Save()
    {
        _brain.GetGenericKeyValueCollection().Set(_key, JsonWriter.Serialize(_data));
    }
}
