// Stand-in for Prime31's GoogleIABManager (the In-App Billing plugin is not part of this project): the
// billing events the game subscribes to. The stand-in store (GoogleIAB) raises them.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIABManager
    {
        /// <summary>
        /// This stub has no billingNotSupportedEvent or queryInventoryFailedEvent, both of which
        /// Prime31's GoogleIABManager offers. So a store that cannot bill, or an inventory query
        /// that fails, raises nothing here.
        /// </summary>
        public static event Action billingSupportedEvent;

        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        public static event Action<GooglePurchase> purchaseSucceededEvent;

        public static event Action<string, int> purchaseFailedEvent;

        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }

        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }

        internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }

        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }

        internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }
}
