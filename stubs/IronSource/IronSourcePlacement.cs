// Stand-in for the IronSource SDK for Unity's IronSourcePlacement (the SDK is not part of this project).
public class IronSourcePlacement
{
    readonly string _placementName;
    readonly string _rewardName;
    readonly int _rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        _placementName = placementName;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return _placementName;
    }

    public string getRewardName()
    {
        return _rewardName;
    }

    public int getRewardAmount()
    {
        return _rewardAmount;
    }
}
