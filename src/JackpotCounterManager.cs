using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The jackpot counters of the game. A tournament key in _blockUpdateKeys holds its counter at the
/// amount given while a bonus game is paying that jackpot out.
/// </summary>
public class JackpotCounterManager : MonoBehaviour
{
	public static JackpotCounterManager instance;

	public Dictionary<string, double> _blockUpdateKeys = new Dictionary<string, double>();

	void Awake()
	{
		instance = this;
	}
}
