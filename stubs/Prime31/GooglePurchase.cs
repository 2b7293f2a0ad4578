// Stand-in for Prime31's GooglePurchase (the In-App Billing plugin is not part of this project).
namespace Prime31
{
    /// <summary>One Google Play purchase as the billing plugin reports it.</summary>
    public class GooglePurchase
    {
        public string orderId { get; set; }

        public string productId { get; set; }

        public string purchaseToken { get; set; }

        /// <summary>The purchase as the store signed it (JSON).</summary>
        public string originalJson { get; set; }

        public string signature { get; set; }
    }
}
