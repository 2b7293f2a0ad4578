/// <summary>Names of the tournament files on the server.</summary>
public class TournamentDataManagerModel
{
    const string ICON_FOLDER = "tournament-icons";

    /// <summary>The theme's icon under the server's files/: tournament-icons/&lt;theme id, lower case&gt;.png.</summary>
    public static string IconFilenameForTheme(string themeId)
    {
        return string.Format("{0}/{1}.png", ICON_FOLDER, themeId.ToLower());
    }
}
