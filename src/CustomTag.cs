using UnityEngine;

/// <summary>
/// A free-form tag on an object, for scripts that look objects up by what they are (e.g. "divider").
/// </summary>
public class CustomTag : MonoBehaviour
{
	public string _tag;
}
