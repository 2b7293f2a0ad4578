using System;
using UnityEngine;

/// <summary>
/// Base of the animation a lobby tile shows while its machine downloads.
/// </summary>
public class DownloadAnimationControllerBase : MonoBehaviour
{
	public UITileNew _parentTile;

	/// <summary>
	/// Download progress in percent.
	/// </summary>
	public int progress { get; set; }

	public virtual void AnimateOnUnlock()
	{
		throw new NotImplementedException();
	}

	public virtual void OnHide()
	{
		throw new NotImplementedException();
	}

	public virtual void ShowError(string message)
	{
		throw new NotImplementedException();
	}
}
