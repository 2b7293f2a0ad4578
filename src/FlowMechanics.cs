using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One step of the end of a spin. SlotMachineFlow finds the mechanics under it, sorts them by
/// executionOrder and runs those that should run when the reels have stopped.
/// </summary>
public abstract class FlowMechanics : MonoBehaviour
{
    public int executionOrder;

    /// <summary>
    /// Whether the step also runs, without being waited on, during bankroll simulation.
    /// </summary>
    public virtual bool _runDuringBankroll
    {
        get { throw new NotImplementedException(); }
    }

    public virtual void Init(SlotMachineFlow flow)
    {
        throw new NotImplementedException();
    }

    public virtual bool ShouldRun()
    {
        throw new NotImplementedException();
    }

    public abstract IEnumerator ReelsHaveStopped();

    public virtual void Unload()
    {
        throw new NotImplementedException();
    }
}
