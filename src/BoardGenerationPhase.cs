/// <summary>
/// The stage at which a board was generated during a spin.
/// </summary>
public enum BoardGenerationPhase
{
    MidOutcome,
    Final,
}
