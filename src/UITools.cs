using DG.Tweening;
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

    /// <summary>
    /// How far and how fast a text slides across the screen.
    /// </summary>
    const float TEXT_SLIDE_DISTANCE = 1500f;
    const float TEXT_SLIDE_TIME = 0.5f;

    /// <summary>
    /// Slides the text off the screen to the left of where it is.
    /// </summary>
    public static void TweenTextOutLeft(Transform text)
    {
        text.DOLocalMoveX(text.localPosition.x - TEXT_SLIDE_DISTANCE, TEXT_SLIDE_TIME).SetEase(Ease.InBack);
    }

    /// <summary>
    /// Slides the text in from the right of the screen to where it is.
    /// </summary>
    public static void TweenTextInFromRight(Transform text)
    {
        text.DOLocalMoveX(text.localPosition.x + TEXT_SLIDE_DISTANCE, TEXT_SLIDE_TIME).From().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Puts every renderer under the object at the order within its sorting layer.
    /// </summary>
    public static void SetOrderInLayer(int order, GameObject go)
    {
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingOrder = order;
        }
    }

    /// <summary>
    /// The nearest T on the transform or one of its parents; null when there is none.
    /// </summary>
    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
