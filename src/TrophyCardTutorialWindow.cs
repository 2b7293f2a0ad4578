/*
 * A paged tutorial window. On show it fills its example cards from CardManagerModel.AllCards, and
 * ShowPage keeps one panel and its dot active, with each arrow hidden at its end of the pages.
 * Hiding with _giveCards set opens the trophy card grant window, and destroying it with _onTop set
 * restores the black layer order.
 */
using UnityEngine;

public class TrophyCardTutorialWindow : WindowV2
{
    public GameObject _leftArrow;
    public GameObject _rightArrow;
    public GameObject[] _pageDots;
    public GameObject[] _panels;
    public CollectableCardPrefab[] _cards;
    public int[] _cardNums;

    [HideInInspector]
    public bool _onTop;
    [HideInInspector]
    public bool _giveCards;

    int _currentPage = 0;

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        var cards = CardManagerModel.AllCards;

        for(int i = 0, count = _cards.Length; i < count; i++)
        {
            // _cardNums is paired with _cards by position and holds indices into AllCards.
            _cards[i].Set(cards[_cardNums[i]], 0, true);
        }

        _currentPage = 0;
        ShowPage(_currentPage);
    }

    public void ShowNextPage()
    {
        ShowPage(_currentPage+1);
    }

    public void ShowLastPage()
    {
        ShowPage(_currentPage-1);
    }

    void ShowPage(int pageNumber)
    {
        // Out-of-range pages are ignored, so tapping past either end leaves the current page as it
        // is.
        if(pageNumber >= 0 && pageNumber < _panels.Length)
        {
            for(int i = 0, count = _panels.Length; i < count; i++)
            {
                _panels[i].SetActive(i == pageNumber);
                // _pageDots is indexed alongside _panels, one dot for each panel.
                _pageDots[i].SetActive(i == pageNumber);
            }

            var showLeft = false;
            var showRight = false;
            if(pageNumber > 0)
            {
                showLeft = true;
            }

            if(pageNumber < _panels.Length-1)
            {
                showRight = true;
            }

            _leftArrow.SetActive(showLeft);
            _rightArrow.SetActive(showRight);

            _currentPage = pageNumber;
        }
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();
        if(_giveCards)
        {
            UiManager.instance.ShowTrophyCardGrantWindow(false, true);
        }
    }

    void OnDestroy()
    {
        if(_onTop)
        {
            UiManager.instance.RestoreBlackLayerOrder();
        }
    }
}
