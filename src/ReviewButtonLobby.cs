using UnityEngine;

/// <summary>
/// The lobby's button asking for a review of the game: up while the tuning asks for reviews and
/// the player has not gone to the review page from it; a tap opens the store's review page.
/// </summary>
public class ReviewButtonLobby : MonoBehaviour
{
	public bool ShouldShowButton()
	{
		TuningData tuning = TuningDataManager._data;
		return tuning != null && tuning.GetFlag(ReviewQuestionnaireScreen.REVIEW_KEY) && !DataPersister.instance._log.reviewButtonUsed;
	}

	public void OnClick()
	{
		FC.Debug.Log("ReviewButtonLobby: to the review page");
		DataPersister.instance._log.reviewButtonUsed = true;
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.rate_us, sub5 = TrackingEventSub5.rate.ToString(), cnt = 1 });
		EtceteraAndroid.openReviewPageInPlayStore(false);
	}
}
