using UnityEngine;

/// <summary>
/// A page of the paytable window.
/// </summary>
public class PaytablePage : MonoBehaviour
{
	public enum Layout
	{
		Paytable,
		Tournament,
		Tournament_Progressive
	}
}
