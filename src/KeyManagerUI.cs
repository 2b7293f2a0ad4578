using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The key counter and unlock-with-keys window; keys fly to _keyLocator.
/// </summary>
public class KeyManagerUI : MonoBehaviour
{
	public static KeyManagerUI instance;

	public GameObject _keyLocator;
	public TextBoxProxy _keysText;

	/// <summary>
	/// A key flying to the counter (blank art); keys leave KEY_INTERVAL apart.
	/// </summary>
	public GameObject _keyPrefab;
	const float KEY_INTERVAL = 0.1f;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The keys fly from one point to the other, each for the duration; onComplete runs when the
	/// last has arrived.
	/// </summary>
	public void AnimateKeys(Vector3 fromPos, Vector3 toPos, int amount, float duration, Action onComplete)
	{
		for (int i = 0; i < amount && _keyPrefab != null; i++)
		{
			GameObject key = Instantiate(_keyPrefab, fromPos, Quaternion.identity, transform);
			key.transform.DOMove(toPos, duration).SetDelay(i * KEY_INTERVAL).OnComplete(() => Destroy(key));
		}
		if (onComplete != null)
		{
			HelperMethods.CallAfterDelay(onComplete, duration + Math.Max(0, amount - 1) * KEY_INTERVAL);
		}
	}

	public void SetKeys(int keys)
	{
		_keysText.text = keys.ToString("N0");
	}

	public void ShowWindow(string themeId, int keyCost, bool hasKeys, UITileNew tile)
	{
		throw new NotImplementedException();
	}
}
