/*
 * On Awake, deactivates each listed object whose target aspect does not match the screen:
 * normal-only objects on widescreen, widescreen-only ones otherwise. Matching objects are left as
 * they are.
 */
using System;
using UnityEngine;

public class CustomAspectRatioObjects : MonoBehaviour
{
	public enum TargetAspect
	{
		WidescreenOnly,
		NormalOnly
	}
	
	[Serializable]
	public class ObjectEntry
	{ 
		public TargetAspect _aspect;
		
		public GameObject _gameObject;
	}
	
    public ObjectEntry[] _objects;

    private  void Awake()
    {
        foreach(var obj in _objects)
		{
			if(Brain._widescreen && obj._aspect == TargetAspect.NormalOnly)
			{
                obj._gameObject.SetActive(false);
			}
			
			if(!Brain._widescreen && obj._aspect == TargetAspect.WidescreenOnly)
			{
                obj._gameObject.SetActive(false);
			}
		}
    }
}
