using UnityEngine;

/// <summary>
/// Asked after a big win: does the player enjoy the game? Yes opens the store's review page, no the
/// help and feedback. Asked when the tuning turns it on, once per player.
/// </summary>
public class ReviewQuestionnaireScreen : WindowV2
{
	public const string REVIEW_KEY = "review_popup";

	/// <summary>
	/// Set while the question is up (from the request until the window is gone); the spin's end
	/// waits on it.
	/// </summary>
	public static bool _showing;

	public static bool ShouldShowReviewQuestionnaireScreen()
	{
		TuningData tuning = TuningDataManager._data;
		return tuning != null && tuning.GetFlag(REVIEW_KEY) && !_showing && !DataPersister.instance._log.seenReviewQuestionnaire;
	}

	protected override void OnAfterShow()
	{
		base.OnAfterShow();
		DataPersister.instance._log.seenReviewQuestionnaire = true;
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.rate_us, sub5 = TrackingEventSub5.show.ToString(), cnt = 1 });
	}

	protected override void OnAfterHide()
	{
		base.OnAfterHide();
		_showing = false;
	}

	public void YesButtonClicked()
	{
		FC.Debug.Log("ReviewQuestionnaireScreen: enjoying the game, to the review page");
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.rate_us, sub5 = TrackingEventSub5.rate.ToString(), cnt = 1 });
		EtceteraAndroid.openReviewPageInPlayStore(false);
		TryHide(false);
	}

	public void NoButtonClicked()
	{
		FC.Debug.Log("ReviewQuestionnaireScreen: not enjoying the game, to the feedback");
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.rate_us, sub5 = TrackingEventSub5.close.ToString(), cnt = 1 });
		OptionsScreen.FeedbackButtonPressed(null, "Review Questionnaire");
		TryHide(false);
	}
}
