/*
 * Declares a MonoBehaviour component whose Start and Update bodies are empty.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class QuestReward : MonoBehaviour
{
    private void Start()
    {
    }


    private void Update()
    {
    }
}
