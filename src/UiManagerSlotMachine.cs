using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The slot machine's UI: spin and bet buttons, the bet shown, win display and the next reward
/// slider.
/// </summary>
public class UiManagerSlotMachine : MonoBehaviour
{
    public NextRewardSlider _nextRewardSlider;
    public Button _spinButton;
    public Button _betDownButton;
    public Button _betUpButton;
    public Button _maxBetButton;
    public TextBoxProxy _betText;

    /// <summary>
    /// Turns auto spin on and off; its effect plays as auto spin starts.
    /// </summary>
    public Button _autoSpinButton;
    public AutospinFX _autospinFX;

    /// <summary>
    /// The banner that tells of a new top bet, shown for NEW_BET_SHOW_TIME seconds.
    /// </summary>
    public TextBoxProxy _newBetUnlocked;
    const float NEW_BET_SHOW_TIME = 3f;

    /// <summary>
    /// The free spins' texts and UI (their winnings), shown during free spins.
    /// </summary>
    public GameObject _freeSpinsTexts;
    public CanvasGroup _freeSpinUi;

    void Awake()
    {
        _spinButton.onClick.AddListener(() => Handle_spinButtonButtonDownEventInternal(false));
        _betDownButton.onClick.AddListener(() => SlotMachine.instance.ChangeBetIndex(-1, true));
        _betUpButton.onClick.AddListener(() => SlotMachine.instance.ChangeBetIndex(1, true));
        // MAX BET waits for the spin to end, as BET+ and BET- do (a quest's own max bet may come during a spin's reward flow).
        _maxBetButton.onClick.AddListener(() => { if (!SlotMachine.instance.IsSpinningOrEndOfSpin) SlotMachine.instance.BetMax(); });
        _autoSpinButton.onClick.AddListener(() => SlotMachine.instance.SetAutoSpin(!SlotMachine.instance._isAutoSpinning));
    }

    /// <summary>
    /// The spin button: starts a spin (a quick stop one when asked), or stops the reels at once
    /// while they spin; nothing while the button is locked.
    /// </summary>
    public void Handle_spinButtonButtonDownEventInternal(bool quickStop)
    {
        if (!_spinButton.interactable)
        {
            return;
        }
        SlotMachine machine = SlotMachine.instance;
        if (machine._isSpinning)
        {
            ReelSpinManager.instance.QuickStop();
        }
        else
        {
            machine.SpinReels(quickStop);
        }
    }

    public void ShowBet(double amount)
    {
        _betText.text = amount.ToString("N0");
    }

    /// <summary>
    /// The spin button reads the free spins left, or SPIN when there are none.
    /// </summary>
    public void SetSpinButtonText(int freeSpins)
    {
        _spinButton.GetComponentInChildren<TextBoxProxy>().text = freeSpins > 0 ? freeSpins + " FREE SPINS" : "SPIN";
    }

    /// <summary>
    /// The auto spin button reads what a tap does next; the effect plays when auto spin starts.
    /// </summary>
    public void ShowAutoSpin(bool autoSpin)
    {
        _autoSpinButton.GetComponentInChildren<TextBoxProxy>().text = autoSpin ? "STOP" : "AUTO";
        if (autoSpin && _autospinFX != null)
        {
            _autospinFX.Play();
        }
    }

    /// <summary>
    /// The spin and auto spin buttons, which stop or start spins.
    /// </summary>
    public void SetSpinButtonStatus(bool status)
    {
        _spinButton.interactable = status;
        _autoSpinButton.interactable = status;
    }

    public void ToggleFreeSpinsTexts(bool status)
    {
        _freeSpinsTexts.SetActive(status);
    }

    /// <summary>
    /// Shows or hides the free spins' UI, fading over 0.3 s unless instant.
    /// </summary>
    public void SetFreeSpinUiEnabled(bool status, bool instant)
    {
        _freeSpinUi.gameObject.SetActive(true);
        if (instant)
        {
            _freeSpinUi.alpha = status ? 1f : 0f;
            _freeSpinUi.gameObject.SetActive(status);
        }
        else
        {
            _freeSpinUi.DOFade(status ? 1f : 0f, 0.3f).OnComplete(() => _freeSpinUi.gameObject.SetActive(status));
        }
    }

    public void SetButtonStatus(bool status)
    {
        _spinButton.interactable = status;
        _betDownButton.interactable = status;
        _betUpButton.interactable = status;
        _maxBetButton.interactable = status;
    }

    /// <summary>
    /// Fades the machine's UI (its canvas group) to the alpha over the time; at once when 0.
    /// </summary>
    public void SetUIAlpha(float alpha, float time = 0f)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        DOTween.Kill(cg);
        if (time <= 0f)
        {
            cg.alpha = alpha;
        }
        else
        {
            cg.DOFade(alpha, time);
        }
    }

    /// <summary>
    /// A level up opened a higher bet: the banner names it for a while.
    /// </summary>
    public void ShowNewBetUnlocked()
    {
        double[] bets = SlotMachine.instance._model._betAmounts;
        _newBetUnlocked.text = "New bet unlocked: " + bets[bets.Length - 1].ToString("N0");
        _newBetUnlocked.gameObject.SetActive(true);
        StopCoroutine("HideNewBetUnlocked");
        StartCoroutine("HideNewBetUnlocked");
    }

    IEnumerator HideNewBetUnlocked()
    {
        yield return new WaitForSeconds(NEW_BET_SHOW_TIME);
        _newBetUnlocked.gameObject.SetActive(false);
    }
}
