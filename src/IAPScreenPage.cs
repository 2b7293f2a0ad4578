/*
 * Builds the coin or gem packages, chosen by _pageType, through the shared IAPScreenV2 instance
 * once this page starts.
 */
using UnityEngine;


public class IAPScreenPage : MonoBehaviour {
	public enum PageType {
		Coins,
		Gems
	}

	public PageType _pageType;

	// Use this for initialization
	void Start () {
		IAPScreenV2 iapScreen = IAPScreenV2.instance;
		if( _pageType == PageType.Coins ) {
			iapScreen.CreateCoinPackages();
		} else {
			iapScreen.CreateGemPackages();
		}
	}
}
