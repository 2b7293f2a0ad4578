/*
 * Shows one daily challenge quest as a description, a coin reward, a "progress/quantity" label and
 * a fill bar whose width is scaled between a minimum and the bar's authored width. The
 * three-argument Init sets the quest type and icon and then calls Init(quest). Init(quest) stores
 * the quest, writes the description, records the bar's full width and calls UpdateProgress.
 * UpdateProgress can be called again at any time to refresh from the quest's current state. The
 * description depends on _questType, so the type must be set before Init(quest) runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeView : MonoBehaviour {
    public Quest.Type _questType;
    public RectTransform _progressBarFill;
    public TextBoxProxy _descriptionText;
    public TextBoxProxy _progressBarText;
    public TextBoxProxy _rewardText;
    public GameObject _rewardCoins;
    public GameObject _rewardComplete;
    public Image _icon;
    public float _minBarWidth;

    Quest _quest;
    float _progressBarFillWidth;

    public void Init(Quest quest, Quest.Type questType, Sprite icon) {
        _questType = questType;
        if(_icon != null) {
            _icon.sprite = icon;
        }
        Init(quest);
    }

    public void Init(Quest quest) {
        _quest = quest;
        _descriptionText.text = GetDescriptionText();
        if(_progressBarFill != null && _progressBarFillWidth == 0f) {
            // The bar's authored width is captured as the 100% width on the first Init only; a
            // later Init would read the width UpdateProgress last set.
            _progressBarFillWidth = _progressBarFill.sizeDelta.x;
        }
        UpdateProgress();
    }

    public void UpdateProgress() {
        _rewardText.text = _quest.GetCoinWinnings().ToString("N0");
        _progressBarText.text = string.Format("{0}/{1}", _quest._progress, _quest._quantity);
        if(_progressBarFill != null) {
            // The width runs from _minBarWidth up to the captured full width: with min 20, full
            // 220 and percent 0.5 the bar is 20 + 200 * 0.5 = 120. The height is kept. The percent
            // is capped at 1, so overshooting progress does not widen the bar past full.
            _progressBarFill.sizeDelta = new Vector2(_minBarWidth + (_progressBarFillWidth - _minBarWidth) * (float)_quest.GetProgressPercent(false), _progressBarFill.sizeDelta.y);
            // With no progress at all the bar is hidden, so the minimum width does not show as a
            // sliver.
            _progressBarFill.gameObject.SetActive(_quest._progress > 0);
        }
        if(_rewardComplete != null) {
            bool complete = _quest.IsComplete();
            // The coin reward and the complete marker are shown in turn: one is active exactly
            // when the other is not.
            _rewardComplete.SetActive(complete);
            _rewardCoins.SetActive(!complete);
        }
    }

    public string GetDescriptionText() {
        // The quantity comes from GetQuantity, which returns the tier quantity unchanged for
        // daily-challenge quests. Any type not listed here shows "Not Supported".
        switch (_questType) {
            case Quest.Type.SpinX:
                return string.Format("Spin {0:N0} Times", _quest.GetQuantity());
            case Quest.Type.BigWinX:
                return string.Format("{0:N0} Big Wins", _quest.GetQuantity());
            case Quest.Type.FreeSpinXTriggers:
                return string.Format("{0:N0} Free Spins", _quest.GetQuantity());
            case Quest.Type.PinataX:
                return string.Format("Collect Pinata {0:N0} Times", _quest.GetQuantity());
            case Quest.Type.CompleteOthers:
                return string.Format("Complete {0:N0} Challenges", _quest.GetQuantity());
            default:
                return "Not Supported";
        }
    }

    /// <summary>
    /// Asks WindowManager to show the daily challenge window prefab named in GameSettings, passing
    /// BusyBehaviour.Queue.
    /// </summary>
    public static void TryShowWindow() {
        WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.dailyChallengeWindow, null, BusyBehaviour.Queue, 0);
    }
}
