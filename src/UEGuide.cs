/*
 * Shows a guide window while the expanding bet UI is open. The window is removed on collapse, on
 * spin start and on destruction. Awake subscribes to the slot machine's bet-change and spin-start
 * events and to the bet UI's expand and collapse events. The single _higherBetTutorial reference
 * is the shared state: non-null means a window is on screen, and every handler checks it before
 * acting. Bet changes refill the open window with the new amount.
 */
using UnityEngine;

public class UEGuide : MonoBehaviour
{
    public UEGuideWindow _higherBetTutorialPrefab;
    public UEGuideWindow _higherBetTutorialTabletPrefab;

    private SlotMachine _sm;
    private SlotMachineModel _smModel;
    private UEThemeSaves _saves;
    private BetExpandingUI _betUI;

    private bool _readyToShow;
    private UEGuideWindow _higherBetTutorial;

    private void Awake()
    {
        _sm = SlotMachine.instance;
        _smModel = _sm._model;
        _saves = _smModel.GetCustomMechanics<UEThemeSaves>();

        _sm.OnBetAmountChange += OnBetAmountChange;
        _sm.OnSpinStart += OnSpinStart;

        // Without this UI, no expand event ever arrives, so no guide is ever shown; the bet and
        // spin handlers stay subscribed but have nothing to act on.
        _betUI = _sm._uiManagerSlotMachine.GetComponentInChildren<BetExpandingUI>();
        if (_betUI != null)
        {
            _betUI.OnExpand += BetOnExpand;
            _betUI.OnCollapse += BetOnCollapse;
        }
        else
        {
            FC.Debug.LogError("Expanding bet ui not found");
        }
    }

    private void OnDestroy()
    {
        _sm.OnBetAmountChange -= OnBetAmountChange;
        _sm.OnSpinStart -= OnSpinStart;

        if (_betUI != null)
        {
            _betUI.OnExpand -= BetOnExpand;
            _betUI.OnCollapse -= BetOnCollapse;
        }

        // Hiding here lets the window animate out and destroy itself after this component is gone.
        Hide();
    }

    private void OnBetAmountChange(double newBet)
    {
        if (_higherBetTutorial != null)
            _higherBetTutorial.Fill(newBet);
    }

    private void BetOnExpand()
    {
        // Guards against stacking a second window while the first is shown.
        if (_higherBetTutorial == null)
            ShowGuide();
    }

    private void BetOnCollapse()
    {
        Hide();
    }

    private void ShowGuide()
    {
        var tutorialPrefab = _higherBetTutorialPrefab;

        // Non-widescreen layouts use the tablet prefab.
        if (!Brain._widescreen)
            tutorialPrefab = _higherBetTutorialTabletPrefab;

        // A missing prefab leaves the reference null, so no window is considered shown.
        if (tutorialPrefab != null)
        {
            _higherBetTutorial = Instantiate(tutorialPrefab);
            HighlightBetButton(true);
            // The bet is divided by ten before shortening; a bet of 5000 displays the short form
            // of 500.
            _higherBetTutorial._containerValue.text = HelperMethods.ConvertToShortNumberNotation3(_smModel._currentBetAmount / 10d);
        }
    }

    private void OnSpinStart()
    {
        Hide();
    }

    private void Hide()
    {
        // The reference is dropped at once, so the hiding window destroys itself and a new expand
        // shows a new guide.
        if (_higherBetTutorial != null)
        {
            _higherBetTutorial.Hide();
            _higherBetTutorial = null;
            HighlightBetButton(false);
        }
    }

    private void HighlightBetButton(bool highlight)
    {
    }
}
