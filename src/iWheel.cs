using System;

/// <summary>
/// A prize wheel a bonus game plays back: it is built from the prizes, told the slice each spin
/// lands on, and reports the round's total when the last spin has landed.
/// </summary>
public interface iWheel
{
	event Action<double> OnAllSpinsComplete;

	void Init(double[] prizes, bool show = true);

	void SetWinningSlice(int[] index);

	/// <summary>
	/// The wheel counts its prizes up to the bet's amounts itself.
	/// </summary>
	bool WillAnimatePrizeAmounts();
}
