/*
 * Tweens a full-screen Image when UiManager's black-screen flag changes. Because UiManager may not
 * exist yet in Awake, a coroutine polls for it every 0.2 s before subscribing, and OnDestroy
 * unsubscribes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class uGUIFadeController : MonoBehaviour 
{
	public Image _fadeView;
	public float _fadeInDuration = 0.3f;
	public float _fadeOutDuration = 0.65f;
	public Color _fadeInColor = new Color(0, 0, 0, 0);
	public Color _fadeOutColor = new Color(0, 0, 0, 3);

	private void Awake()
	{
		if(_fadeView == null)
		{
			FC.Debug.LogError("[uGUIFadeController] Fade view must not be null");
		}

		StartCoroutine(SubscribeUIManagerEvts());
	}

	private IEnumerator SubscribeUIManagerEvts()
	{
		while(UiManager.instance == null)
		{
			yield return new WaitForSeconds(0.2f);
		}
		UiManager.instance._onBlackScreenChanged += this.OnFadeChanged;
		yield return 0;
	}

	private void OnDestroy()
	{
		if(UiManager.instance != null)
		{
			UiManager.instance._onBlackScreenChanged -= this.OnFadeChanged;
		}
	}

	/// <summary>
	/// A fade to black enables the image and tweens it to _fadeOutColor. Clearing it fades to
	/// _fadeInColor and then disables the image; an inactive object cannot run coroutines, so in
	/// that case it jumps straight to the end state.
	/// </summary>
	protected void OnFadeChanged(bool isFadedOut)
	{
		if(isFadedOut)
		{
			_fadeView.enabled = true;
			HOTween.To(_fadeView, _fadeOutDuration, new TweenParms().Prop("color", _fadeOutColor));
		}
		else if( gameObject.activeInHierarchy )
		{
			StartCoroutine(FadeIn());
		}
		else
		{
			_fadeView.color = _fadeInColor;
			_fadeView.enabled = false;
		}
	}

	private IEnumerator FadeIn()
	{
		// The image is disabled only after the tween has completed, so it keeps covering the
		// screen during the fade.
		yield return StartCoroutine(HOTween.To(_fadeView, _fadeInDuration, new TweenParms().Prop("color", _fadeInColor)).WaitForCompletion());
		_fadeView.enabled = false;
		yield return 0;
	}
}
