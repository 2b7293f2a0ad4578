/*
 * Restarts a particle burst and, if ObjectToFade is set, briefly shows that object, fading and
 * enlarging it before hiding it again. Awake caches the opacity id, shared material and scale;
 * Start fetches the particle system that Play uses.
 */
using UnityEngine;
using System.Collections;

public class AutospinFX : MonoBehaviour {
	
	private ParticleSystem ps;
	
	// Use this for initialization
	void Start () {
		ps = gameObject.GetComponent<ParticleSystem>();
		if (ObjectToFade != null)
			ObjectToFade.SetActive(false);
	}

	Material fadingMat;
	Vector3 originalSize;

	int _Opacity;
	void Awake(){
		_Opacity = Shader.PropertyToID ("_GlobalOpacity");
		if (ObjectToFade != null) {
			// This is the shared material, so the opacity set on it reaches every renderer that
			// uses it.
			fadingMat = ObjectToFade.GetComponent<Renderer> ().sharedMaterial;
			originalSize = ObjectToFade.transform.localScale;
		}
	}

	public GameObject ObjectToFade;
	
	public void Play(){
		ps.Clear ();
		ps.Play ();
		if (ObjectToFade == null)
			return;
		ObjectToFade.SetActive(true);
		fadingMat.SetFloat (_Opacity, 1);
		// A fade still running is dropped; the new one grows from the size captured in Awake.
		StopAllCoroutines ();
		StartCoroutine (fading ());
	}
	
	IEnumerator fading(){
        FC.Debug.LogWarning("playing");
		float value = 1;
		float fadingTime = 0.6f;

		// Opacity falls linearly from 1 to 0 over 0.6 s while the scale nears 1.3 times the
		// original (1 + 0.6/2).
		for (float i=0; i< fadingTime; i += Time.deltaTime) {
			value = 1 - ( i / fadingTime);
			fadingMat.SetFloat (_Opacity, value);
            ObjectToFade.transform.localScale = originalSize * (1f + i/2);
			yield return null;
		}
        ObjectToFade.transform.localScale = originalSize;
        ObjectToFade.SetActive(false);
        FC.Debug.LogWarning("active false");
        yield return null;

	}
}
