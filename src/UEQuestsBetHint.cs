/*
 * Shows a hint while the bet UI is expanded and the current quest does not accept the current bet.
 * Start subscribes to bet changes and to expand and collapse. _expanded tracks whether the bet UI
 * is open, so bet changes re-check ShouldShow only while it is open. The hint is instantiated once
 * and then reused through Show and Hide, not destroyed.
 */
using UnityEngine;

public class UEQuestsBetHint : MonoBehaviour
{

    [SerializeField] private AnimatedBehaviour _hintPrefab;
    [SerializeField] private AnimatedBehaviour _hintPrefabTablet;

    private SlotMachine _sm;
    private SlotMachineModel _smModel;
    private BetExpandingUI _betUI;
    private AnimatedBehaviour _hint;

    private bool _expanded;

    void Start() {
        _sm = SlotMachine.instance;
        _smModel = _sm._model;

        _sm.OnBetAmountChange += OnBetAmountChange;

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
        // _sm is set in Start, so it can still be null if the object is destroyed before Start
        // runs.
        if (_sm != null)
            _sm.OnBetAmountChange -= OnBetAmountChange;

        if (_betUI != null)
        {
            _betUI.OnExpand -= BetOnExpand;
            _betUI.OnCollapse -= BetOnCollapse;
        }

        Hide();
    }

    private void BetOnExpand()
    {
        _expanded = true;
        Show();
    }

    private void BetOnCollapse()
    {
        _expanded = false;
        Hide();
    }

    private void OnBetAmountChange(double d) {
        if (_expanded) {
            if (ShouldShow()) {
                Show();
            } else {
                Hide();
            }
        }
    }

    private void Show() {
        // Leaves an already visible hint alone; bet changes hide it through OnBetAmountChange.
        if (!ShouldShow()) return;

        if (_hint == null)
        {
            // Widescreen uses _hintPrefab; other layouts use the tablet prefab.
            var p = Brain._widescreen ? _hintPrefab : _hintPrefabTablet;
            if (p != null)
            {
                _hint = Instantiate(p);
            }
        }

        if (_hint != null)
        {
            // Called on every qualifying event, even when the hint is already showing.
            _hint.Show(null);
        }
    }

    private void Hide() {
        if (_hint != null)
        {
            _hint.Hide(null);
        }
    }

    private bool ShouldShow() {
        var bet = _smModel.GetBetAmount();
        var q = QuestManager.instance.GetCurrentQuest();
        // The result is false when there is no quest, when its type is None, or when the quest
        // accepts the bet. Only a real quest that rejects the bet yields true.
        if (q == null || q._type == Quest.Type.None || q.IsValidBet(bet)) return false;

        return true;
    }
}
