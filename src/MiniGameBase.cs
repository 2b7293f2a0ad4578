using UnityEngine;

/// <summary>
/// A bonus game started from the slot machine.
/// </summary>
public class MiniGameBase : MonoBehaviour
{
}
