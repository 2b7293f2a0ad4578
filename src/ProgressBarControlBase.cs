using UnityEngine;

/// <summary>
/// A bar showing a value: the kinds of bar (a scaled transform, a sliced sprite, ...) each size
/// their fill for a value between 0 and 1.
/// </summary>
public abstract class ProgressBarControlBase : MonoBehaviour
{
	public abstract void SetValueRange(float minVal, float maxVal);

	public abstract void SetValue(float percent, bool immediate = false, float overrideDelay = 0f);
}
