/*
 * Thin synchronous lookups pass a product id straight to the shared listing and licence
 * registries, with no locking and no task wrapping, so they see whatever the last reload or
 * purchase left there.
 */
using System;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        public static bool IsProductActive(String productId)
        {
            return mLicenseInformation.IsLicenseActive(productId);
        }

        public static ProductListing2 GetZenbedorProduct(String productId)
        {
            return mListingInformation.GetZenbedorProduct(productId);
        }

        public static ProductListing2 GetProduct(String productId)
        {
            return mListingInformation.GetProduct(productId);
        }

        public static ProductLicenseInfo GetLicense(String productId)
        {
            return mLicenseInformation.GetLicense(productId);
        }
    }
}
