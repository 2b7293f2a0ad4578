/*
 * Serializable pool entry that pairs a sequence with a selection weight, a no-suspense percentage
 * and win-ratio bounds, which the constructor leaves at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class ReelSpinSequenceWithProbability
{
	public float probability;

	public float percentNoSuspense;

	public double minWinRatio;

	public double maxWinRatio;

	public ReelSpinSequence sequence;

	public ReelSpinSequenceWithProbability(float prob, ReelSpinSequence seq, float perNoSuspense)
	{
		this.probability = prob;
		this.sequence = seq;
		this.percentNoSuspense = perNoSuspense;
	}
}
