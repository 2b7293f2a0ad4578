using UnityEngine;

/// <summary>
/// Helpers for the renderers of UI and sprite objects.
/// </summary>
public static class UITools
{
    /// <summary>
    /// Puts every renderer under the object on the sorting layer; an empty name leaves them be.
    /// </summary>
    public static void SetSortingLayer(string sortingLayer, GameObject go)
    {
        if (string.IsNullOrEmpty(sortingLayer))
        {
            return;
        }
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingLayerName = sortingLayer;
        }
    }
}
