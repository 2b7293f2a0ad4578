using UnityEngine;

/// <summary>
/// The busy spinner shown while a purchase runs.
/// </summary>
public class Spinner : MonoBehaviour
{
	public enum Style
	{
	}

	/// <summary>
	/// One look per style, in the order of Style; the chosen one shows.
	/// </summary>
	public GameObject[] _styles;

	public void SetStyle(Style style)
	{
		for (int i = 0; _styles != null && i < _styles.Length; i++)
		{
			_styles[i].SetActive(i == (int)style);
		}
	}
}
