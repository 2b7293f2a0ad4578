using UnityEngine;

/// <summary>
/// The bonus wheel's pointer at the top. As the wheel turns clockwise under it, it tells the wheel
/// which slice it points at (_lastPass: the slice last passed into) and whose peg its tip touches
/// (_lastHit: a little ahead), clicking the peg sound at each peg while the wheel spins. Slice i sits
/// i slices clockwise from the top at rotation 0, with rotation 0 in the middle of slice 0.
/// </summary>
public class BonusWheelPointer : MonoBehaviour
{
	public BonusWheel _wheel;

	/// <summary>
	/// Degrees ahead of the pointer's middle that its tip reaches.
	/// </summary>
	public float _tipReach = 0.5f;

	int _numSlices;

	void Update()
	{
		if (_numSlices == 0)
		{
			_numSlices = _wheel._spinRoot.GetComponentsInChildren<BonusWheelSlice>().Length;
			if (_numSlices == 0)
			{
				return;
			}
		}

		float sliceDistance = 360f / _numSlices;
		float turned = -_wheel._spinRoot.rotation;
		_wheel._lastPass = SliceAt(turned, sliceDistance);

		int hit = SliceAt(turned + _tipReach, sliceDistance);
		if (hit != _wheel._lastHit)
		{
			_wheel._lastHit = hit;
			if (_wheel._spinning)
			{
				AudioPlayer.instance.PlaySoundEffect(_wheel._pegSound);
			}
		}
	}

	int SliceAt(float turned, float sliceDistance)
	{
		int slice = (int)System.Math.Floor((turned + sliceDistance / 2f) / sliceDistance) % _numSlices;
		return slice < 0 ? slice + _numSlices : slice;
	}
}
