using UnityEngine;

/// <summary>
/// A theme's own rule on top of the plain spin (symbol replacement, respins, bonus points, ...),
/// set up by the slot machine model when the theme loads and unloaded when another one does.
/// </summary>
public class CustomMechanics : MonoBehaviour
{
    protected SlotMachineModel _model;
    protected Brain _brain;

    /// <summary>
    /// Called by the model when the theme loads.
    /// </summary>
    public void Init(SlotMachineModel model)
    {
        _model = model;
        _brain = Brain.instance;
        // The model loads a theme before its objects wake; mechanics on an object not yet awake
        // (which cannot start coroutines) set up as it wakes.
        if (isActiveAndEnabled)
        {
            Init();
        }
        else
        {
            _initWhenEnabled = true;
        }
    }

    bool _initWhenEnabled;

    void OnEnable()
    {
        if (_initWhenEnabled)
        {
            _initWhenEnabled = false;
            Init();
        }
    }

    /// <summary>
    /// The mechanics hook into the model's spin events here.
    /// </summary>
    protected virtual void Init()
    {
    }

    /// <summary>
    /// Undoes what Init hooked, when the model loads another theme.
    /// </summary>
    public virtual void Unload()
    {
    }
}
