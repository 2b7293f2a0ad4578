/*
 * On enable, it turns off emission on every particle system in this object and its children. One
 * frame later, it turns emission back on and restarts each system.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {

    ParticleSystem[] systems;


    void OnEnable()
    {
        systems = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in systems)
        {
            ps.enableEmission = false;
        }
            

        StartCoroutine("WaitFrame");
    }

    IEnumerator WaitFrame()
    {
        yield return null;

        foreach (ParticleSystem ps in systems)
        {
            ps.enableEmission = true;
            ps.Play();
        }
    }
}
