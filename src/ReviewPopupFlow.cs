using System.Collections;

public class ReviewPopupFlow : FlowMechanics, IRequireSlotMachine
{
	public SlotMachine _slotMachine { get; set; }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		_slotMachine = _flow._slotMachine;
	}

	public override bool ShouldRun()
	{
		// do not pop up ReviewQuestionnaireScreen during a Max Bet Promo since it's quite spammy and can be frustrating
		if (QuestManager.instance.IsFreeMaxBetQuest())
		{
			return false;
		}

		// do not pop up ReviewQuestionnaireScreen during a Tournament since players will want to immediately continue in progress competition
		if (TournamentDataManager.instance.TournamentActive(true))
		{
			return false;
		}

		// The popup is considered only when a big-win presentation follows: a main-game big win, a
		// bonus win at or above the big-win amount outside free spins, or a free-spin payout above
		// it after free spins end.
		if (_slotMachine._model._gotBigWin && !_slotMachine._isFreeSpinningOrWonFreeSpins || // don't turn BM2's "BIGWIN" feature post spin/mid browse inactivity into a "WIN!"
            _slotMachine._bonusGameWinnings >= _slotMachine._model.bigWinAmount && !_slotMachine._isFreeSpinningOrWonFreeSpins || // don't turn BM2's "BIGWIN" feature post main game mini game (and its win is bigger than marginal but less than the bigwin feature should have been) into an immediate "WIN!"
			_slotMachine._model._freeSpinPayout > _slotMachine._model.bigWinAmount && _slotMachine._doneFreeSpinning) // don't turn BM2's "BIGWIN" feature post free spin browse inactivity into a "HOT STREAK!"
		{
			// only pop ReviewQuestionnaireScreen if the player is going to receive a "BIGGER" win presentation
			return ReviewQuestionnaireScreen.ShouldShowReviewQuestionnaireScreen();
		}

		return false;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		// The flag is set before the screen opens, and the screen is expected to clear it,
		// otherwise this loop never ends.
		ReviewQuestionnaireScreen._showing = true;
		UiManager.instance.ShowReviewQuestionnaireScreen();
		while (ReviewQuestionnaireScreen._showing)
		{
			yield return null;
		}
	}
}
