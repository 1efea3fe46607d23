/*
 * Simulates purchase flows and consumable bookkeeping against the shared licence registry. App and
 * product purchases ask the user through a purchase dialog and, on confirmation, either clear the
 * app's trial flag or store a new active licence. A consumable stays listed as unfulfilled while
 * its licence is active and consumable, and reporting fulfilment removes that licence.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Popups;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        public static IAsyncOperation<IReadOnlyList<UnfulfilledConsumableInfo>> GetUnfulfilledConsumablesAsync()
        {
            Func<Task<IReadOnlyList<UnfulfilledConsumableInfo>>> work = async delegate
            {
                List<UnfulfilledConsumableInfo> response = new List<UnfulfilledConsumableInfo>();

                foreach (var item in mLicenseInformation.Licenses)
                {
                    ProductLicenseInfo license = item.Value;
                    // Inactive licences, such as those cleared by ClearLocalZenbedorLicenses, are
                    // left out even when they are consumable.
                    if (license.IsConsumable && license.IsActive)
                    {
                        response.Add(new UnfulfilledConsumableInfo(item.Key, license.OfferId, license.TransactionId, license.Amount));
                    }
                }

                return response;
            };

            return work().AsAsyncOperation();
        }

        public static IAsyncOperation<FulfillmentStatus> ReportConsumableFulfillmentAsync(String productId, Guid transactionId)
        {
            Func<Task<FulfillmentStatus>> work = async delegate
            {
                // Success depends only on whether a licence for productId was there to remove; a
                // second report for the same id gives NothingToFulfill.
                if (mLicenseInformation.RemoveLicense(productId))
                    return FulfillmentStatus.Succeeded;

                return FulfillmentStatus.NothingToFulfill;
            };

            return work().AsAsyncOperation();
        }



        internal static async Task<bool> ShowPurchaseAsync(string text, String title)
        {
            string caption = "[*] CurrentAppSimulator [*] Purchase " + title;
            MessageDialog dlg = new MessageDialog(text, caption);
            dlg.Commands.Add(new UICommand("purchase") { Id = 0 });
            dlg.Commands.Add(new UICommand("cancel") { Id = 1 });
            // Index 1 is cancel, so pressing Enter declines; a dismissed dialog returns null and
            // also counts as not purchased.
            dlg.DefaultCommandIndex = 1;

            IUICommand command = await dlg.ShowAsync();
            return (command != null && ((int)command.Id == 0));
        }


        public static IAsyncOperation<string> RequestAppPurchaseAsync(Boolean includeReceipt)
        {
            Func<Task<string>> work = async delegate
            {
                // A full, non-trial app skips the dialog and goes straight to the receipt step.
                if (LicenseInformation.IsTrial)
                {
                    var listing = CurrentAppSimulator2.mListingInformation;
                    var text = listing.Description + "\nAfter purchasing this app, all trial limitations will be removed.";
                    var props = new ProductPurchaseDisplay(listing.Name, null, text);
                    // Declining leaves IsTrial set and returns an empty string even when a receipt
                    // was requested.
                    if (await PurchaseDialogHelper.ShowPurchaseAsync(listing.FormattedPrice, props))
                        LicenseInformation.IsTrial = false;
                    else
                        return "";
                }

                return (includeReceipt ? await GetAppReceiptAsync() : "");
            };

            return work().AsAsyncOperation();
        }

        internal static IAsyncOperation<PurchaseResult> RequestProductPurchase(ProductListing2 product, string offerId, ProductPurchaseDisplay props)
        {
            Func<Task<PurchaseResult>> work = async delegate
            {
                PurchaseResult response = new PurchaseResult();
                response.OfferId = "";
                response.ReceiptXml = "";
                // A fresh id is generated on every call, including calls that end without a
                // purchase.
                response.TransactionId = Guid.NewGuid();
                response.Status = PurchaseStatus.NotPurchased;

                var license = LicenseInformation.GetLicense(product.ProductId);
                // An inactive existing licence, such as one cleared by ClearLocalZenbedorLicenses,
                // does not block a new purchase.
                if (license != null && license.IsActive)
                {
                    response.Status = PurchaseStatus.AlreadyPurchased;
                    return response;
                }

                // On confirmation the product gets an active licence with DateTimeOffset.MaxValue
                // as its expiry, so it reads as never expiring, and its Tag becomes the licence
                // Amount reported for unfulfilled consumables.
                if (await PurchaseDialogHelper.ShowPurchaseAsync(product.FormattedPrice, props))
                {
                    response.Status = PurchaseStatus.Succeeded;
                    license = new ProductLicenseInfo(product.ProductId, DateTimeOffset.MaxValue, true, product.IsConsumable);
                    license.Amount = product.Tag;

                    // Removing first frees the key, so an earlier inactive licence for this
                    // product is replaced instead of colliding with the Add.
                    LicenseInformation.Licenses.Remove(product.ProductId);
                    LicenseInformation.Licenses.Add(product.ProductId, license);
                }

                return response;
            };

            return work().AsAsyncOperation();
        }
    }
}
