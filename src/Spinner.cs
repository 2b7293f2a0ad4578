using System;
using UnityEngine;

/// <summary>
/// The busy spinner shown while a purchase runs.
/// </summary>
public class Spinner : MonoBehaviour
{
	public enum Style
	{
	}

	public void SetStyle(Style style)
	{
		throw new NotImplementedException();
	}
}
