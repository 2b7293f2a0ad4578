/// <summary>
/// Respins: landing the respin symbol holds it and spins the rest again.
/// </summary>
public class CustomRespins : CustomMechanics
{
    public SymbolValue _symbol;

    public bool _active;
    public bool _activeLastSpin;
    public bool _endedRespins;
}
