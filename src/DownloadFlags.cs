using System;

/// <summary>How a download is made: Background ones wait behind the others; Texture marks an image.</summary>
[Flags]
public enum DownloadFlags
{
    Background = 1,
    Texture = 2,
}
