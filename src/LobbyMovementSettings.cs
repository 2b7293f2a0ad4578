using System;

/// <summary>
/// How the lobby scroll slows down, and the scroll speeds at which presses and drops on tiles
/// still count as clicks.
/// </summary>
[Serializable]
public class LobbyMovementSettings
{
	public float _thresholdSpeedForDecelerationRateChange;
	public float _decelerationRateWhenMovingSlow;
	public float _normalDecelerationRate;
	public float _thresholdForHighSpeedClicks;
	public float _thresholdForLowSpeedClicks;
}
