using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.Store;

namespace RennoNo
{
    sealed partial class ListingRegistry : IListingInformationClass
    {
        /// <summary>
        /// Keyed by product id. Rebuilt wholesale by Init.
        /// </summary>
        internal Dictionary<string, ProductListing2> Products;
        public IReadOnlyDictionary<string, ProductListing2> ProductListings { get { return Products; } }

        internal ListingRegistry()
        {
            Products = new Dictionary<string, ProductListing2>();
        }

        public ListingRegistry([In] Windows.ApplicationModel.Store.ListingInformation info, [In] Windows.ApplicationModel.Store.LicenseInformation licenses)
        {
            Products = new Dictionary<string, ProductListing2>();
            Init(info);
        }

        internal void Init(Windows.ApplicationModel.Store.ListingInformation info)
        {
            AgeRating = info.AgeRating;
            CurrentMarket = info.CurrentMarket;
            Description = info.Description;
            FormattedPrice = info.FormattedPrice;
            Name = info.Name;

            // Clearing first allows a repeat Init, because Add throws on a duplicate product id.
            Products.Clear();
            foreach(KeyValuePair<string, Windows.ApplicationModel.Store.ProductListing> product in info.ProductListings)
            {
                Products.Add(product.Key, new ProductListing2(product.Value));
            }
            
    	}

        /// <summary>
        /// Returns null for an unknown id; a null id throws.
        /// </summary>
        public ProductListing2 GetProduct(string productId)
        {
            ProductListing2 product;
            return Products.TryGetValue(productId, out product) ? product : null;
        }

        /// <summary>
        /// Only listings with a non-empty ServiceId count as linked to the payment service. Unknown
        /// ids, or listings with a null or empty ServiceId, both return null.
        /// </summary>
        public ProductListing2 GetZenbedorProduct(string productId)
        {
            ProductListing2 cachedProduct = GetProduct(productId);
            if (cachedProduct != null && !string.IsNullOrEmpty(cachedProduct.ServiceId))
            {
                return cachedProduct;
            }
            return null;
        }

    }
}
