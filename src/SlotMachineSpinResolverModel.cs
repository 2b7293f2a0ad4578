/// <summary>
/// Resolves a spin's board into its results.
/// </summary>
public class SlotMachineSpinResolverModel
{
}
