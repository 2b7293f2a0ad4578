using UnityEngine;

/// <summary>
/// The machine's voice: exclamations of the game's voice pack.
/// </summary>
public class ReelSpinAudio : MonoBehaviour
{
	/// <summary>
	/// One of the voice pack's exclamations, after the delay.
	/// </summary>
	public void PlayRandomExclamation(float delay)
	{
		AudioVoPack pack = AudioPlayer.instance._globalVo;
		FCSoundClip clip = pack != null ? pack.GetRandomExclamation() : null;
		if (clip != null)
		{
			AudioPlayer.instance.PlaySoundEffect(clip, delay);
		}
	}
}
