using System;

/// <summary>
/// A set of conditions on a spin's outcome that a reel spin sequence requires.
/// </summary>
[Serializable]
public class ReelSpinConditionBlock
{
}
