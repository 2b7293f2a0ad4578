using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The machine's bet panel that opens out from the bet button: a tap on the button opens or closes
/// the panel of bets, and the theme's hints follow it through OnExpand and OnCollapse.
/// </summary>
public class BetExpandingUI : MonoBehaviour
{
	public Button _button;
	public GameObject _panel;

	public event Action OnExpand;
	public event Action OnCollapse;

	void Awake()
	{
		_panel.SetActive(false);
		_button.onClick.AddListener(Toggle);
	}

	void Toggle()
	{
		bool expand = !_panel.activeSelf;
		_panel.SetActive(expand);
		Action cb = expand ? OnExpand : OnCollapse;
		if (cb != null)
		{
			cb();
		}
	}
}
