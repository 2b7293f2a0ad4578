/*
 * Destroys its object on the first frame in which it has no child transforms.
 */
using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour {
    void Update()
    {
        if(transform.childCount == 0)
            Destroy(this.gameObject);
    }
}
