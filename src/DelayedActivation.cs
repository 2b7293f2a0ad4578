using System.Collections;
using UnityEngine;

/// <summary>
/// Turns its object's content on after a delay: the content is on unless Activate is called,
/// which holds it off for _delay seconds.
/// </summary>
public class DelayedActivation : MonoBehaviour
{
	public GameObject[] _content = new GameObject[0];
	public float _delay = 0.1f;

	public void Activate()
	{
		StartCoroutine(ActivateCor());
	}

	private IEnumerator ActivateCor()
	{
		foreach (GameObject go in _content)
		{
			go.SetActive(false);
		}
		yield return new WaitForSeconds(_delay);
		foreach (GameObject go in _content)
		{
			go.SetActive(true);
		}
	}
}
