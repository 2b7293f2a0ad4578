using System;
using System.Collections.Generic;

/// <summary>
/// In-app purchases through the store's billing: prices per sku, purchases and their callbacks,
/// owed and unconsumed purchases. Brain.Init creates it; AfterLoaded runs once the game is fully
/// loaded.
/// </summary>
public class IAPManager
{
	/// <summary>
	/// A product as the store reports a purchase of it.
	/// </summary>
	public class GenericStoreProduct
	{
		public string productId;
		public string orderId;
	}

	public static IAPManager instance;

	/// <summary>
	/// The store's price text per sku; empty until the store has answered.
	/// </summary>
	public Dictionary<string, string> _skuPrices = new Dictionary<string, string>();

	public bool _gotTuningData;

	public IAPManager()
	{
		instance = this;
	}

	/// <summary>
	/// Notes the arrival of the tuning data in _gotTuningData, which the gold pass button and the
	/// VIP promo wait for.
	/// </summary>
	public void AfterLoaded()
	{
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	private void GotTuningData(TuningData data)
	{
		_gotTuningData = true;
	}

	public void AfterFailWait(string error)
	{
		throw new NotImplementedException();
	}

	public void QueryInventoryFailedEvent(string error)
	{
		throw new NotImplementedException();
	}

	public void OnResumePause()
	{
		throw new NotImplementedException();
	}

	public string GetPriceForSku(string sku)
	{
		throw new NotImplementedException();
	}

	public float GetUsdPriceForSku(string sku)
	{
		throw new NotImplementedException();
	}

	public float GetVipPointsForSku(Brain brain, string sku)
	{
		throw new NotImplementedException();
	}

	public void AddCallbacks(Action<GenericStoreProduct> purchaseComplete, Action<string> purchaseError, Action refreshPurchaseData)
	{
		throw new NotImplementedException();
	}

	public void RemoveCallbacks(Action<GenericStoreProduct> purchaseComplete, Action<string> purchaseError, Action refreshPurchaseData)
	{
		throw new NotImplementedException();
	}

	public void RefreshPurchaseData()
	{
		throw new NotImplementedException();
	}

	public bool HasOwedSku(string sku)
	{
		throw new NotImplementedException();
	}

	public bool HasUnconsumedSku(string sku)
	{
		throw new NotImplementedException();
	}

	public bool IsValidSku(string sku)
	{
		throw new NotImplementedException();
	}

	public void Purchase(IAPPackageData package, TrackingEvent trackingEvent)
	{
		throw new NotImplementedException();
	}

	public void PurchaseWithoutConsume(string sku)
	{
		throw new NotImplementedException();
	}

	public void AddPurchasedSkuUnverified(GenericStoreProduct product)
	{
		throw new NotImplementedException();
	}

	public void RestorePurchases()
	{
		throw new NotImplementedException();
	}
}
