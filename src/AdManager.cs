/*
 * Removes its own game object as soon as the component awakens.
 */
using UnityEngine;

public class AdManager : MonoBehaviour 
{
	void Awake()
	{
		Destroy(gameObject);
	}
}
