using UnityEngine;

/// <summary>
/// The tournament results screen; saving waits while it is still paying out experience or coins.
/// </summary>
public class TournamentResultsScreenFCE : MonoBehaviour
{
	public static TournamentResultsScreenFCE instance;

	public bool _xpSpewing;
	public bool _coinsSpewing;

	void Awake()
	{
		instance = this;
	}
}
