/*
 * Shows one tab at a time: each Tab swaps its button sprite and toggles its root, and _defaultTab
 * is selected in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericTabManager : MonoBehaviour
{
	[System.Serializable]
	public class Tab
	{
		public Image _buttonImage;
		public GameObject _tabRoot;

		public Sprite _active;
		public Sprite _inactive;

		public void SetActive(bool active)
		{
			_buttonImage.sprite = active ? _active : _inactive;
			_tabRoot.SetActive(active);
		}
	}

	public Tab[] _tabs;
	public int _defaultTab;

	private void Awake()
	{
		SelectTab(_defaultTab);
	}

	/// <summary>
	/// An index outside the array leaves every tab inactive.
	/// </summary>
	public void SelectTab(int index)
	{
		for(int i = 0; i < _tabs.Length; ++i)
		{
			_tabs[i].SetActive(i == index);
		}
	}
}
