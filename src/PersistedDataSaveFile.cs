/// <summary>
/// Base for save files: subclasses supply a guid and save info.
/// </summary>
public abstract class PersistedDataSaveFile : ValidatingMessage
{
    public abstract string GetGuid();
    public abstract string GetSaveInfo();

    protected PersistedDataSaveFile()
    {
    }
}
