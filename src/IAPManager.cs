using System;
using System.Collections.Generic;
using System.Globalization;
using Prime31;
using UnityEngine;

/// <summary>
/// In-app purchases through the store's billing: prices per sku, purchases and their callbacks,
/// owed and unconsumed purchases. Brain.Init creates it; AfterLoaded runs once the game is fully
/// loaded. The skus the game sells, with their dollar price and VIP points, are the text asset
/// "iap-skus" (sku, usd, VIP points, split by a tab); the store answers with its price text for
/// each sku it sells. A purchase is granted only when the store reports it paid: the store's answer
/// goes to the purchase callbacks, or, when no window listens, the sku is owed until a window asks
/// for it. Each paid purchase's receipt is sent to the server to be verified.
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

	private const string SKU_TABLE = "iap-skus";

	public static IAPManager instance;

	/// <summary>
	/// The store's price text per sku; empty until the store has answered.
	/// </summary>
	public Dictionary<string, string> _skuPrices = new Dictionary<string, string>();

	public bool _gotTuningData;

	private readonly List<string> _skus = new List<string>();
	private readonly Dictionary<string, float> _usdPrices = new Dictionary<string, float>();
	private readonly Dictionary<string, float> _vipPoints = new Dictionary<string, float>();

	/// <summary>
	/// Purchases the store holds as paid but not consumed (the game has not granted them yet).
	/// </summary>
	private readonly Dictionary<string, GooglePurchase> _unconsumed = new Dictionary<string, GooglePurchase>();

	private event Action<GenericStoreProduct> _onPurchaseComplete;
	private event Action<string> _onPurchaseError;
	private event Action _onRefreshPurchaseData;

	private bool _consumePurchase = true;

	public IAPManager()
	{
		instance = this;
		LoadSkus();

		GoogleIABManager.billingSupportedEvent += BillingSupported;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;

		GoogleIAB.init(string.Empty);
	}

	private void LoadSkus()
	{
		TextAsset table = Resources.Load<TextAsset>(SKU_TABLE);
		if (table == null)
		{
			FC.Debug.LogError("IAPManager: no sku table " + SKU_TABLE);
			return;
		}

		foreach (string line in table.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] fields = line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			string sku = fields[0].Trim();
			_skus.Add(sku);
			_usdPrices[sku] = float.Parse(fields[1], CultureInfo.InvariantCulture);
			_vipPoints[sku] = fields.Length > 2 ? float.Parse(fields[2], CultureInfo.InvariantCulture) : 0f;
		}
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

	#region Store answers
	private void BillingSupported()
	{
		FC.Debug.Log("IAPManager: billing supported, asking for " + _skus.Count + " skus");
		RefreshPurchaseData();
	}

	private void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Brain.instance.CancelIapQueryInventoryWaiter();

		foreach (GoogleSkuInfo info in skus)
		{
			_skuPrices[info.productId] = info.price;
		}

		_unconsumed.Clear();
		foreach (GooglePurchase purchase in purchases)
		{
			_unconsumed[purchase.productId] = purchase;
		}

		FC.Debug.Log("IAPManager: store answered " + skus.Count + " prices, " + purchases.Count + " unconsumed purchases");

		if (_onRefreshPurchaseData != null)
		{
			_onRefreshPurchaseData();
		}
	}

	/// <summary>
	/// The store did not answer the inventory query in time: prices stay as they were.
	/// </summary>
	public void QueryInventoryFailedEvent(string error)
	{
		FC.Debug.LogWarning("IAPManager.QueryInventoryFailed: " + error);

		if (_onRefreshPurchaseData != null)
		{
			_onRefreshPurchaseData();
		}
	}

	private void PurchaseSucceeded(GooglePurchase purchase)
	{
		Brain.instance.CancelIapFailWaiter();
		FC.Debug.Log("IAPManager: store reports " + purchase.productId + " paid, order " + purchase.orderId);

		_unconsumed[purchase.productId] = purchase;
		if (_consumePurchase)
		{
			GoogleIAB.consumeProduct(purchase.productId);
		}
		else
		{
			CompletePurchase(purchase);
		}
	}

	private void ConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		_unconsumed.Remove(purchase.productId);
		CompletePurchase(purchase);
	}

	private void ConsumePurchaseFailed(string error)
	{
		FC.Debug.LogWarning("IAPManager: consume failed: " + error);
		CallPurchaseError(error);
	}

	/// <summary>
	/// The store refused the purchase; the refusal is handed on after Brain's short wait.
	/// </summary>
	private void PurchaseFailed(string error, int response)
	{
		FC.Debug.Log("IAPManager: purchase failed (" + response + "): " + error);
		Brain.instance.RunIapFailWaiter(error);
	}

	public void AfterFailWait(string error)
	{
		CallPurchaseError(error);
	}

	private void CallPurchaseError(string error)
	{
		if (_onPurchaseError != null)
		{
			_onPurchaseError(error);
		}
	}

	/// <summary>
	/// A paid purchase: its receipt goes to the server, and the purchase to the windows waiting for
	/// it; with none waiting, the sku is owed to the player.
	/// </summary>
	private void CompletePurchase(GooglePurchase purchase)
	{
		VerifyReceipt(purchase);

		GenericStoreProduct product = new GenericStoreProduct { productId = purchase.productId, orderId = purchase.orderId };
		if (_onPurchaseComplete != null)
		{
			_onPurchaseComplete(product);
		}
		else
		{
			FC.Debug.Log("IAPManager: no window for the purchase of " + product.productId + ", owed");
			DataPersister.instance._data.owedSkus.Add(product.productId);
			DataPersister.instance.SaveData();
		}
	}

	private void VerifyReceipt(GooglePurchase purchase)
	{
		TrackingEvent tracking = PurchaseTrackingEventStorageManager.PurchaseTracking_Take(purchase.productId)
			?? new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.coin_store) { sku = purchase.productId };

		IapSignatureCheck check = new IapSignatureCheck(purchase, tracking);
		check.AddSignature(purchase.originalJson, purchase.signature);
		DataPersister.instance._data.iapReceipts.Add(check.orderId);
		if (!check.Verify(ReceiptVerified, (message, code) => ReceiptRefused(check, message)))
		{
			FC.Debug.LogWarning("IAPManager: nothing to verify for " + check);
		}
	}

	private void ReceiptVerified(IapSignatureCheck check)
	{
		FC.Debug.Log("IAPManager: receipt verified: " + check);
		DataPersister.instance._data.iapReceipts.Remove(check.orderId);
		TrackingEvent tracking = check.tracking;
		tracking.success = true;
		TrackingEngine.UploadEvent(tracking);
	}

	/// <summary>
	/// The server refused the receipt: the purchase is tracked as unverified and its receipt dropped.
	/// </summary>
	private void ReceiptRefused(IapSignatureCheck check, string message)
	{
		FC.Debug.LogWarning("IAPManager: receipt refused (" + message + "): " + check);
		DataPersister.instance._data.iapReceipts.Remove(check.orderId);
		TrackingEvent tracking = check.tracking;
		tracking.success = false;
		TrackingEngine.UploadEvent(tracking);
	}

	#endregion

	/// <summary>
	/// Back from a pause: the store may have finished a purchase meanwhile.
	/// </summary>
	public void OnResumePause()
	{
		RefreshPurchaseData();
	}

	/// <summary>
	/// The store's price text for the sku; before the store has answered, the sku's dollar price.
	/// </summary>
	public string GetPriceForSku(string sku)
	{
		string price;
		if (sku != null && _skuPrices.TryGetValue(sku, out price))
		{
			return price;
		}

		float usd = GetUsdPriceForSku(sku);
		return usd > 0f ? usd.ToString("C", CultureInfo.GetCultureInfo("en-US")) : string.Empty;
	}

	public float GetUsdPriceForSku(string sku)
	{
		float usd;
		return sku != null && _usdPrices.TryGetValue(sku, out usd) ? usd : 0f;
	}

	/// <summary>
	/// The VIP points a purchase of the sku gives before the VIP multiplier.
	/// </summary>
	public float GetVipPointsForSku(Brain brain, string sku)
	{
		float points;
		return sku != null && _vipPoints.TryGetValue(sku, out points) ? points : 0f;
	}

	public void AddCallbacks(Action<GenericStoreProduct> purchaseComplete, Action<string> purchaseError, Action refreshPurchaseData)
	{
		_onPurchaseComplete += purchaseComplete;
		_onPurchaseError += purchaseError;
		_onRefreshPurchaseData += refreshPurchaseData;
	}

	public void RemoveCallbacks(Action<GenericStoreProduct> purchaseComplete, Action<string> purchaseError, Action refreshPurchaseData)
	{
		_onPurchaseComplete -= purchaseComplete;
		_onPurchaseError -= purchaseError;
		_onRefreshPurchaseData -= refreshPurchaseData;
	}

	/// <summary>
	/// Asks the store for its prices and the purchases it holds; the refresh callbacks run with the
	/// answer.
	/// </summary>
	public void RefreshPurchaseData()
	{
		Brain.instance.RunIapQueryInventoryWaiter();
		GoogleIAB.queryInventory(_skus.ToArray());
	}

	/// <summary>
	/// Paid for but never granted (the purchase ended with no window to take it).
	/// </summary>
	public bool HasOwedSku(string sku)
	{
		HashSet<string> owed = DataPersister.instance._data.owedSkus;
		return owed != null && owed.Contains(sku);
	}

	public bool HasUnconsumedSku(string sku)
	{
		return sku != null && _unconsumed.ContainsKey(sku);
	}

	/// <summary>
	/// The store sells the sku.
	/// </summary>
	public bool IsValidSku(string sku)
	{
		return sku != null && _skuPrices.ContainsKey(sku);
	}

	/// <summary>
	/// Buys the package's sku: an owed sku is handed over at once, an unconsumed one is consumed,
	/// any other goes to the store, whose answer comes to the callbacks.
	/// </summary>
	public void Purchase(IAPPackageData package, TrackingEvent trackingEvent)
	{
		string sku = package.sku;
		PurchaseTrackingEventStorageManager.PurchaseTracking_Store(sku, trackingEvent);
		_consumePurchase = true;

		if (HasOwedSku(sku))
		{
			FC.Debug.Log("IAPManager.Purchase: " + sku + " was owed");
			DataPersister.instance._data.owedSkus.Remove(sku);
			PurchaseTrackingEventStorageManager.PurchaseTracking_Take(sku);
			if (_onPurchaseComplete != null)
			{
				_onPurchaseComplete(new GenericStoreProduct { productId = sku, orderId = string.Empty });
			}
			return;
		}

		if (HasUnconsumedSku(sku))
		{
			FC.Debug.Log("IAPManager.Purchase: " + sku + " was paid and not consumed");
			GoogleIAB.consumeProduct(sku);
			return;
		}

		FC.Debug.Log("IAPManager.Purchase: " + sku + " (" + GetPriceForSku(sku) + ")");
		GoogleIAB.purchaseProduct(sku);
	}

	/// <summary>
	/// Buys the sku and leaves the purchase unconsumed with the store.
	/// </summary>
	public void PurchaseWithoutConsume(string sku)
	{
		PurchaseTrackingEventStorageManager.PurchaseTracking_Take(sku);
		_consumePurchase = false;
		GoogleIAB.purchaseProduct(sku);
	}

	/// <summary>
	/// Notes the granted purchase in the save before its receipt is verified.
	/// </summary>
	public void AddPurchasedSkuUnverified(GenericStoreProduct product)
	{
		PersistedData pd = DataPersister.instance._data;
		pd.purchasedSkus.Add(product.productId);
		pd.numPurchases++;
		DataPersister.instance.SaveData();
	}

	/// <summary>
	/// Asks the store again for the purchases it holds; open windows grant the unconsumed ones.
	/// </summary>
	public void RestorePurchases()
	{
		RefreshPurchaseData();
	}
}
