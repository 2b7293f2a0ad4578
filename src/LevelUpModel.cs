/// <summary>
/// The level-up model; Brain.Init creates it and it registers itself on the brain.
/// </summary>
public class LevelUpModel
{
	public LevelUpModel(Brain brain)
	{
		brain._levelUpModel = this;
	}
}
