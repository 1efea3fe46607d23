using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace RennoNo
{
    sealed partial class ProductLicenseInfo : IProductLicenseClass
    {
        internal Guid TransactionId { get; set; }
        internal string OfferId { get; set; }
        internal string Amount { get; set; }

        internal ProductLicenseInfo()
        {
        }

        /// <summary>
        /// Offer id and amount start empty, never null, in every constructor.
        /// </summary>
        internal ProductLicenseInfo(string productId, DateTimeOffset expires, bool isActive, bool isConsumable)
        {
            ProductId = productId;
            ExpirationDate = expires;
            IsActive = isActive;
            IsConsumable = isConsumable;
            OfferId = string.Empty;
            Amount = string.Empty;
        }

        /// <summary>
        /// ProductId is assigned before UpdateIsConsumable runs, because the lookup is keyed on it.
        /// </summary>
        internal ProductLicenseInfo(string productId, DateTimeOffset expires, bool isActive, ListingRegistry listing)
        {
            ExpirationDate = expires;
            IsActive = isActive;
            ProductId = productId;
            OfferId = string.Empty;
            Amount = string.Empty;
            UpdateIsConsumable(listing);
        }

        public ProductLicenseInfo([In] Windows.ApplicationModel.Store.ProductLicense license, [In] ListingRegistry listing)
        {
            ExpirationDate = license.ExpirationDate;
            IsActive = license.IsActive;
            ProductId = license.ProductId;
			OfferId = string.Empty;
			Amount = string.Empty;
            IsConsumable = license.IsConsumable;
        }

        /// <summary>
        /// Sets IsConsumable from the listing's product type, so ProductId must already be assigned
        /// before this is called.
        /// </summary>
        internal void UpdateIsConsumable(ListingRegistry listing)
        {
            ProductListing2 productListing = null;

            // Try to find entry from ProductListings
            if (listing != null && listing.ProductListings.TryGetValue(ProductId, out productListing))
            {
                this.IsConsumable = (productListing.ProductType == ProductKind.Consumable);
            }
            else
            {
                // A missing listing or an absent entry counts as not consumable rather than
                // leaving the previous value in place.
                this.IsConsumable = false;
            }
        }
    }
}
