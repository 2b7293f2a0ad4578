using System;
using UnityEngine;

/// <summary>
/// The tournament lobby: the running tournament's name, prize pool and time left, and its
/// leaderboard, a TournamentLeaderboardRow a rank. Opening it posts the player's score, and the
/// server's answer fills the rows.
/// </summary>
public class TournamentLobbyWindow : WindowV2
{
	public TextBoxProxy _title;
	public TextBoxProxy _prizePool;
	public TextBoxProxy _timeLeft;
	public TournamentLeaderboardRow _rowPrefab;
	public Transform _rowsRoot;

	protected override void OnBeforeShow()
	{
		base.OnBeforeShow();

		TournamentDataManager tdm = TournamentDataManager.instance;
		Tournament tournament = TournamentDataManager._data ?? tdm.GetRunningTournament(null);
		if (tournament != null)
		{
			TimeSpan left = tournament.endTime - ServerTimeManager.instance.GetServerTimeUtcNow();
			_title.text = tournament.displayName;
			_prizePool.text = tournament.prizePool.ToString("N0");
			_timeLeft.text = string.Format("{0}d {1:00}:{2:00}:{3:00}", left.Days, left.Hours, left.Minutes, left.Seconds);
		}

		tdm.LeaderboardUpdated += Fill;
		if (tdm._leaderboard != null)
		{
			Fill(tdm._leaderboard);
		}
		tdm.PostTournamentScore(false, false);
	}

	protected override void OnBeforeHide()
	{
		base.OnBeforeHide();
		TournamentDataManager.instance.LeaderboardUpdated -= Fill;
	}

	private void Fill(LeaderboardRank[] ranks)
	{
		foreach (Transform row in _rowsRoot)
		{
			Destroy(row.gameObject);
		}
		foreach (LeaderboardRank rank in ranks)
		{
			TournamentLeaderboardRow row = Instantiate(_rowPrefab, _rowsRoot);
			row.gameObject.name = "Rank" + (rank.r + 1);
			row.Fill(rank);
		}
	}
}
