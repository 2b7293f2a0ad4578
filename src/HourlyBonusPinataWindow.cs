using System;

/// <summary>
/// The hourly bonus pinata window; raises OnPinataPlay when the pinata is played and
/// OnPinataComplete when it is done.
/// </summary>
public class HourlyBonusPinataWindow : WindowV2
{
	public static event Action OnPinataPlay;
	public static event Action OnPinataComplete;
}
