using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Downloads an image and puts it on its RawImage.
/// </summary>
public class FCQuadSpriteDownload : MonoBehaviour
{
	public RawImage _image;

	public event Action OnLoad;

	/// <summary>The pictures downloaded from outside addresses in this run, by address.</summary>
	private static readonly Dictionary<string, Texture2D> _memoryCache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Puts the picture at an outside address on the image, downloading it once a run.
	/// </summary>
	public void DownloadAndReplaceExternalTextureCacheToMemory(string url, Action onSuccess, Action<string> onError)
	{
		StartCoroutine(DownloadExternal(url, onSuccess, onError));
	}

	private IEnumerator DownloadExternal(string url, Action onSuccess, Action<string> onError)
	{
		Texture2D texture;
		if (!_memoryCache.TryGetValue(url, out texture))
		{
			UnityWebRequest request = UnityWebRequest.Get(url);
			yield return request.SendWebRequest();
			texture = new Texture2D(2, 2);
			if (request.result != UnityWebRequest.Result.Success || !texture.LoadImage(request.downloadHandler.data))
			{
				FC.Debug.LogWarning("FCQuadSpriteDownload: could not load " + url + ": " + request.error);
				if (onError != null)
				{
					onError(request.error);
				}
				yield break;
			}
			_memoryCache[url] = texture;
		}

		_image.texture = texture;
		if (OnLoad != null)
		{
			OnLoad();
		}
		if (onSuccess != null)
		{
			onSuccess();
		}
	}

	public void DownloadAndReplaceInternalTextureCacheToDisk(string filename, DownloadRequestSource source)
	{
		throw new NotImplementedException();
	}
}
