// Stand-in for Prime31's GoogleSkuInfo (the In-App Billing plugin is not part of this project).
namespace Prime31
{
    /// <summary>A product's details as the store lists it.</summary>
    public class GoogleSkuInfo
    {
        public string productId { get; set; }

        /// <summary>The price as the store shows it, in the player's currency ("$1.99").</summary>
        public string price { get; set; }
    }
}
