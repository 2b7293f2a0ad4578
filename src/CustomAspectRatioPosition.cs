/*
 * On Awake, moves each listed object whose target aspect matches the screen, as Brain._widescreen
 * reports it, to its stored position. With _useRectTransform set, the position goes to
 * anchoredPosition, which keeps only x and y. Objects without a RectTransform are skipped in that
 * case. Otherwise the local position is set. Entries that do not match are untouched.
 */
using System;
using UnityEngine;

public class CustomAspectRatioPosition : MonoBehaviour
{
	public enum TargetAspect
	{
		Widescreen,
		Tablet
	}
	
	[Serializable]
	public class ObjectEntry
	{ 
		public TargetAspect _aspect;
		
		public GameObject _gameObject;
        /// <summary>
        /// Chooses anchoredPosition over localPosition for UI objects.
        /// </summary>
        public bool _useRectTransform;
		public Vector3 _position;
	}
	
	public ObjectEntry[] _objects;
	
	void Awake()
	{
		foreach(var obj in _objects)
		{
			if(!Brain._widescreen && obj._aspect == TargetAspect.Tablet)
			{
				if (obj._useRectTransform)
				{
                    RectTransform rtTmp = obj._gameObject.GetComponent<RectTransform>();
                    if (rtTmp != null)
                    {
                        rtTmp.anchoredPosition = obj._position;
                    }
				}
				else
				{
					obj._gameObject.transform.localPosition = obj._position;
				}
			}
			
			if(Brain._widescreen && obj._aspect == TargetAspect.Widescreen)
			{
                if(obj._useRectTransform)
                {
                    RectTransform rtTmp = obj._gameObject.GetComponent<RectTransform>();
                    if(rtTmp !=null)
                    {
                        rtTmp.anchoredPosition = obj._position;
                    }
				}
				else
				{
					obj._gameObject.transform.localPosition = obj._position;
				}
			}
		}
	}
}
