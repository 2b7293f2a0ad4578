using System.Collections;
using UnityEngine;

/// <summary>
/// One step of the end of a spin. SlotMachineFlow finds the mechanics under it, sorts them by
/// executionOrder and runs those that should run when the reels have stopped.
/// </summary>
public abstract class FlowMechanics : MonoBehaviour
{
    public int executionOrder;

    protected SlotMachineFlow _flow;

    /// <summary>
    /// Whether the step also runs, without being waited on, during bankroll simulation.
    /// </summary>
    public virtual bool _runDuringBankroll
    {
        get { return false; }
    }

    /// <summary>
    /// Whether the step holds the spin's end while it runs.
    /// </summary>
    public virtual bool _blocksFlow
    {
        get { return true; }
    }

    public virtual void Init(SlotMachineFlow flow)
    {
        _flow = flow;
    }

    public virtual bool ShouldRun()
    {
        return true;
    }

    public abstract IEnumerator ReelsHaveStopped();

    public virtual void Unload()
    {
        _flow = null;
    }
}
