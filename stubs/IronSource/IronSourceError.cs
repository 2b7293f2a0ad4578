// Stand-in for the IronSource SDK for Unity's IronSourceError (the SDK is not part of this project).
public class IronSourceError
{
    readonly int _code;
    readonly string _description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        _code = errorCode;
        _description = errorDescription;
    }

    public int getCode()
    {
        return _code;
    }

    public int getErrorCode()
    {
        return _code;
    }

    public string getDescription()
    {
        return _description;
    }
}
