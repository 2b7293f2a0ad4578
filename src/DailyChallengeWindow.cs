/*
 * Hosts the daily challenge views, each of which is bound to one quest type. When the window
 * shows, each view whose type has an entry in DailyChallengeManager._questDict gets that quest,
 * and the window subscribes to OnChallengesReset so those views refresh after a reset. Hiding
 * removes the subscription, so show and hide must stay paired. Update rewrites the reset countdown
 * once per whole second.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class DailyChallengeWindow : WindowV2 {
    public DailyChallengeView[] _views;
    public TextBoxProxy _timerText;

    DateTime _endDate;
    int _lastUpdateTime;

    protected override void OnBeforeShow() {
        var challenges = DailyChallengeManager._questDict;
        foreach (DailyChallengeView view in _views) {
            if (challenges.ContainsKey(view._questType)) {
                view.Init(challenges[view._questType]);
            }
        }
        DailyChallengeManager.OnChallengesReset += UpdateViewProgress;
    }

    protected override void OnBeforeHide() {
        DailyChallengeManager.OnChallengesReset -= UpdateViewProgress;
    }

    void UpdateViewProgress() {
        foreach (DailyChallengeView view in _views) {
            // Only the views OnBeforeShow initialised have a quest.
            if (DailyChallengeManager._questDict.ContainsKey(view._questType)) {
                view.UpdateProgress();
            }
        }
    }

    void Update() {
        int time = (int)Time.time;
        // Time.time is truncated to whole seconds, so the text is rebuilt at most once a second
        // and not every frame.
        if (time > _lastUpdateTime) {
            _lastUpdateTime = time;
            TimeSpan timeLeft = DailyChallengeManager.GetResetTimeLeft();
            // Total hours are floored instead of using Hours, so times over a day do not wrap: 1
            // day 1 h 3 m 7 s shows as 25:03:07.
            _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);
        }
    }

    public static void TryShowWindow() {
        WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.dailyChallengeWindow, null, BusyBehaviour.Queue, 0);
    }
}
