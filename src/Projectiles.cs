using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Flies a number of projectiles (coins, gems, ...) from one point to another: after the delay,
/// _emitCount copies of _projectile leave at _emitRate a second and fly for _flightTime seconds.
/// </summary>
public class Projectiles : MonoBehaviour
{
	/// <summary>
	/// How to emit: delay, count and rate, and the callbacks along the way.
	/// </summary>
	public class EmitParams
	{
		public float _delay;
		public int _emitCount;
		public float _emitRate;
		public Action _onStart;
		public Action _onHit;
		public Action _onFirstHit;
		public Action _onLastHit;
		public Action _onComplete;

		public EmitParams SetDelay(float delay)
		{
			_delay = delay;
			return this;
		}

		public EmitParams SetEmitCount(int count)
		{
			_emitCount = count;
			return this;
		}

		public EmitParams SetEmitRate(float rate)
		{
			_emitRate = rate;
			return this;
		}

		public EmitParams OnStart(Action cb)
		{
			_onStart = cb;
			return this;
		}

		public EmitParams OnHit(Action cb)
		{
			_onHit = cb;
			return this;
		}

		public EmitParams OnFirstHit(Action cb)
		{
			_onFirstHit = cb;
			return this;
		}

		public EmitParams OnLastHit(Action cb)
		{
			_onLastHit = cb;
			return this;
		}

		public EmitParams OnComplete(Action cb)
		{
			_onComplete = cb;
			return this;
		}
	}

	/// <summary>
	/// What is flown; one copy per projectile.
	/// </summary>
	public GameObject _projectile;

	public float _flightTime = 0.5f;

	public void Emit(Vector3 from, Vector3 to, EmitParams emitParams)
	{
		StartCoroutine(EmitCor(from, to, emitParams));
	}

	private IEnumerator EmitCor(Vector3 from, Vector3 to, EmitParams p)
	{
		if (p._onStart != null)
		{
			p._onStart();
		}

		yield return new WaitForSeconds(p._delay);

		int count = Mathf.Max(1, p._emitCount);
		float interval = p._emitRate > 0f ? 1f / p._emitRate : 0f;
		int hits = 0;
		for (int i = 0; i < count; i++)
		{
			GameObject projectile = _projectile != null ? Instantiate(_projectile, transform) : null;
			if (projectile != null)
			{
				projectile.SetActive(true);
				projectile.transform.position = from;
				projectile.transform.DOMove(to, _flightTime);
			}

			StartCoroutine(HitAfter(_flightTime, projectile, () =>
			{
				hits++;
				if (hits == 1 && p._onFirstHit != null)
				{
					p._onFirstHit();
				}
				if (p._onHit != null)
				{
					p._onHit();
				}
				if (hits == count)
				{
					if (p._onLastHit != null)
					{
						p._onLastHit();
					}
					if (p._onComplete != null)
					{
						p._onComplete();
					}
				}
			}));

			yield return new WaitForSeconds(interval);
		}
	}

	private IEnumerator HitAfter(float time, GameObject projectile, Action hit)
	{
		yield return new WaitForSeconds(time);
		if (projectile != null)
		{
			Destroy(projectile);
		}
		hit();
	}
}
