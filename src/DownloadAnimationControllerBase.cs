using DG.Tweening;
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
	public int progress
	{
		get { return _progress; }
		set
		{
			_progress = value;
			SetText(value + "%");
		}
	}
	private int _progress;

	/// <summary>
	/// The status shown over the tile: the progress, the unlock or the error.
	/// </summary>
	public TextBoxProxy _text;

	/// <summary>
	/// The tile was just unlocked: the status says so with a pulse.
	/// </summary>
	public virtual void AnimateOnUnlock()
	{
		SetText("UNLOCKED!");
		transform.DOPunchScale(Vector3.one * 0.2f, 0.5f);
	}

	/// <summary>
	/// The animation goes: its tweens stop.
	/// </summary>
	public virtual void OnHide()
	{
		DOTween.Kill(transform);
	}

	public virtual void ShowError(string message)
	{
		FC.Debug.LogWarning("DownloadAnimationControllerBase.ShowError: " + (_parentTile != null ? _parentTile.name + ": " : string.Empty) + message);
		SetText(message);
	}

	void SetText(string text)
	{
		if (_text != null)
		{
			_text.text = text;
		}
	}
}
