/// <summary>Which part of the game asked for a download.</summary>
public enum DownloadRequestSource
{
    ThemeSelector,
    PromoShow,
    CollectibleCards,
    NextRewardSlider,
    BackgroundThemeDownloader,
}
