using UnityEngine;

/// <summary>
/// A street obstacle of the taxi scene that is only scenery (a trash can).
/// </summary>
public class EnvironmentalStreetObstacle : MonoBehaviour
{
}
