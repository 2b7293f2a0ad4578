/*
 * Watches the attached particle system, including its children. Once no particles remain, it
 * deactivates or destroys either its own object or its parent, chosen by the flags. The check
 * starts again each time the component is enabled.
 */
using UnityEngine;
using System.Collections;

// AutoDestructing script with OnlyDeactivate function + Shuriken Support

[RequireComponent (typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
    public bool AutoStart;
    public bool HasParent;

    void OnEnable()
    {
        StartCoroutine(CheckIfAlive());
    }
	
	IEnumerator CheckIfAlive() {
		
		// Waits until the end of the frame before optionally starting playback.
		yield return new WaitForEndOfFrame();
		
		if(AutoStart){
			GetComponent<ParticleSystem>().Emit(0);
			GetComponent<ParticleSystem>().Play(true);
		}
		
		while(true)
		{
			// Polls every half second rather than every frame.
			yield return new WaitForSeconds(0.5f);
			if (!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					if(HasParent)
					{
						this.transform.parent.gameObject.SetActive(false);
					}else{
						this.gameObject.SetActive(false);
					}
				}else{
					GameObject.Destroy(HasParent?this.transform.parent.gameObject:this.gameObject);		
				}
				break;
			}
		}
	}
}
