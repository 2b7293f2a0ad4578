/*
 * A window for choosing the current quest's difficulty (star index). Start fills one row per star
 * with its difficulty text, its bet amount and a state taken from the level's maximum stars.
 * SetQuestDifficulty stores the change as a pending action. The action runs at once unless the
 * current quest has progress; then the confirm popup runs it through ConfirmDifficultyChange. The
 * chosen star takes effect only when the window hides, which starts the current quest anew at that
 * difficulty.
 */
using UnityEngine;
using System;

public class QuestDifficultyWindow : WindowV2
{
    [Serializable]
    public class QuestInfo
    {
        public enum State
        {
            Selectable,
            Selected,
            Locked,
        }
        public TextBoxProxy _diffictultyText;
        public TextBoxProxy _betText;
        public GameObject _selectable;
        public GameObject _selected;
        public GameObject _locked;

        /// <summary>
        /// Starts as Selectable, the enum's first value.
        /// </summary>
        private State _state;

        public void SetState(State state)
        {
            // A locked row ignores every later call, so SetQuestDifficulty's loop can't unlock it.
            if (_state == State.Locked) return;
            _selectable.SetActive(state == State.Selectable);
            _selected.SetActive(state == State.Selected);
            _locked.SetActive(state == State.Locked);
            _state = state;
        }
    }
    public QuestInfo[] _questInfo;
    public GameObject _confirmPopup;
    public GameObject _rewardPopup;
    public TextBoxProxy _rewardTitle;
    public QuestChestInfo.View _rewardInfo;
    public TextBoxProxy _unlock2;
    public TextBoxProxy _unlock3;

    private Action _onConfirm;
    /// <summary>
    /// Star index chosen in this window; it differs from the running quest's only after a confirmed
    /// change.
    /// </summary>
    private int _selectedStarIndex;

    void Start()
    {
        _confirmPopup.SetActive(false);
        _rewardPopup.SetActive(false);

        var quest = QuestManager.instance.GetCurrentQuest();
        // The selection starts at the running quest's difficulty, so closing unchanged keeps it.
        _selectedStarIndex = quest._starIndex;
        var maxStars = QuestManager.instance.GetMaxStarsForLevel(quest._level);
        for (int i = 0; i < _questInfo.Length; i++)
        {
            var info = _questInfo[i];

            info._diffictultyText.text = Quest.GetDifficultyText(i);
            info._betText.text = quest.GetBetAmount(i).ToString("N0");
            // Example: with maxStars 2, rows 0 and 1 stay open and row 2 is locked because 2 + 1 >
            // 2.
            info.SetState(i + 1 > maxStars ? QuestInfo.State.Locked :
                quest._starIndex == i ? QuestInfo.State.Selected : QuestInfo.State.Selectable);
        }

        var unlockString = "Unlock at Level {0:N0}";
        _unlock2.text = string.Format(unlockString, QuestManager.instance._unlockLevel2);
        _unlock3.text = string.Format(unlockString, QuestManager.instance._unlockLevel3);
    }

    protected override void OnBeforeHide()
    {
        var quest = QuestManager.instance.GetCurrentQuest();

        // Only a changed star restarts the quest; closing unchanged leaves it alone.
        if (quest._starIndex != _selectedStarIndex)
        {
            QuestManager.instance.SetStarIndex(_selectedStarIndex, true);
            QuestManager.instance.StartNewQuest(QuestManager.instance.GetCurrentQuest());
        }
    }

    public void SetQuestDifficulty(int starIndex)
    {
        _onConfirm = () =>
                     {
                         // The pending action clears itself first, so a later confirm with no new
                         // request does nothing.
                         _onConfirm = null;

                         for (int i = 0; i < _questInfo.Length; i++)
                         {
                             _questInfo[i].SetState(starIndex == i ?
                                 QuestInfo.State.Selected :
                                 QuestInfo.State.Selectable);
                         }
                         _selectedStarIndex = starIndex;
                     };

        var quest = QuestManager.instance.GetCurrentQuest();

        if (quest._starIndex != starIndex) // we are wanting to change the star, ask if we want to waste our current quest points
        {
            // Zero progress has nothing to lose, so the change applies without asking.
            if (quest._progress > 0)
            {
                SetConfirmPopupActive(true);
            }
            else
            {
                _onConfirm();
            }
        }
        else if (_selectedStarIndex != starIndex) // you reopened the window and switched back
        {
            _onConfirm();
        }
    }

    public void SetConfirmPopupActive(bool active)
    {
        _confirmPopup.SetActive(active);
    }

	public void ShowRewardPopup(int starIndex)
	{
		var info = QuestManager.instance.GetChestInfo(starIndex);

		// The title takes the chest name plus " Reward Chest".
		_rewardTitle.text = info._name + " Reward Chest";
		_rewardInfo.Fill(info);
    	_rewardPopup.SetActive(true);
	}

    public void ConfirmDifficultyChange()
    {
        if(_onConfirm != null)
        {
            _onConfirm();
        }
        // The popup closes whether or not an action was pending.
        SetConfirmPopupActive(false);
    }
}
