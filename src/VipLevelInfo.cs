/// <summary>
/// Bundles one VIP level's name, points to the next level, multipliers, VIP service flag and bonus
/// key count. The constructor only copies its arguments; bonusKeys and dailyGiftMultiplier default
/// to 0 when omitted.
/// </summary>
public struct VipLevelInfo
{
	public string _name;

	public int _pointsToNextLevel;

	public float _coinPackageMultiplier;

	public float _vipPointMultiplier;

	public float _xpMultiplier;

	public bool _vipService;

	public int _bonusKeys;

	public float _dailyGiftMultiplier;

	public VipLevelInfo(string name, int pointsToNextLevel, float coinPackageMult, float vipPointMult, float xpMult, bool vipService, int bonusKeys = 0, float dailyGiftMultiplier = 0f)
	{
		this._name = name;
		this._pointsToNextLevel = pointsToNextLevel;
		this._coinPackageMultiplier = coinPackageMult;
		this._vipPointMultiplier = vipPointMult;
		this._xpMultiplier = xpMult;
		this._vipService = vipService;
		this._bonusKeys = bonusKeys;
		this._dailyGiftMultiplier = dailyGiftMultiplier;
	}
}
