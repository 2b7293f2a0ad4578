using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Downloads an image and puts it on its RawImage.
/// </summary>
public class FCQuadSpriteDownload : MonoBehaviour
{
	public RawImage _image;

	/// <summary>Keeps the image's width and sets its height to the picture's proportions.</summary>
	public bool _preserveAspectRatio = true;

	/// <summary>Sizes the image to the picture's pixels (before _preserveAspectRatio).</summary>
	public bool _useNativeSize;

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

	/// <summary>
	/// Shows the file from the device's download folder; one not there yet is downloaded from the
	/// server first and stays cached on disk. onError runs when the download fails.
	/// </summary>
	public void DownloadAndReplaceInternalTextureCacheToDisk(string filename, DownloadRequestSource source, Action onError = null)
	{
		if (DownloadManager.instance.IsFileDownloaded(filename))
		{
			Load(filename, DownloadManager.GetLocalPath(filename));
			return;
		}

		var cb = new DownloadRequestCallbackGroup();
		cb._successCb = request =>
		{
			// The window that asked may be gone by the time the file arrives.
			if (this != null)
			{
				Load(filename, request._path);
			}
			return true;
		};
		cb._errorCb = request =>
		{
			if (this != null && onError != null)
			{
				onError();
			}
		};
		DownloadManager.instance.DownloadFile(filename, source, cb, DownloadFlags.Texture);
	}

	void Load(string filename, string path)
	{
		var texture = new Texture2D(2, 2);
		texture.name = filename;
		if (!texture.LoadImage(File.ReadAllBytes(path)))
		{
			FC.Debug.LogError("FCQuadSpriteDownload: not an image: " + filename);
			return;
		}

		_image.texture = texture;
		if (_useNativeSize)
		{
			_image.SetNativeSize();
		}
		else if (_preserveAspectRatio)
		{
			RectTransform rt = _image.rectTransform;
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x * texture.height / texture.width);
		}

		if (OnLoad != null)
		{
			OnLoad();
		}
	}
}
