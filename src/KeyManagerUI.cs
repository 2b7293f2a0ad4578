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

	void Start()
	{
		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
	}

	void OnDestroy()
	{
		DataPersister.instance.RemoveOnDataLoadedCallback(OnDataLoaded);
	}

	void OnDataLoaded(PersistedData data)
	{
		SetKeys(data.numKeys);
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

	/// <summary>
	/// The unlock-with-keys window for a locked tile: with the keys, it offers to spend them and
	/// the tile unlocks and opens its machine; without, it tells how many keys are missing.
	/// </summary>
	public void ShowWindow(string themeId, int keyCost, bool hasKeys, UITileNew tile)
	{
		string name = tile._theme._name;
		int keys = Brain.instance._keyManager._keys;
		FC.Debug.Log("KeyManagerUI.ShowWindow: " + themeId + " costs " + keyCost + ", keys " + keys);
		if (hasKeys)
		{
			UiManager.instance.ShowGenericDialog("Unlock " + name,
				string.Format("Unlock {0} for {1} {2}? You have {3}.", name, keyCost, keyCost == 1 ? "key" : "keys", keys),
				() => Unlock(themeId, tile), "Unlock", "Cancel", true);
		}
		else
		{
			UiManager.instance.ShowGenericDialog("More Keys Needed",
				string.Format("{0} needs {1} {2}. You have {3}: win keys in bonus games and chests!", name, keyCost, keyCost == 1 ? "key" : "keys", keys),
				null, "OK", string.Empty, true);
		}
	}

	void Unlock(string themeId, UITileNew tile)
	{
		if (!Brain.instance._keyManager.UnlockMachineWithKeys(themeId))
		{
			return;
		}

		SetKeys(Brain.instance._keyManager._keys);
		// Every tile's lock and tag follow the keys left; the unlocked tile then opens its machine.
		UILobby.instance.ResetTags();
		tile.OnUnlock();
	}
}
