// Stand-in for Prime31's GoogleIAB, the Google Play In-App Billing plugin (not part of this project).
// The store lists the products the host registered (as the store's console holds them). A purchase
// answers UNPAID (purchaseFailedEvent) unless a test's own call to StandInSetPaid makes it answer paid;
// nothing else sets that. The events are raised in the call, on the caller's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        /// <summary>The response code of a purchase that was not paid (Google Play's ERROR).</summary>
        public const int RESPONSE_UNPAID = 6;

        static readonly Dictionary<string, string> s_products = new Dictionary<string, string>();
        static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();
        static bool s_paid;
        static int s_orders;

        /// <summary>Stand-in control for the host: a product the store sells, with its price text.</summary>
        public static void StandInAddProduct(string sku, string price)
        {
            s_products[sku] = price;
        }

        /// <summary>Stand-in control for tests only: whether purchases are paid from now on.</summary>
        public static void StandInSetPaid(bool paid)
        {
            s_paid = paid;
            Debug.Log("GoogleIAB (stand-in): purchases paid=" + paid);
        }

        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB (stand-in): init");
            GoogleIABManager.RaiseBillingSupported();
        }

        /// <summary>Lists the owned (unconsumed) purchases and the details of the asked skus the store sells.</summary>
        public static void queryInventory(string[] skus)
        {
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                string price;
                if (s_products.TryGetValue(sku, out price))
                {
                    infos.Add(new GoogleSkuInfo { productId = sku, price = price });
                }
            }
            Debug.Log("GoogleIAB (stand-in): queryInventory " + skus.Length + " skus, " + infos.Count + " sold, " + s_owned.Count + " owned");
            GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(s_owned), infos);
        }

        public static void purchaseProduct(string sku)
        {
            if (!s_products.ContainsKey(sku))
            {
                Debug.Log("GoogleIAB (stand-in): purchaseProduct " + sku + ": item unavailable");
                GoogleIABManager.RaisePurchaseFailed("Item unavailable: " + sku, 4);
                return;
            }

            if (!s_paid)
            {
                Debug.Log("GoogleIAB (stand-in): purchaseProduct " + sku + ": unpaid");
                GoogleIABManager.RaisePurchaseFailed("Payment not completed (unpaid)", RESPONSE_UNPAID);
                return;
            }

            s_orders++;
            string token = Guid.NewGuid().ToString("N");
            string orderId = "GPA.0000-" + s_orders;
            GooglePurchase purchase = new GooglePurchase
            {
                orderId = orderId,
                productId = sku,
                purchaseToken = token,
                originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + token + "\"}",
                // The stand-in store has no signing key: the signature is not a valid one.
                signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
            };
            s_owned.Add(purchase);
            Debug.Log("GoogleIAB (stand-in): purchaseProduct " + sku + ": paid, order " + orderId);
            GoogleIABManager.RaisePurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = s_owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
                return;
            }

            s_owned.Remove(purchase);
            GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
        }
    }
}
