using UnityEngine;

/// <summary>
/// A tk2d button as the game's bars use it.
/// </summary>
public class tk2dFcButtonWrapper : MonoBehaviour
{
}
