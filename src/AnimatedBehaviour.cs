/*
 * Hands Show and Hide to the CustomAnimator found on the same GameObject in Awake. When there is
 * none, it invokes the callback at once, so callers can chain on completion either way.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnimatedBehaviour : MonoBehaviour
{
    public CustomAnimator customAnimator { get; private set; }

    protected virtual void Awake()
    {
        customAnimator = GetComponent<CustomAnimator>();
    }

    public virtual void Show(Action cb, params object[] args)
    {
        if (customAnimator != null) customAnimator.Show(this, cb, args);
        else if (cb != null) cb.Invoke();
    }

    public virtual void Hide(Action cb, params object[] args)
    {
        if (customAnimator != null) customAnimator.Hide(this, cb, args);
        else if (cb != null) cb.Invoke();
    }
}
