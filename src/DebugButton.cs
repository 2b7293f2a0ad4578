using UnityEngine;

/// <summary>
/// A button of the admin debug pages.
/// </summary>
public class DebugButton : MonoBehaviour
{
}
