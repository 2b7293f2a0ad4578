/*
 * On Awake, sets the local scale of each listed object whose target matches the screen: widescreen
 * or tablet by Brain._widescreen, or a custom entry whose width-to-height ratio approximately
 * equals Brain._aspectRatio. Entries with no object are skipped.
 */
using System;
using UnityEngine;

public class CustomAspectRatioScale : MonoBehaviour {	
	
	public enum TargetAspect
	{
		Widescreen,
		Tablet,
		Custom
	}
	
	[Serializable]
	public class ObjectEntry
	{ 
		public TargetAspect _aspect;
		
		public GameObject _gameObject;
		public Vector3 _scale;

        // for custom usage
        public Vector2 _customSize;
        /// <summary>
        /// Width divided by height of _customSize, e.g. 4 by 3 gives 1.3333; Mathf.Approximately
        /// needs a near-exact match.
        /// </summary>
        public float _aspectRatio    // property
        {
            get { return _customSize.x / _customSize.y; }
        }
	}

    public ObjectEntry[] _objects;

	// Use this for initialization
	void Awake () {
		foreach(var obj in _objects)
		{
			if(Brain._widescreen && obj._aspect == TargetAspect.Widescreen && obj._gameObject != null)
			{
				obj._gameObject.transform.localScale = obj._scale;
			}
			
			if(!Brain._widescreen && obj._aspect == TargetAspect.Tablet && obj._gameObject != null)
			{
				obj._gameObject.transform.localScale = obj._scale;
			}

            if(obj._aspect == TargetAspect.Custom
                && Mathf.Approximately(Brain._aspectRatio, obj._aspectRatio)
                && obj._gameObject != null)
            {
                obj._gameObject.transform.localScale = obj._scale;
            }
		}
	}
}
