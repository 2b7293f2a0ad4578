/*
 * Runs the ReelsHaveStopped of every configured mechanics in parallel and finishes only when all
 * of them have completed. Each wrapper adds itself to a shared running list and removes itself
 * when its coroutine ends, and the main loop waits until that list is empty.
 */
using System.Collections;
using System.Collections.Generic;

public class MuxFlow : FlowMechanics
{
	[System.Serializable]
	public class Settings
	{
		public List<FlowMechanics> _mechanics = new List<FlowMechanics>();
	}

	public Settings _settings = new Settings();

	private List<FlowMechanics> _runningMechanics = new List<FlowMechanics>();

	public override IEnumerator ReelsHaveStopped()
	{
		_runningMechanics.Clear();

		foreach (var mechanics in _settings._mechanics)
		{
			StartCoroutine(CorWrapper(mechanics));
		}

		while (_runningMechanics.Count > 0)
		{
			yield return null;
		}
	}

	private IEnumerator CorWrapper(FlowMechanics mechanics)
	{
		_runningMechanics.Add(mechanics);

		IEnumerator cor = mechanics.ReelsHaveStopped();
		yield return StartCoroutine(cor);

		_runningMechanics.Remove(mechanics);
	}
}
