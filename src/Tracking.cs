using System;

/// <summary>
/// The player's tracking objectives (first store visit, Facebook connect, ...). Made once the game
/// has loaded its assets. A completed objective is kept in the save with the value it was completed
/// with.
/// </summary>
public class Tracking
{
	private const string OBJECTIVE_KEY_PREFIX = "objective_";

	private Brain _brain;

	public Tracking(Brain brain)
	{
		_brain = brain;
	}

	public static void CompleteObjective(TrackingObjective objective, double value)
	{
		if (IsObjectiveComplete(objective))
		{
			return;
		}

		FC.Debug.Log("Tracking.CompleteObjective: " + objective + " value(" + value + ")");
		Brain.instance.GetGenericKeyValueCollection().Set(OBJECTIVE_KEY_PREFIX + objective, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static bool IsObjectiveComplete(TrackingObjective objective)
	{
		GenericKeyValueCollection values = Brain.instance.GetGenericKeyValueCollection();
		return values != null && values._values != null && values._values.ContainsKey(OBJECTIVE_KEY_PREFIX + objective);
	}
}
