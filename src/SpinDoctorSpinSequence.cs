/*
 * Serializable entry that pairs a sequence with a minimum win ratio and condition blocks.
 */
using System;
using UnityEngine;

[Serializable]
public class SpinDoctorSpinSequence
{
	public float _minWinRatio;

	public ReelSpinConditionBlock[] _conditions;

	public ReelSpinSequence _sequence;
}
