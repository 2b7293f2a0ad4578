using System;

/// <summary>
/// The player's experience level. The level lives in the save (PersistedData.xpLevel), so this
/// model reads it from there; ExpManager creates the model for Brain.
/// </summary>
public class ExpManagerModel
{
	/// <summary>
	/// The player's current level, as saved.
	/// </summary>
	public int _expLevel
	{
		get { return DataPersister.instance._data.xpLevel; }
	}

	/// <summary>
	/// Adds experience as given, with no multiplier.
	/// </summary>
	public void AddExperienceRaw(double amount)
	{
		DataPersister.instance._data.xpAmount += amount;
		FC.Debug.Log("ExpManagerModel.AddExperienceRaw: " + amount + ", now " + DataPersister.instance._data.xpAmount);
	}
}
