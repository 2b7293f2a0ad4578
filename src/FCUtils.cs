using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Null-safe helpers for objects in the scene.
/// </summary>
public static class FCUtils
{
	/// <summary>
	/// Instantiates the prefab as a child of parent. With resetTransform the copy sits at the
	/// parent's origin (local position zero, no rotation, scale one); otherwise it keeps the
	/// prefab's local position, rotation and scale under the parent.
	/// </summary>
	public static Transform InstantiateAsChild(Transform prefab, Transform parent, bool resetTransform = false)
	{
		Transform t = Object.Instantiate(prefab);
		t.SetParent(parent, false);

		if (resetTransform)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}

		return t;
	}

	/// <summary>
	/// Instantiates the prefab at the world position.
	/// </summary>
	public static Transform InstantiateAt(Transform prefab, Vector3 position)
	{
		Transform t = Object.Instantiate(prefab);
		t.position = position;
		return t;
	}

	/// <summary>
	/// Sets the object active or inactive; does nothing when it is null.
	/// </summary>
	public static void SafeSetStatus(this GameObject go, bool status)
	{
		if (go != null)
		{
			go.SetActive(status);
		}
	}

	/// <summary>
	/// Sets the component's object active or inactive; does nothing when it is null.
	/// </summary>
	public static void SafeSetStatus(this Component component, bool status)
	{
		if (component != null)
		{
			component.gameObject.SetActive(status);
		}
	}

	/// <summary>
	/// The component of type T on the object, added first when there is none.
	/// </summary>
	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		T found = component.GetComponent<T>();
		return found != null ? found : component.gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Shows the first object and hides the second; null ones are skipped.
	/// </summary>
	public static void SafeSetStatusInv(GameObject on, GameObject off)
	{
		on.SafeSetStatus(true);
		off.SafeSetStatus(false);
	}

	/// <summary>
	/// Runs the action on each item in order.
	/// </summary>
	public static void Map<T>(this IEnumerable<T> items, System.Action<T> action)
	{
		foreach (T item in items)
		{
			action(item);
		}
	}

	/// <summary>
	/// Starts the object's particle systems (and its children's) again from their beginning, with
	/// none of their particles left.
	/// </summary>
	public static void RewindParticleSystems(GameObject go)
	{
		foreach (ParticleSystem system in go.GetComponentsInChildren<ParticleSystem>(true))
		{
			system.Stop(false);
			system.Clear(false);
			system.Play(false);
		}
	}

	/// <summary>
	/// Starts the animations playing on the object's skeletons (and its children's) again from
	/// their beginning.
	/// </summary>
	public static void RewindSkeletonAnimations(GameObject go)
	{
		foreach (Spine.Unity.SkeletonAnimation skeleton in go.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true))
		{
			Spine.TrackEntry entry = skeleton.state != null ? skeleton.state.GetCurrent(0) : null;
			if (entry != null)
			{
				entry.TrackTime = 0f;
			}
		}
	}
}
