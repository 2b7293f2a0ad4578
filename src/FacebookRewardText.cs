/*
 * Shows the tuning value _fbcr with thousands separators on wake.
 */
using UnityEngine;
[RequireComponent(typeof(TextBoxProxy))]
public class FacebookRewardText : MonoBehaviour
{
	
	private void Awake ()
	{
		GetComponent<TextBoxProxy>().text = TuningDataManager._data._fbcr.ToString("N0");
	}
}
