/*
 * Shares one camera through a static instance set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Reels3dCamera : MonoBehaviour {
	public Camera _main;
	public static Reels3dCamera instance;

	void Awake() {
		Reels3dCamera.instance = this;
	}

	void OnDestroy() {
		Reels3dCamera.instance = null;
	}
}
