using System;
using UnityEngine;

/// <summary>
/// A button that opens a link; Data is what a help page stores for one.
/// </summary>
public class LinkButton : MonoBehaviour
{
    [Serializable]
    public class Data
    {
    }
}
