using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The street the taxi drives down behind the reels: a row of blocks moving toward the cameras,
/// each passed block going back to the far end. A turn block added at the far end turns the taxi's
/// cameras when the taxi reaches it (TaxiController.Turn); the taxi waits while they turn and the
/// turn block is taken off once passed.
/// </summary>
public class StreetBlockController : MonoBehaviour
{
	public Transform _blockPrefab;
	/// <summary>
	/// A right turn; a left turn is the same block mirrored.
	/// </summary>
	public Transform _turnBlockPrefab;
	public int _numBlocks = 4;
	public float _blockLength = 20f;
	public float _speed = 10f;

	List<Transform> _blocks = new List<Transform>();
	Dictionary<Transform, float> _turns = new Dictionary<Transform, float>();
	float _turning;

	void Start()
	{
		for (int i = 0; i < _numBlocks; i++)
		{
			AddBlock(_blockPrefab);
		}
	}

	Transform AddBlock(Transform prefab)
	{
		Transform block = FCUtils.InstantiateAsChild(prefab, transform, true);
		block.localPosition = new Vector3(0f, 0f, FarEnd());
		_blocks.Add(block);
		return block;
	}

	float FarEnd()
	{
		return _blocks.Count > 0 ? _blocks[_blocks.Count - 1].localPosition.z + _blockLength : 0f;
	}

	public void AddTurnBlock(bool right)
	{
		Transform block = AddBlock(_turnBlockPrefab);
		block.localScale = new Vector3(right ? 1f : -1f, 1f, 1f);
		_turns[block] = right ? 90f : -90f;
		FC.Debug.Log("StreetBlockController.AddTurnBlock: " + (right ? "right" : "left") + " turn " + _blocks.Count + " blocks ahead");
	}

	void Update()
	{
		if (_turning > 0f)
		{
			_turning -= Time.deltaTime;
			return;
		}
		Vector3 step = new Vector3(0f, 0f, _speed * Time.deltaTime);
		foreach (Transform block in _blocks)
		{
			block.localPosition -= step;
		}

		Transform first = _blocks[0];
		float degrees;
		if (first.localPosition.z <= 0f && _turns.TryGetValue(first, out degrees) && degrees != 0f)
		{
			_turns[first] = 0f;
			_turning = TaxiController.instance.Turn(degrees);
			FC.Debug.Log("StreetBlockController: the taxi turns " + degrees + " degrees for " + _turning + "s");
		}
		if (first.localPosition.z <= -_blockLength)
		{
			_blocks.RemoveAt(0);
			if (_turns.Remove(first))
			{
				Destroy(first.gameObject);
			}
			else
			{
				first.localPosition = new Vector3(0f, 0f, FarEnd());
				_blocks.Add(first);
			}
		}
	}
}
