/// <summary>
/// Once the game has loaded, downloads in the background the bundle of every lobby theme that
/// comes from the server and is not on the device yet, in lobby order.
/// </summary>
public static class BackgroundThemeDownloader
{
    public static void Start()
    {
        foreach (SlotMachineLobbyConfig theme in GameSettings.instance.LobbyThemes)
        {
            if (theme._DlSlot && !DownloadManager.instance.IsThemeDownloaded(theme._id))
            {
                DownloadManager.instance.DownloadTheme(theme._id, DownloadRequestSource.BackgroundThemeDownloader, null, DownloadFlags.Background);
            }
        }
    }
}
