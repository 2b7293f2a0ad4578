using System;

/// <summary>
/// The symbols of the loaded theme and the boards generated from its reel strips.
/// </summary>
public class SymbolCollectionManagerModel
{
    public event Action<SlotMachineModel.SpinType, SymbolSpriteData[][], BoardGenerationPhase> OnAfterBoardGeneration;

    /// <summary>
    /// The board the reels stop on, indexed [reel][position].
    /// </summary>
    public SymbolSpriteData[][] _finalBoard;

    public Symbol GetSymbol(SymbolValue value)
    {
        throw new NotImplementedException();
    }
}
