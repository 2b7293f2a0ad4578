/*
 * Shows a sliding popup for one finished daily challenge, then pays it out with a coin flight.
 * ShowPopup sets the static block flag and loads the prefab asynchronously, and Init fills the
 * view and slides the panel in. Update refreshes the reset countdown once a second and calls Hide
 * when the auto-close time passes. Hide flies coins to the balance: the first hit pays the reward,
 * the last hit lifts the block and slides the panel out, and destroying the window asks the
 * manager for the next finished quest.
 */
using UnityEngine;
using System;
using DG.Tweening;
public class DailyChallengePopupWindow : MonoBehaviour
{
    /// <summary>
    /// Pairs each quest type with the icon its view shows; set in the inspector.
    /// </summary>
    [System.Serializable]
    public class QuestTypes
    {
        public Quest.Type _questType;
        public Sprite _icon;
    }

    /// <summary>
    /// True from ShowPopup until the coins' last hit, which keeps the manager from opening another
    /// popup meanwhile.
    /// </summary>
    public static bool _isBlocked { get; private set; }

    public QuestTypes[] _questTypes;
    public DailyChallengeView _view;

    public Vector2 _hideOffset;
    public RectTransform _root;
    public float _animTime;

    public Transform _coinEmit;
    public Projectiles _coins;

    public TextBoxProxy _timerText;

    public float _autoCloseSeconds;

    Quest _quest;

    Vector2 _originalPos;
    bool _hiding;
    /// <summary>
    /// Whole seconds of Time.time at the last timer refresh.
    /// </summary>
    int _lastUpdateTime;

    DateTime _autoCloseTime;

    public static void ShowPopup(Quest quest)
    {
        // Set before the load starts, because the window doesn't exist until the callback runs.
        _isBlocked = true;
        AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.dailyChallengePopup, true,
                        (GameObject go) =>
                        {
                            DailyChallengePopupWindow window = go.GetComponent<DailyChallengePopupWindow>();
                            window.Init(quest);
                        });
    }
    public void Init(Quest quest)
    {
        _quest = quest;

        // If no entry matches the quest type, the view is left uninitialised.
        foreach (QuestTypes questType in _questTypes)
        {
            if (questType._questType == _quest._type)
            {
                _view.Init(quest, questType._questType, questType._icon);
            }
        }

        transform.SetParent(LobbyTopBar.instance.transform);

        _originalPos = _root.anchoredPosition;
        // The panel starts offset by _hideOffset and tweens back; if the tween is killed early,
        // the panel snaps to its resting place.
        _root.anchoredPosition = _originalPos + _hideOffset;
        _root.DOAnchorPos(_originalPos, _animTime).OnKill(delegate {
            _root.anchoredPosition = _originalPos;
        });

        _autoCloseTime = DateTime.UtcNow.AddSeconds(_autoCloseSeconds);
    }

    void Update()
    {
        // Truncating to whole seconds refreshes the label once per second.
        int time = (int)Time.time;
        if (time > _lastUpdateTime)
        {
            _lastUpdateTime = time;
            TimeSpan timeLeft = DailyChallengeManager.GetResetTimeLeft();
            if (timeLeft.TotalSeconds < 0)
            {
                timeLeft = new TimeSpan(0);
            }
            // Hours are total hours, so more than a day shows as e.g. 25:00:00, and 1 hour 5
            // minutes 9 seconds shows 01:05:09.
            _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds);

            if (DateTime.UtcNow > _autoCloseTime)
            {
                Hide();
            }
        }
    }

    public void Hide()
    {
        if (_hiding)
        {
            return;
        }
        _hiding = true;

        Projectiles proj = _coins;
        // Detached so the coin flight outlives the window, which is destroyed on the last hit.
        proj.transform.SetParent(null);
        proj.Emit(_coinEmit.transform.position, CreditBalance.instanceTotalCredits._coinTarget.position, new Projectiles.EmitParams()
            .SetEmitCount(10)
            .SetEmitRate(10)
            .OnStart(delegate () {
                SpriteRenderer spriteRenderer = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
                FCUtils.SafeSetStatus(spriteRenderer, false);
            })
            .OnFirstHit(GiveReward)
            .OnLastHit(delegate() {
                // Cleared before the window is destroyed, so the CheckForComplete run from
                // OnDestroy can open the next popup.
                _isBlocked = false;
                _root.DOAnchorPos(_originalPos + _hideOffset, _animTime).OnComplete(delegate {
                    // Destroyed on completion or on kill, so an interrupted slide-out still
                    // removes the window.
                    Destroy(gameObject);
                }).OnKill(delegate {
                    Destroy(gameObject);
                });
                Destroy(proj.gameObject);
            }));
    }

    void GiveReward()
    {
        DailyChallengeManager.GiveRewardForQuest(_quest);
        CreditBalance.instanceTotalCredits.AddCredits(
            _quest.GetCoinWinnings(),
            false,
            false,
            CreditBalanceModel.Giver.SlotMachineWin
        );

    }

    public void ShowDailyChallengeWindow()
    {
        if (_hiding)
        {
            return;
        }

        DailyChallengeWindow.TryShowWindow();
    }

    void OnDestroy()
    {
        DailyChallengeManager.CheckForComplete();
    }
}
