using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The level and experience display of the top bar; experience stars fly to _starT. On Awake it
/// creates Brain's experience model, which Brain waits for before it counts as fully loaded.
/// </summary>
public class ExpManager : MonoBehaviour
{
	public static ExpManager instance;

	public Transform _starT;

	/// <summary>
	/// A star of the experience spew (blank art).
	/// </summary>
	public GameObject _starPrefab;

	void Awake()
	{
		instance = this;

		if (Brain.instance._xp == null)
		{
			Brain.instance._xp = new ExpManagerModel();
		}
	}

	public void AddFakeExperienceWithSpewingStars(double amount, Transform from, int numStars, bool addToModel,
		float scale, bool playSound, float minSpeed, float maxSpeed, bool randomRotation, float yOffset, float zOffset,
		Action onComplete, float timeScale)
	{
		StartCoroutine(SpewStars(amount, from, numStars, addToModel, scale, playSound, minSpeed, maxSpeed, randomRotation, yOffset, zOffset, onComplete, timeScale));
	}

	/// <summary>
	/// The stars fly from the transform (offset by yOffset and zOffset) to _starT, each at a speed
	/// between minSpeed and maxSpeed, their flight times scaled by timeScale; when the last has
	/// landed the experience goes to the model (with addToModel) and onComplete runs.
	/// </summary>
	IEnumerator SpewStars(double amount, Transform from, int numStars, bool addToModel, float scale, bool playSound,
		float minSpeed, float maxSpeed, bool randomRotation, float yOffset, float zOffset, Action onComplete, float timeScale)
	{
		Vector3 start = from.position + new Vector3(0f, yOffset, zOffset);
		Vector3 end = _starT.position;
		float longest = 0f;
		for (int i = 0; i < numStars; i++)
		{
			float flight = (end - start).magnitude / UnityEngine.Random.Range(minSpeed, maxSpeed) * timeScale;
			longest = Math.Max(longest, flight);
			if (_starPrefab != null)
			{
				Quaternion rotation = randomRotation ? Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) : Quaternion.identity;
				GameObject star = Instantiate(_starPrefab, start, rotation, transform);
				star.transform.localScale = Vector3.one * scale;
				star.transform.DOMove(end, flight).OnComplete(() => Destroy(star));
			}
		}
		if (playSound)
		{
			AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.ExperienceVariableAmount));
		}

		yield return new WaitForSeconds(longest);
		if (addToModel)
		{
			Brain.instance._xp.AddExperienceRaw(amount);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
