/*
 * After each board is generated, may turn every symbol of one SymbolType into a single symbol
 * value of that type. Init collects the theme's symbols of _typeToReplace and hooks into board
 * generation and into a debug button. For locally generated spins, a replacement is picked by
 * _triggerChance or when forced, but only when no respin is active or has just ended, the board
 * has no win and the pre-check condition block passes. With server spins, the value the server
 * chose is used. The chosen symbol and the changed cells stay in public fields for other code to
 * read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CustomAllSymbolTypeReplace : CustomMechanics
{
    public SymbolType _typeToReplace;
    public float _triggerChance;
    public ReelSpinConditionBlock _preCheckReelSpinConditionBlock;

    [HideInInspector]
    public List<SymbolPosition> _triggeredPositions;

    [HideInInspector]
    public Symbol _currentReplacement;

    /// <summary>
    /// Theme symbols whose value maps to _typeToReplace; the random pick draws only from these.
    /// </summary>
    List<Symbol> _symbolsValuesOfReplacementType;

    protected override void Init()
    {
        base.Init();

        _symbolsValuesOfReplacementType = new List<Symbol>();
        var symbols = SlotMachine.instance._themeConfig.GetSymbols(false);
        for (int i = 0, iMax = symbols.Length; i < iMax; i++)
        {
            SymbolType type = Symbol.GetSymbolType(symbols[i]._value);
            if (_typeToReplace == type)
            {
                _symbolsValuesOfReplacementType.Add(symbols[i]);
            }
        }

        _triggeredPositions = new List<SymbolPosition>();

        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        _respins = _model.GetCustomMechanics<CustomRespins>();
    }

    public override void Unload()
    {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    CustomRespins _respins;
    /// <summary>
    /// Set by the debug button for local spins and cleared only once a replacement is actually
    /// chosen, so a forced trigger carries over boards that fail the win or condition checks.
    /// </summary>
    bool _forceTrigger = false;

    public void AddDebugButtons(
        OptionsScreenDebugButtons debug,
        DebugButtonsHandler h,
        List<DebugButton> buttons
        )
    {
        buttons.Add(
            debug.AddButton(
                "Fruit Fall",
                new UnityAction(
                    () =>
                    {
                        // With server spins the outcome comes from the server, so the button asks
                        // the handler to force a spin whose result leaves _currentReplacement set,
                        // instead of setting the local flag.
                        if (ServerSpinsManager.UseServerSpins)
                        {
                            h.ForceCustom(() => { return _currentReplacement != null; }, false);
                        }
                        else
                        {
                            _forceTrigger = true;
                        }
                    }
                ),
                true, OptionsScreenDebugButtons.Visiblity.Both
            )
        );
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
    {
        // Mid-outcome boards return before anything is cleared, so the previous result stays until
        // a board from another phase arrives.
        if (phase == BoardGenerationPhase.MidOutcome)
        {
            return;
        }

        _triggeredPositions.Clear();
        _currentReplacement = null;

        if (!ServerSpinsManager.UseServerSpins)
        {
            var allPaylineResults = _model.GetSpinResults(board);
            var summary = _model.GenerateSpinResultsSummary(spinType, allPaylineResults, board);

            // No replacement while respins are active or on the spin right after they end.
            if (!_respins._active && !_respins._activeLastSpin)
            {
                if (_forceTrigger || Random.value < _triggerChance)
                {
                    if (!summary._containsAnyWin)
                    {
                        // Spin results are computed again to build the FullSpinData that the
                        // condition block is checked against.
                        var newSpinResults = _model.GetSpinResults(board);
                        FullSpinData fsd = new FullSpinData(summary, newSpinResults, board);
                        if (ReelSpinManager.instance.CheckSingleConditionBlock(_preCheckReelSpinConditionBlock, fsd, null, -1))
                        {
                            // Random.Range with int bounds excludes the upper bound, so every
                            // collected symbol has the same chance.
                            _currentReplacement = _symbolsValuesOfReplacementType[Random.Range(0, _symbolsValuesOfReplacementType.Count)];
                            _forceTrigger = false;
                        }
                    }
                }
            }
        }
        else
        {
            // The server spin carries the chosen value; SymbolValue.None means no replacement on
            // this spin.
            SymbolValue val = ServerSpinsManager.GetCurrentSpin()._allSymbolTypeReplace;
            if (val != SymbolValue.None)
            {
                _currentReplacement = _model._symbolCollectionManagerModel.GetSymbol(val);
            }
        }

        if (_currentReplacement != null)
        {
            FC.Debug.Log("CustomAllSymbolTypeReplace: every " + _typeToReplace + " symbol becomes " + _currentReplacement._value);
            for (int x = 0, xMax = board.Length; x < xMax; x++)
            {
                for (int y = 0, yMax = board[x].Length; y < yMax; y++)
                {
                    SymbolType typeNew = Symbol.GetSymbolType(board[x][y]._symbolValue);
                    if (_typeToReplace == typeNew && board[x][y]._symbolValue != _currentReplacement._value)
                    {
                        // The board array is changed in place, so whatever reads the board after
                        // this event sees the replaced symbols.
                        board[x][y] = new SymbolSpriteData(_currentReplacement, false);
                        _triggeredPositions.Add(new SymbolPosition(x, y));
                    }
                }
            }
        }
    }
}
