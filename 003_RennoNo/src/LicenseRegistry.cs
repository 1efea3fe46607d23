using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.Store;
using Windows.Foundation;

namespace RennoNo
{
    sealed partial class LicenseRegistry : ILicenseInformationClass
    {
        /// <summary>
        /// Keyed by product id. Rebuilt by Init and shrunk by RemoveLicense.
        /// </summary>
        internal Dictionary<string, ProductLicenseInfo> Licenses;
        /// <summary>
        /// Read-only view over the same dictionary, so later changes to Licenses show through it.
        /// </summary>
        public IReadOnlyDictionary<string, ProductLicenseInfo> ProductLicenses { get { return Licenses; } }

        /// <summary>
        /// Handlers are forwarded to CurrentAppFacade.LicenseChanged; this registry keeps no
        /// handler list of its own.
        /// </summary>
        public event LicenseChangedEventHandler LicenseChanged
        {
            add
            {
                CurrentAppFacade.LicenseChanged.Add(value);
            }
            remove
            {
                CurrentAppFacade.LicenseChanged.Remove(value);
            }
        }

        internal LicenseRegistry()
        {
            Licenses = new Dictionary<string, ProductLicenseInfo>();
        }

        public LicenseRegistry([In] Windows.ApplicationModel.Store.LicenseInformation license, [In] ListingRegistry listing)
        {
            Licenses = new Dictionary<string, ProductLicenseInfo>();
            Init(license, listing);
        }

        internal void Init(Windows.ApplicationModel.Store.LicenseInformation license, ListingRegistry listing)
        {
            ExpirationDate  = license.ExpirationDate;
            IsActive        = license.IsActive;
            IsTrial         = license.IsTrial;

            // Clearing first lets Init run again on the same instance, since Dictionary.Add throws
            // on a key that is already present.
            Licenses.Clear();
            foreach (KeyValuePair<string, Windows.ApplicationModel.Store.ProductLicense> product in license.ProductLicenses)
            {
                Licenses.Add(product.Key, new ProductLicenseInfo(product.Value, listing));
            }
        }

        /// <summary>
        /// Returns null for an unknown id; a null id makes TryGetValue throw.
        /// </summary>
        public ProductLicenseInfo GetLicense(string productId)
        {
            ProductLicenseInfo cachedLicense;
            return Licenses.TryGetValue(productId, out cachedLicense) ? cachedLicense : null;
        }

        /// <summary>
        /// An unknown product reads as inactive, not as an error.
        /// </summary>
        public bool IsLicenseActive(string productId)
        {
            ProductLicenseInfo cachedLicense;
            return Licenses.TryGetValue(productId, out cachedLicense) && cachedLicense.IsActive;
        }

        internal bool RemoveLicense(string productId)
        {
            return Licenses.Remove(productId);
        }

    }
}
