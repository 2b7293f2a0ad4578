/*
 * Reads the outline intensity from the target Image's material once at start and writes that same
 * value back every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteOutlineMask : MonoBehaviour 
{
	public GameObject _SpriteOutlineMaskGameObject;
	
	private Image _image;
	private float _maxIntensity;

	void Start () 
	{
		this._image = this._SpriteOutlineMaskGameObject.GetComponent<Image>();
		this._maxIntensity = this._image.material.GetFloat ("_OutlineIntensity");
	}

	void Update ()
	{
		this._image.material.SetFloat ("_OutlineIntensity", this._maxIntensity);
	}
}
