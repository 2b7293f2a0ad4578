/*
 * Shows one page and fades its tab button out while fading the others in; Start opens the gem tab
 * instantly when IAPScreenV2._showGems is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using System;

public class IAPScreenTabs : MonoBehaviour {


	[Serializable] public class Page {
		public GameObject _root;
		public Image _buttonImage;
	}

	public Page[] _pages;

	public float _animTime;
	
	// Use this for initialization
	void Start () {
		ShowTab( IAPScreenV2._showGems ? 1 : 0, true);
	}

	public void ShowTab( int index ) {
		ShowTab( index, false );
	}

	public void ShowTab( int index, bool instant ) {
		// An index outside the range hides every page.
		for( int i = 0; i < _pages.Length; i++ ) {
			bool show = i == index;
			Page page = _pages[i];
			page._root.SetActive( show );
			page._buttonImage.DOFade( show ? 0.0f : 1.0f, instant ? 0f : _animTime );
		}
	}
}
