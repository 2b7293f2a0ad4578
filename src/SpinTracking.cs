using System;

/// <summary>
/// Tracking of the spins played in a machine session.
/// </summary>
public class SpinTracking
{
    public void OnPause()
    {
        throw new NotImplementedException();
    }
}
