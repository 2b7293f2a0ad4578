using System;

/// <summary>
/// Keeps the tracking events of purchases until they are confirmed.
/// </summary>
public static class PurchaseTrackingEventStorageManager
{
	public static void PurchaseTracking_ClearOld()
	{
		throw new NotImplementedException();
	}
}
