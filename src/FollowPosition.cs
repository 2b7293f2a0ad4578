using UnityEngine;

/// <summary>
/// Keeps this object at another object's position, every frame after that one has moved.
/// </summary>
public class FollowPosition : MonoBehaviour
{
	public Transform _posToFollow;

	void LateUpdate()
	{
		if (_posToFollow != null)
		{
			transform.position = _posToFollow.position;
		}
	}
}
