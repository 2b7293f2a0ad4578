/// <summary>Names of the tournament files on the server, and of the players on its leaderboards.</summary>
public class TournamentDataManagerModel
{
    const string ICON_FOLDER = "tournament-icons";

    /// <summary>The theme's icon under the server's files/: tournament-icons/&lt;theme id, lower case&gt;.png.</summary>
    public static string IconFilenameForTheme(string themeId)
    {
        return string.Format("{0}/{1}.png", ICON_FOLDER, themeId.ToLower());
    }

    /// <summary>The name a player without one shows under: "Guest" and the first four characters of the guid.</summary>
    public static string GetGuestName(string guid)
    {
        if (string.IsNullOrEmpty(guid))
        {
            return "Guest";
        }
        return "Guest " + guid.Substring(0, System.Math.Min(4, guid.Length)).ToUpperInvariant();
    }
}
