using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// One handle for a text box: the TextMesh Pro text on the same object.
/// </summary>
public class TextBoxProxy : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _tmpText;

	private Coroutine _fadeCor;

	/// <summary>
	/// The text shown (an empty string when the object has no text component).
	/// </summary>
	public string text
	{
		get
		{
			Find();
			if (_tmpText != null) return _tmpText.text;
			return string.Empty;
		}
		set
		{
			Find();
			if (_tmpText != null) _tmpText.text = value;
		}
	}

	/// <summary>
	/// The text's colour (white when the object has no text component).
	/// </summary>
	public Color color
	{
		get
		{
			Find();
			if (_tmpText != null) return _tmpText.color;
			return Color.white;
		}
		set
		{
			Find();
			if (_tmpText != null) _tmpText.color = value;
		}
	}

	/// <summary>
	/// The font size.
	/// </summary>
	public float Size
	{
		get
		{
			Find();
			if (_tmpText != null) return _tmpText.fontSize;
			return 0f;
		}
		set
		{
			Find();
			if (_tmpText != null) _tmpText.fontSize = value;
		}
	}

	/// <summary>
	/// Sets the proxy's text; does nothing when the proxy is null.
	/// </summary>
	public static void SafeSetText(TextBoxProxy proxy, string value)
	{
		if (proxy != null)
		{
			proxy.text = value;
		}
	}

	/// <summary>
	/// Tweens the text's alpha to endValue over duration seconds (DOTween, game time).
	/// </summary>
	public Tweener DOFade(float endValue, float duration)
	{
		return DOTween.ToAlpha(() => color, c => color = c, endValue, duration);
	}

	/// <summary>
	/// Fades the text's alpha to alpha over duration seconds, in real time when ignoreTimeScale is
	/// set; a duration of zero (or an inactive object) sets it at once. A new fade replaces a
	/// running one.
	/// </summary>
	public void FadeColor(float alpha, float duration, bool ignoreTimeScale = false)
	{
		if (_fadeCor != null)
		{
			StopCoroutine(_fadeCor);
			_fadeCor = null;
		}

		if (duration <= 0f || !gameObject.activeInHierarchy)
		{
			SetAlpha(alpha);
			return;
		}

		_fadeCor = StartCoroutine(FadeColorCor(alpha, duration, ignoreTimeScale));
	}

	private IEnumerator FadeColorCor(float alpha, float duration, bool ignoreTimeScale)
	{
		float start = color.a;
		float elapsed = 0f;

		while (elapsed < duration)
		{
			yield return null;
			elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			SetAlpha(Mathf.Lerp(start, alpha, elapsed / duration));
		}

		_fadeCor = null;
	}

	private void SetAlpha(float alpha)
	{
		Color c = color;
		c.a = alpha;
		color = c;
	}

	private void Find()
	{
		if (_tmpText == null) _tmpText = GetComponent<TextMeshProUGUI>();
	}
}
