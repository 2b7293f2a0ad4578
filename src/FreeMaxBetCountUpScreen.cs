/*
 * Plays the celebration after a free max bet: it fades congratulation text into a credit count-up
 * of the coins won. SetCoinTotal must be called before the screen shows, because it sets both the
 * amount and the count-up duration that CountUpCor uses. After the show, CountUpCor waits
 * _holdTime and then runs a fade sequence. At the start of that sequence it enables the screen
 * button, spawns a coin fountain, plays the end sound and starts the count-up. A click on the
 * screen removes the fountain, stops the sounds and hides the window. If the count-up is still
 * running, the click first cuts it short.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class FreeMaxBetCountUpScreen : WindowV2 {
    public float _holdTime = 1;
    public float _fadeInTime = .2f;
    public float _fadeOutTime = .4f;
    public CanvasGroup _congratsTexts;
    public CreditBalance _countUp;
    public WindowButton _screenButton;

    double _coinTotal;
    GameObject _coinFountain;
    float _countUpTime;
    GenericBigWinSounds _bigWinSounds;
    bool _countUpComplete;

    void Awake() {
        // The count-up text starts fully transparent so the sequence can fade it in.
        _countUp._textBox.FadeColor(0, 0, false);
        _screenButton.gameObject.SetActive(false);
        _bigWinSounds = SlotMachine.instance.GetMechanicsView<GenericBigWinSounds>();
    }

    protected override void OnAfterShow() {
        base.OnAfterShow();
        StartCoroutine(CountUpCor());
    }

    IEnumerator CountUpCor() {
        yield return new WaitForSeconds(_holdTime);

        Sequence countUpSequence = DOTween.Sequence();
        // The fade-out and fade-in are appended, so they run one after the other.
        // WaitForCompletion holds the coroutine for _fadeOutTime + _fadeInTime, which is 0.6 s
        // with the defaults.
        yield return countUpSequence.Append(_congratsTexts.DOFade(0, _fadeOutTime))
            .Append(_countUp._textBox.DOFade(1, _fadeInTime))
            .InsertCallback(0, () => {
                _screenButton.Init(this);
                _screenButton.gameObject.SetActive(true);

                //lil bit of confetti
                GameObject confettiPrefab = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
                if (confettiPrefab != null) {
                    _coinFountain = Instantiate(confettiPrefab);
                    // The fountain takes this window's x position, with y and z set to zero.
                    _coinFountain.transform.position = new Vector3(this.transform.position.x, 0, 0);
                }

                _bigWinSounds.PlayEndFreeSpinsSound(_coinTotal);

                // The count-up gets _countUpTime from SetCoinTotal as its duration, so the wait
                // below ends around the same time as the count-up.
                _countUp.AddCredits(_coinTotal, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, _countUpTime);
            }).WaitForCompletion();

        // The count-up began at the start of the sequence, so after the fades plus this wait it
        // has had at least its full duration.
        yield return new WaitForSeconds(_countUpTime);
        _countUpComplete = true;
    }

    public void SetCoinTotal(double amount) {
        _coinTotal = amount;
        // The win-to-bet ratio picks the big win tier: 240,000 won on a 24,000 bet is a ratio of
        // 10. That tier, together with the amount, sets how long the count-up runs.
        BigWinText.BigWinType bigWinType = BigWinText.GetBigWinType((float)amount / (float)SlotMachine.instance._model._lastBetAmount);
        _countUpTime = CreditBalance.AnimationTimeForWinAmountCountUp(bigWinType, amount);
    }

    public void ScreenClicked() {
        _screenButton.gameObject.SetActive(false);

        if (_coinFountain != null) {
            Destroy(_coinFountain);
        }

        _bigWinSounds.StopAllSounds();
        StartCoroutine(HideCor());
    }

    IEnumerator HideCor() {
        // If the count-up is still running, it is stopped and the screen holds for _holdTime, so
        // the player sees the result before the hide.
        if (!_countUpComplete) {
            _countUp.StopCreditsAnimation(false);
            yield return new WaitForSeconds(_holdTime);
        }
        TryHide(false);
    }
}
