/*
 * Places this object midway between two scene objects found by name, at Start or from the context
 * menu. _effectAxis chooses which axes may move.
 */
using UnityEngine;

public class PositionBetween : MonoBehaviour
{
	public string _leftObjectName;
	public string _rightObjectName;
	public Vector3 _effectAxis;
	public bool _relative = false;
	public Vector3 _relativeMult = new Vector3(1, 1, 1);

	// Use this for initialization
	void Start ()
	{
		Position();
	}

	[ContextMenu("Position")]
	void Position ()
	{
		GameObject leftObject = GameObject.Find(_leftObjectName);
		GameObject rightObject = GameObject.Find(_rightObjectName);

		// If either name finds no object, nothing moves.
		if (leftObject != null && rightObject != null)
		{
			Transform transform = this.transform;
			Vector3 position = Vector3.zero;

			if (_relative)
			{
				// Relative mode uses half the offset and adds it to the current position, so each
				// call moves the object again. For example, with left at (0,0,0), right at (4,2,0)
				// and _effectAxis (1,0,0), absolute mode sets x to 2 and keeps y and z, while
				// relative mode adds 2 * _relativeMult.x to x.
				position = (rightObject.transform.position - leftObject.transform.position) / 2f;
			}
			else
			{
				position = (rightObject.transform.position - leftObject.transform.position) / 2f + leftObject.transform.position;
			}

			if (_relative)
			{
				// An axis counts as masked only when its component is exactly 0; any other value,
				// negative included, enables it.
				if (_effectAxis.x == 0)
				{
					position.x = 0;
				}
				if (_effectAxis.y == 0)
				{
					position.y = 0;
				}
				if (_effectAxis.z == 0)
				{
					position.z = 0;
				}

				position = new Vector3(position.x * _relativeMult.x, position.y * _relativeMult.y, position.z * _relativeMult.z);
				transform.position += position;
			}
			else
			{
				if (_effectAxis.x == 0)
				{
					position.x = transform.position.x;
				}
				if (_effectAxis.y == 0)
				{
					position.y = transform.position.y;
				}
				if (_effectAxis.z == 0)
				{
					position.z = transform.position.z;
				}

				transform.position = position;
			}
		}
	}
}
