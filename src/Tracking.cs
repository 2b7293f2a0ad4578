using System;

/// <summary>
/// The player's tracking objectives (first store visit, Facebook connect, ...). Made once the game
/// has loaded its assets.
/// </summary>
public class Tracking
{
	private Brain _brain;

	public Tracking(Brain brain)
	{
		_brain = brain;
	}

	public static void CompleteObjective(TrackingObjective objective, double value)
	{
		throw new NotImplementedException();
	}

	public static bool IsObjectiveComplete(TrackingObjective objective)
	{
		throw new NotImplementedException();
	}
}
