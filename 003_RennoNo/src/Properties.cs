using System;

namespace RennoNo
{
    public sealed partial class ProductLicenseInfo
    {
        /// <summary>
        /// internal set: only this assembly fills these values; other code can read them but not
        /// change them.
        /// </summary>
        public string ProductId { get; internal set; }
        public DateTimeOffset ExpirationDate { get; internal set; }
        public bool IsActive { get; internal set; }
        public bool IsConsumable { get; internal set; }
    }

    public sealed partial class LicenseRegistry
    {
        public bool IsActive { get; internal set; }
        public bool IsTrial { get; internal set; }
        public DateTimeOffset ExpirationDate { get; internal set; }
    }

    public sealed partial class ListingRegistry
    {
        public uint AgeRating { get; internal set; }
        public string CurrentMarket { get; internal set; }
        public string Description { get; internal set; }
        public string FormattedPrice { get; internal set; }
        public string Name { get; internal set; }
    }

    public sealed partial class ProductListing2
    {
        public string ProductId { get; internal set; }
        public string Name { get; internal set; }
        public string FormattedPrice { get; internal set; }
        public ProductKind ProductType { get; internal set; }
        public string Description { get; internal set; }
        public Uri ImageUri { get; internal set; }
        public string Tag { get; internal set; }
    }

    public sealed partial class PurchaseResult
    {
        public PurchaseStatus Status { get; internal set; }
        public Guid TransactionId { get; internal set; }
        public string ReceiptXml { get; internal set; }
        public string OfferId { get; internal set; }
        /// <summary>
        /// Amounts stay text as received; nothing here parses them.
        /// </summary>
        public string Amount { get; internal set; }
    }

    public sealed partial class UnfulfilledConsumableInfo
    {
        public string ProductId { get; internal set; }
        public string OfferId { get; internal set; }
        public Guid TransactionId { get; internal set; }
        public string Amount { get; internal set; }
    }

    public sealed partial class ProductPurchaseDisplay
    {
        /// <summary>
        /// Unlike the classes around it, these setters are public: callers fill this one in.
        /// </summary>
        public string Name { get; set; }
        public Uri Image { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Filled by name from the key/value lists of the payment page and the status server, so every
    /// member is a string or bool property.
    /// </summary>
    public sealed partial class PaymentCompletedArgs
    {
        /// <summary>
        /// Member names match the keys as they arrive, so renaming one stops it from being filled.
        /// </summary>
        public string public_id { get; internal set; }
        public string status { get; internal set; }
        public string product_id { get; internal set; }
        public string service_id { get; internal set; }
        public string amount { get; internal set; }
        public string country { get; internal set; }
        public string error_message { get; internal set; }
        public bool retry { get; internal set; }
        public bool is_navigation_error { get; internal set; }
    }
}
