using UnityEngine;

/// <summary>
/// The quest difficulty buttons in the lobby.
/// </summary>
public class QuestStarSelect : MonoBehaviour
{
}
