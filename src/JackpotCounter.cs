using UnityEngine;

/// <summary>
/// The progressive jackpot counter on a lobby card.
/// </summary>
public class JackpotCounter : MonoBehaviour
{
	public TextBoxProxy _text;

	/// <summary>
	/// The jackpot's key: the progressive tournament's, or the one kept from the last.
	/// </summary>
	public string _key { get; private set; }

	/// <summary>
	/// Shows the live progressive tournament's prize pool, or without one the amount kept for the
	/// key; a jackpot a bonus game is paying out stays at the amount it is held at.
	/// </summary>
	public void Set(Tournament tournament, string key, double amount)
	{
		_key = tournament != null ? tournament.key : key;
		double value = tournament != null ? tournament.prizePool : amount;

		double held;
		if (JackpotCounterManager.instance != null && _key != null && JackpotCounterManager.instance._blockUpdateKeys.TryGetValue(_key, out held))
		{
			value = held;
		}

		if (_text != null)
		{
			_text.text = value.ToString("N0");
		}
	}
}
