/*
 * Entry points for buying an in-app product look the id up in the listing. An unknown id ends at
 * once with a cancelled result, while a known one goes on to RequestProductPurchase. The
 * one-argument form builds the dialog display from the listing's name, image and description and
 * passes an empty offer id.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        public static IAsyncOperation<PurchaseResult> RequestProductPurchaseAsync(String productId)
        {
            ProductListing2 product = GetProduct(productId);
            if (product == null)
            {
                // The delegate has no await, so it finishes synchronously and the returned
                // operation is already complete.
                Func<Task<PurchaseResult>> work = async delegate
                {
                    return LicenseData.CancelledResult(productId);
                };

                return work().AsAsyncOperation();
            }
            else
            {
                ProductPurchaseDisplay props = new ProductPurchaseDisplay(product.Name, product.ImageUri, product.Description);
                return RequestProductPurchase(product, "", props);
            }
        }

        public static IAsyncOperation<PurchaseResult> RequestProductPurchaseAsync(String productId, String offerId, ProductPurchaseDisplay displayProperties)
        {
            ProductListing2 product = GetProduct(productId);
            if (product == null)
            {
                Func<Task<PurchaseResult>> work = async delegate
                {
                    return LicenseData.CancelledResult(productId);
                };

                return work().AsAsyncOperation();
            }

            return RequestProductPurchase(product, offerId, displayProperties);
        }
    }
}
