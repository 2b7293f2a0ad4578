/*
 * Shows the trophy card window for cards granted on this spin and waits until no window is
 * showing. Tutorial cards take priority over cards from random spins and level-ups.
 */
using System.Collections;

public class TrophyCardsFlow : FlowMechanics
{
	public override bool ShouldRun()
	{
		return CardManagerModel.GotRandomSpinCards ||
		       CardManagerModel.GotTutorialCards ||
		       CardManagerModel.GotCardsFromLevelUp;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		if (CardManagerModel.GotTutorialCards)
		{
			UiManager.instance.ShowTrophyCardTutorialWindow();
		}
		else
		{
			UiManager.instance.ShowTrophyCardGrantWindow();
		}

		// Waits on any open window, not only the one opened here.
		while (WindowManager.instance.IsShowingWindow())
		{
			yield return null;
		}
	}
}
