using System;
using UnityEngine;

/// <summary>
/// An image with a text next to it.
/// </summary>
public class ImageAndTextBox : MonoBehaviour
{
	public void Set(string text)
	{
		throw new NotImplementedException();
	}
}
