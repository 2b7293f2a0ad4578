/*
 * Passes the Image sprite's texture rect, scaled to 0–1 UV, to the material's _Rect on Awake and
 * every OnGUI call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteOutliner2 : MonoBehaviour 
{

	void Awake() 
	{
		this.updateTextureRect ();
	}

	void OnGUI ()
	{
		this.updateTextureRect ();
	}

	void updateTextureRect ()
	{
		Image image = gameObject.GetComponent<Image>();
		Sprite sprite = image.sprite;

		// Min and max corners are divided by texture size, e.g. pixels 64–128 of 256 give
		// 0.25–0.5.
		Vector4 _rect = new Vector4 (
			sprite.textureRect.min.x / sprite.texture.width, 
			sprite.textureRect.min.y / sprite.texture.height, 
			sprite.textureRect.max.x / sprite.texture.width, 
			sprite.textureRect.max.y / sprite.texture.height);

		image.material.SetVector("_Rect", _rect);
	}

}
