/// <summary>
/// Theme save data holding one flag for whether the tutorial was shown.
/// </summary>
[System.Serializable]
public class UESavesData
{
    public bool _tutorialShown;

    public UESavesData()
    {

    }
}

public class UEThemeSaves : CustomThemeSaves<UESavesData> { }
