using System.Collections.Generic;

/// <summary>
/// Repairs applied to a save when it is loaded.
/// </summary>
public static class FixUser
{
	/// <summary>The store prefix that old saves kept in front of their skus.</summary>
	private const string OLD_SKU_PREFIX = "sga.";

	/// <summary>
	/// Strips the old store prefix from the purchased skus, as DataPersister does for owed skus.
	/// </summary>
	public static void RemovePurchasedSkuPrefixes(PersistedData data)
	{
		if (data.purchasedSkus == null || data.purchasedSkus.Count == 0)
		{
			return;
		}

		HashSet<string> fixedSkus = new HashSet<string>();
		int changed = 0;

		foreach (string sku in data.purchasedSkus)
		{
			string fixedSku = sku.Replace(OLD_SKU_PREFIX, string.Empty);
			if (fixedSku != sku)
			{
				changed++;
			}
			fixedSkus.Add(fixedSku);
		}

		if (changed > 0)
		{
			ZENLANIX.Debug.Log("FixUser.RemovePurchasedSkuPrefixes: fixed " + changed + " skus");
			data.purchasedSkus = fixedSkus;
		}
	}

	public static void ResetFreeSpins(PersistedData data)
	{
		// The save keeps no free-spin state of its own (free spins live in the slot machine's
		// model while a theme is played), so a loaded save has no free spins to reset.
		ZENLANIX.Debug.Log("FixUser.ResetFreeSpins: no free spins kept in the save");
	}
}
