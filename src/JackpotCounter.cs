using System;
using UnityEngine;

/// <summary>
/// The progressive jackpot counter on a lobby card.
/// </summary>
public class JackpotCounter : MonoBehaviour
{
	public void Set(Tournament tournament, string key, double amount)
	{
		throw new NotImplementedException();
	}
}
