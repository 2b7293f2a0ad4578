/// <summary>
/// The "new version available" dialog; sends the player to the game's store page.
/// </summary>
public class UpdateDialog : WindowV2
{
	public static void GoToAppStore()
	{
		FC.Debug.Log("UpdateDialog: to the store page");
		EtceteraAndroid.openReviewPageInPlayStore(false);
	}
}
