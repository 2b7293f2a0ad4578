/// <summary>
/// How much memory the device has, which decides how many lobby cards are kept loaded.
/// </summary>
public enum MemoryTier
{
	Minimum,
	Medium,
	Maximum
}
