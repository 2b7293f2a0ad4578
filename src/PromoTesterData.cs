/*
 * A MonoBehaviour component that holds a single public PromoInfo reference.
 */
using UnityEngine;

public class PromoTesterData : MonoBehaviour {

	public PromoInfo _promoInfo;
}
