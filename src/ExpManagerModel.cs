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

	public void AddExperienceRaw(double amount)
	{
		throw new NotImplementedException();
	}
}
