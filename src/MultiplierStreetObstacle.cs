using UnityEngine;

/// <summary>
/// A street obstacle of the taxi scene that carries a multiplier (a trash can with one).
/// </summary>
public class MultiplierStreetObstacle : MonoBehaviour
{
}
