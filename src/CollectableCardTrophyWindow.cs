/*
 * Runs a two-page trophy window: a list of every trophy, and a detail page for one trophy with the
 * cards it needs. OnBeforeShow builds the list, sets up the shared _selectedTrophyCards list, and
 * routes each trophy's click to ShowTrophyPage. ShowTrophyPage hides the list, instantiates a
 * large trophy plus one card tile per required card, and records them. ShowAllTrophiesPage
 * destroys those recorded objects and shows the list again. It therefore expects ShowTrophyPage to
 * have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectableCardTrophyWindow : WindowV2
{
    [HeaderAttribute("Prefabs")]
    public TrophyPrefab _trophyPrefab;
    public CollectableCardPrefab _cardPrefab;
    public Transform _bgVfx;

    [HeaderAttribute("All Trophies Page")]
    public GameObject _allTrophiesRoot;
    public Transform _trophiesRoot;
    public Transform _bgVfxRoot;
    public TextBoxProxy _seasonPrizeText;
    public GameObject _timerRoot;
    public TextBoxProxy _seasonTimerText;

    [HeaderAttribute("Trophy Page")]
    public GameObject _trophiesPanel;
    public Transform _displayedTrophyRoot;
    public Transform _cardsNeededRoot;
    public GameObject _trophyIncompleteRoot;
    public TextBoxProxy _trophyRewardText;
    public TextBoxProxy _trophyNameText;
    public GameObject _trophyCompleteRoot;

    /// <summary>
    /// Both fields hold only the objects created by the current detail page, so they can be
    /// destroyed on return.
    /// </summary>
    private TrophyPrefab _selectedTrophy;
    private List<CollectableCardPrefab> _selectedTrophyCards;

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();

        _allTrophiesRoot.SetActive(true);
        _trophiesPanel.SetActive(false);

        var trophies = CardManagerModel.AllTrophies;
        for (int i = 0, n = trophies.Count; i < n; i++)
        {
            Transform itemT = FCUtils.InstantiateAsChild(_trophyPrefab.transform, _trophiesRoot);
            TrophyPrefab item = itemT.GetComponent<TrophyPrefab>();
            // List entries pass true for both trailing flags, while the detail page passes false
            // for both.
            item.SetTrophy(trophies[i], CardManagerModel.IsTrophyCompleted(trophies[i]._number), CardManagerModel.GetTrophyProgress(trophies[i]), true, true);
            item._onTrophyClick += ShowTrophyPage;
        }

        _selectedTrophyCards = new List<CollectableCardPrefab>();

        FCUtils.InstantiateAsChild(_bgVfx, _bgVfxRoot, false);

        // Format N0 gives whole numbers with group separators, so 12500 shows as 12,500 in
        // cultures that use a comma.
        _seasonPrizeText.text = "<sprite=0> " + CardManagerModel.GetSeasonPrizeAmount().ToString("N0");
        if (CardManagerModel.ShowSeasonEndTimer())
        {
            _timerRoot.SetActive(true);
            _seasonTimerText.text = CardManagerModel.GetDaysRemainingInSeason() + " Days";
        }
        else
        {
            _timerRoot.SetActive(false);
        }
    }

    private void ShowTrophyPage(Trophy trophy)
    {
        _allTrophiesRoot.SetActive(false);
        _trophiesPanel.SetActive(true);

        Transform itemT = FCUtils.InstantiateAsChild(_trophyPrefab.transform, _displayedTrophyRoot);
        _selectedTrophy = itemT.GetComponent<TrophyPrefab>();
        // Completion is read once and drives the visible root, the reward text and every card's
        // forceActive flag.
        var isCompleted = CardManagerModel.IsTrophyCompleted(trophy._number);
        _selectedTrophy.SetTrophy(trophy, isCompleted, CardManagerModel.GetTrophyProgress(trophy), false, false);

        _trophyNameText.text = trophy._trophyName;
        if (isCompleted)
        {
            _trophyCompleteRoot.SetActive(true);
            _trophyIncompleteRoot.SetActive(false);
        }
        else
        {
            _trophyCompleteRoot.SetActive(false);
            _trophyIncompleteRoot.SetActive(true);
            // The reward is only shown while the trophy is unfinished.
            _trophyRewardText.text = "<sprite=0> " + trophy._completionReward.ToString("N0");
        }

        var allCards = CardManagerModel.AllCards;
        for (int i = 0, n = trophy._requiredCards.Count; i < n; i++)
        {
            Transform cardT = FCUtils.InstantiateAsChild(_cardPrefab.transform, _cardsNeededRoot);
            CollectableCardPrefab card = cardT.GetComponent<CollectableCardPrefab>();

            // Required cards are stored as indices, used both into AllCards and for the owned
            // count.
            var index = trophy._requiredCards[i];
            // Passing isCompleted as forceActive shows every card of a completed trophy as active,
            // even with count 0.
            card.Set(allCards[index], CardManagerModel.GetCardCount(index), isCompleted);
            _selectedTrophyCards.Add(card);
        }
    }

    // EVENTS

    public void ShowAllTrophiesPage()
    {
        Destroy(_selectedTrophy.gameObject);
        // Each card tile recorded by ShowTrophyPage is destroyed, and the list is cleared so the
        // next trophy starts empty.
        for(int i = 0, n = _selectedTrophyCards.Count; i < n; i++)
        {
            Destroy(_selectedTrophyCards[i].gameObject);
        }
        _selectedTrophyCards.Clear();

        _trophiesPanel.SetActive(false);
        _allTrophiesRoot.SetActive(true);
    }

    public void ShowTutorialWindow()
    {
        UiManager.instance.ShowTrophyCardTutorialWindow(true, false, "FSW", 99);
    }

    public void DebugGetCards()
    {
        // Calls GetRandomCards with 5, then opens the grant window.
        CardManagerModel.GetRandomCards(5);
        UiManager.instance.ShowTrophyCardGrantWindow(true, false);
    }

    private void OnDestroy()
    {
        UiManager.instance.UnloadAssets(0.5f);
    }
}
