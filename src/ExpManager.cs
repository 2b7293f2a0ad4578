using System;
using UnityEngine;

/// <summary>
/// The level and experience display of the top bar; experience stars fly to _starT. On Awake it
/// creates Brain's experience model, which Brain waits for before it counts as fully loaded.
/// </summary>
public class ExpManager : MonoBehaviour
{
	public static ExpManager instance;

	public Transform _starT;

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
		throw new NotImplementedException();
	}
}
