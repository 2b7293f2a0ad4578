/// <summary>
/// Three PascalCase values naming tracked objectives, such as FacebookConnected.
/// </summary>
public enum TrackingObjective
{
	FacebookConnected,
	GotIncentivizedPushReward,
	SawScreenCoins,
}
