/*
 * Shows progress as a count of active part objects, in order from index 0. The count can change at
 * once or one part at a time with tick sounds. _activatedObjects is the shared count: parts below
 * it are active.
 */
using System.Collections;
using UnityEngine;

public sealed class ProgressBarWithGameObjects : MonoBehaviour
{
	public float _easeTime = 0.5f;
	public float _delay = 0f;
	public GameObject[] _parts;
	public FCSoundClip[] _tickSounds;

	// PRIVATE
	private int _partsCnt;
	private int _activatedObjects { get; set; }

	// PUBLIC INTERFACE

	private void Awake()
	{
		_partsCnt = _parts.Length;
		for (int i = 0; i < _partsCnt; i++)
		{
			_parts[i].SetActive(false);
		}
	}

	public GameObject GetNextObjectToFill(int offset)
	{
		// Clamped to the last part, so a request past the end gets the final part; offset is assumed
		// not to push the index below zero.
		int index = Mathf.Min(_partsCnt - 1, _activatedObjects + offset);
		return _parts[index];
	}

	public void UpdateViewInstant(int cnt, bool playSounds = false, bool reset = false)
	{
		if (reset)
		{
			_activatedObjects = 0;
		}

		// The count is not clamped; any count at or above the number of parts just shows all of
		// them.
		_activatedObjects += cnt;
		SyncView();

		if (playSounds)
		{
			// The sound is chosen by the new total modulo the clip count, so _tickSounds must not
			// be empty.
			AudioPlayer.instance.PlaySoundEffect(_tickSounds[_activatedObjects % _tickSounds.Length]);

		}
	}
	public void UpdateViewAnimated(int cnt, float overrideDelay)
	{
		int objectsToActivate = cnt;
		if (objectsToActivate > 0)
		{
			float timePerObject = _easeTime;
			// A positive overrideDelay replaces _delay. A count of zero or less starts nothing.
			StartCoroutine(AnimateViewCor(objectsToActivate, timePerObject, (overrideDelay > 0) ? overrideDelay : _delay));
		}
	}

	private IEnumerator AnimateViewCor(int totalObjects, float timePerObject, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		for (int i = 0; i < totalObjects; i++)
		{
			_activatedObjects++;
			SyncView();
			// Sounds here cycle by step from 0, not by the total count as in UpdateViewInstant.
			AudioPlayer.instance.PlaySoundEffect(_tickSounds[i % _tickSounds.Length]);
			// There is no wait after the last part, so n parts take delay + (n - 1) *
			// timePerObject.
			if (i + 1 < totalObjects)
			{
				yield return new WaitForSeconds(timePerObject);
			}
		}
	}

	// PRIVATE INTERFACE

	private void SyncView()
	{
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].SetActive(i < _activatedObjects);
		}
	}
}
