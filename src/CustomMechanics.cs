using System;
using UnityEngine;

/// <summary>
/// A theme's own rule on top of the plain spin (symbol replacement, respins, bonus points, ...),
/// set up by the slot machine model when the theme loads.
/// </summary>
public class CustomMechanics : MonoBehaviour
{
    protected SlotMachineModel _model;

    /// <summary>
    /// Called by the model when the theme loads.
    /// </summary>
    public void Init(SlotMachineModel model)
    {
        _model = model;
        Init();
    }

    protected virtual void Init()
    {
        throw new NotImplementedException();
    }

    public virtual void Unload()
    {
        throw new NotImplementedException();
    }
}
