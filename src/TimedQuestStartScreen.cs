/// <summary>
/// Shows the timed quest (a free max bet) the player is entering, with its seconds left; its
/// button starts the quest's timer and closes it.
/// </summary>
public class TimedQuestStartScreen : WindowV2 {
    public TextBoxProxy _secondsLeft;

    protected override void OnBeforeShow() {
        base.OnBeforeShow();
        _secondsLeft.text = QuestManager.instance.GetCurrentQuest().GetProgressText();
    }

    public void StartClicked() {
        QuestManager.instance.StartTimerForTimedQuest();
        TryHide(false);
    }
}
