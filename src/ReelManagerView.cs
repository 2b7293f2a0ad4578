using UnityEngine;

/// <summary>
/// The view side of the reel spin manager; Brain adds it to the manager's object.
/// </summary>
public class ReelManagerView : MonoBehaviour
{
}
