using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Downloads an image and puts it on its RawImage.
/// </summary>
public class FCQuadSpriteDownload : MonoBehaviour
{
	public RawImage _image;

	public event Action OnLoad;

	public void DownloadAndReplaceInternalTextureCacheToDisk(string filename, DownloadRequestSource source)
	{
		throw new NotImplementedException();
	}
}
