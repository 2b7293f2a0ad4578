/// <summary>
/// The kinds of prize a TreasurePrize, a purchase or a bonus game can give.
/// </summary>
public enum TreasurePrizeType
{
	CoinVariableAmount,
	ExperienceVariableAmount,
	VIPPoints,
	MaxBet,
	Key,
	Gems,
	Cards,
	Pinata,
	RewardStar
}
