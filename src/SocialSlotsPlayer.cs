using System;

/// <summary>
/// A player of the social party: a name, and the Facebook id of the picture when there is one.
/// The tuning lists the fake party's players (TuningData.fssp).
/// </summary>
[Serializable]
public class SocialSlotsPlayer
{
	public string name;
	public string fbId;
}
