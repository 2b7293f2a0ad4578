/*
 * Stores one LobbyConfig as a ScriptableObject asset that can be created from Unity's Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class LobbyConfigAsset : ScriptableObject
{
	public LobbyConfig _config;
}
