using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fake social party: the player ("You", always index 0) and the others, each in the party or
/// not, with two timers. An active player gives a reward (bonus points, OnPlayerGiveReward) each
/// time their reward timer runs out; a player's stay timer makes them leave, and an empty seat is
/// taken by a new player from the tuning's names when its timer runs out.
/// </summary>
public class FakeSocialSlotsPartyModel
{
	/// <summary>
	/// Seconds between an active player's rewards, and between a seat's joins and leaves.
	/// </summary>
	public const float REWARD_MIN = 15f;
	public const float REWARD_MAX = 40f;
	public const float STAY_MIN = 45f;
	public const float STAY_MAX = 120f;

	public class Player
	{
		public SocialSlotsPlayer _player;
		public bool _active;
		public float _rewardTime;
		public float _stayTime;

		public Player(SocialSlotsPlayer player, bool active)
		{
			_player = player;
			_active = active;
		}
	}

	public List<Player> _players = new List<Player>();
	public FakeSocialSlotsPartyView _view;
	public FakeSocialSlotsParty _manager;

	/// <summary>
	/// An active player (by index) gives a reward.
	/// </summary>
	public event Action<int> OnPlayerGiveReward;

	public void AddPlayer(Player player)
	{
		ScheduleReward(player);
		ScheduleStay(player);
		_players.Add(player);
	}

	public bool IsPlayerNameActive(string name)
	{
		return _players.Exists(p => p._active && p._player.name == name);
	}

	/// <summary>
	/// Every active player whose reward time has come gives a reward.
	/// </summary>
	public void CheckForRewards()
	{
		for (int i = 1; i < _players.Count; i++)
		{
			Player player = _players[i];
			if (player._active && Time.time >= player._rewardTime)
			{
				ScheduleReward(player);
				GiveReward(i);
			}
		}
	}

	/// <summary>
	/// Players whose stay is over leave; empty seats whose time has come get a new player.
	/// </summary>
	public void CheckForPartyLeaveJoin()
	{
		for (int i = 1; i < _players.Count; i++)
		{
			Player player = _players[i];
			if (Time.time < player._stayTime)
			{
				continue;
			}

			if (player._active)
			{
				player._active = false;
				ScheduleStay(player);
				ZENLANIX.Debug.Log("FakeSocialSlotsPartyModel: " + player._player.name + " left");
			}
			else
			{
				player = _manager.CreateRandomPlayer(true);
				ScheduleReward(player);
				ScheduleStay(player);
				_players[i] = player;
				_manager.AnnounceNewPlayer(i, player._player.name);
				ZENLANIX.Debug.Log("FakeSocialSlotsPartyModel: " + player._player.name + " joined");
			}
			_view.FillSlot(i, player);
		}
	}

	/// <summary>
	/// Holds every timer back by the time (while the player cannot see the party).
	/// </summary>
	public void AddTimeToPlayerTimers(float time)
	{
		foreach (Player player in _players)
		{
			player._rewardTime += time;
			player._stayTime += time;
		}
	}

	/// <summary>
	/// Every player's next reward is a full interval away again (after a bonus game).
	/// </summary>
	public void ResetRewardTimes()
	{
		foreach (Player player in _players)
		{
			ScheduleReward(player);
		}
	}

	/// <summary>
	/// The first active player gives a reward now.
	/// </summary>
	public void ForceReward()
	{
		int index = _players.FindIndex(1, p => p._active);
		if (index > 0)
		{
			ScheduleReward(_players[index]);
			GiveReward(index);
		}
	}

	void GiveReward(int index)
	{
		ZENLANIX.Debug.Log("FakeSocialSlotsPartyModel: " + _players[index]._player.name + " gives a reward");
		if (OnPlayerGiveReward != null)
		{
			OnPlayerGiveReward(index);
		}
	}

	static void ScheduleReward(Player player)
	{
		player._rewardTime = Time.time + UnityEngine.Random.Range(REWARD_MIN, REWARD_MAX);
	}

	static void ScheduleStay(Player player)
	{
		player._stayTime = Time.time + UnityEngine.Random.Range(STAY_MIN, STAY_MAX);
	}
}
