/*
 * Builds a row of toggle bullets from a prefab under this object and marks one bullet as current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Pager : MonoBehaviour
{
	public Toggle _bulletPrefab;
	private List<Toggle> _bullets = new List<Toggle>();

	public void AddBullet()
	{
		if (_bulletPrefab != null)
		{
			Toggle toggle = Object.Instantiate<Toggle>(_bulletPrefab);
			toggle.gameObject.SetActive(true);
			toggle.transform.SetParent(gameObject.transform, false);

			_bullets.Add(toggle);
		}
	}

	public void Show(int index)
	{
		// An out-of-range index leaves every bullet as it was; otherwise only the bullet at index
		// is on.
		if(index >= 0 && index < _bullets.Count)
		{
			for(int i = 0; i < _bullets.Count; i++)
			{
				_bullets[i].isOn = (i == index);
			}
		}
	}
}
