/// <summary>
/// Names two kinds of bonus progress symbol: BonusCredits and BonusPoints.
/// </summary>
public enum CustomBonusProgressSymbolType
{
	BonusCredits,
	BonusPoints
}
