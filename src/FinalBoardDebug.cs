/*
 * Shows a debug panel listing each reel's final symbols after every spin. Start fills the panel
 * once and subscribes Populate to the model's end-of-spin event, and OnDestroy removes that
 * subscription so the model stops calling into a destroyed panel. Populate rereads the final board
 * from the symbol collection model, destroys the reel objects from the last fill, and builds one
 * reel object per board column with one text box per symbol. The toggle methods only change the
 * panel's visibility and opacity.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalBoardDebug : MonoBehaviour
{
    public CanvasGroup			_canvasGroup;
    public Transform			_contentRoot;
    public GameObject			_reelPrefab;
    public TextBoxProxy			_symbolPrefab;
    /// <summary>
    /// Indexed as [reel][row]; it refers to the same array the model holds.
    /// </summary>
    private SymbolSpriteData[][]	_finalBoard;
    private List<GameObject>	_reels;

    private void Start					()
    {
		Populate						();
        SlotMachine.instance._model.OnEndOfSpin += Populate;
    }

    private void OnDestroy				()
    {
        SlotMachine.instance._model.OnEndOfSpin -= Populate;
    }

    private void GetBoard				()
    {
        _finalBoard = SlotMachine.instance._model._symbolCollectionManagerModel._finalBoard;
    }

    public void ToggleExpandCollapse	()
    {
        _contentRoot.gameObject.SetActive( !_contentRoot.gameObject.activeSelf );
    }

    public void ToggleTransparent		()
    {
        // Flips between fully opaque and 0.7; any alpha other than exactly 1.0 goes back to 1.0.
        _canvasGroup.alpha = _canvasGroup.alpha == 1.0f ? 0.7f : 1.0f;
    }

    public void Populate()
    {
        // Finding symbol ids instead of trusting indexes into the symbol list.
        GetBoard();

        // This returns before _reels is touched, so while the model has no board the reels from
        // the last fill stay on screen.
        if ( _finalBoard == null )
        {
            return;
        }

        if ( _reels != null )
        {
            foreach ( GameObject g in _reels )
            {
                Destroy( g );
            }
        }

        _reels = new List<GameObject>();
        for ( var reelIndex = 0; reelIndex < _finalBoard.Length; reelIndex++ )
        {
            _reels.Add( Instantiate( _reelPrefab ) );
            _reels[reelIndex].transform.SetParent( _contentRoot, false );

            // symIndex from the board is used directly as an index into this view list, so the
            // view must return at least as many symbols per reel as the board has rows.
            var symbols = ReelManagerView.instance.GetSymbols( reelIndex, false );

            for ( var symIndex = 0; symIndex < _finalBoard[reelIndex].Length; symIndex++ )
            {
                var sym = Instantiate( _symbolPrefab );
                var symValue = _finalBoard[reelIndex][symIndex]._symbolValue;
                var symbol = SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbolForSymbolId( symValue );
                // Text is appended to whatever the prefab's text box already holds.
                sym.text = sym.text + symbol._name + "\n" + symValue;
                // Extra lines appear only for a non-negative _TallPos; for example, a view symbol
                // at tall position 1 adds its view value and "_tallPos: 1" under the model name
                // and id.
                if ( symbols[symIndex]._TallPos > -1 )
                {
                    sym.text = sym.text + "\n" + symbols[symIndex]._SymbolValue + "\n_tallPos: " + symbols[symIndex]._TallPos;
                }
                sym.transform.SetParent( _reels[reelIndex].transform, false );
            }
        }
    }

    public void Hide					()
    {
        Destroy( gameObject );
    }
}
