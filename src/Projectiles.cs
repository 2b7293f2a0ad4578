using System;
using UnityEngine;

/// <summary>
/// Flies a number of projectiles (coins, gems, ...) from one point to another.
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

	public void Emit(Vector3 from, Vector3 to, EmitParams emitParams)
	{
		throw new NotImplementedException();
	}
}
