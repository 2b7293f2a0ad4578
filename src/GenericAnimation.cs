using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a screen's Animator animation and passes its animation events on through OnEvent.
/// The clip's events are listed in _events (time from the start, name), as its animation would
/// fire them; each also goes as a message to the object, as Unity's animation events do.
/// </summary>
public class GenericAnimation : MonoBehaviour
{
	[Serializable]
	public class AnimEvent
	{
		public float _time;
		public string _name;
	}

	public Animator _animator;
	public AnimEvent[] _events = new AnimEvent[0];

	public event Action<string> OnEvent;

	private Coroutine _playing;
	private int _nextEvent;

	public void Play()
	{
		_animator.enabled = true;
		_animator.SetTrigger("Play");
		_nextEvent = 0;
		if (_playing != null)
		{
			StopCoroutine(_playing);
		}
		_playing = StartCoroutine(PlayEvents());
	}

	/// <summary>
	/// Jumps to the end of the animation: the events not yet fired fire now, in order.
	/// </summary>
	public void SkipToEnd()
	{
		if (_playing != null)
		{
			StopCoroutine(_playing);
			_playing = null;
		}
		_animator.SetTrigger("Skip");
		while (_nextEvent < _events.Length)
		{
			Fire(_events[_nextEvent++]);
		}
	}

	private IEnumerator PlayEvents()
	{
		float start = Time.time;
		while (_nextEvent < _events.Length)
		{
			AnimEvent evt = _events[_nextEvent];
			while (Time.time - start < evt._time)
			{
				yield return null;
			}
			_nextEvent++;
			Fire(evt);
		}
		_playing = null;
	}

	private void Fire(AnimEvent evt)
	{
		if (OnEvent != null)
		{
			OnEvent(evt._name);
		}
		gameObject.SendMessage(evt._name, SendMessageOptions.DontRequireReceiver);
	}
}
