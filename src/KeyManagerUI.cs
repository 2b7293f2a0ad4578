using System;
using UnityEngine;

/// <summary>
/// The key counter and unlock-with-keys window; keys fly to _keyLocator.
/// </summary>
public class KeyManagerUI : MonoBehaviour
{
	public static KeyManagerUI instance;

	public GameObject _keyLocator;

	void Awake()
	{
		instance = this;
	}

	public void AnimateKeys(Vector3 fromPos, Vector3 toPos, int amount, float duration, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void SetKeys(int keys)
	{
		throw new NotImplementedException();
	}

	public void ShowWindow(string themeId, int keyCost, bool hasKeys, UITileNew tile)
	{
		throw new NotImplementedException();
	}
}
