/*
 * On destroy, passes the stored music AudioSource to AudioPlayer's fade with zero values and drops
 * the reference; Awake does nothing.
 */
using UnityEngine;

public class CustomAmbianceMusic : MonoBehaviour
{
    const float _VOLUME = 0.5f;

    AudioSource _musicSrc;
    FCSoundClip _music;

    void Awake()
    {
    }

	void OnDestroy()
	{
        if(_musicSrc == null)
        {
            return;
        }
        AudioPlayer.instance.FadeAudioSource(_musicSrc, 0, 0, 0, false, true, true);
        _musicSrc = null;
	}
}
