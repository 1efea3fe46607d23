/*
 * Produces receipt strings through LicenseData from the current AppId and licence state. A product
 * with no licence entry gets an empty string, while an existing entry gets a receipt whether or
 * not it is active.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Popups;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        public static IAsyncOperation<string> GetAppReceiptAsync()
        {
            Func<Task<string>> work = async delegate
            {
                // The receipt is built from the live registry, so it reflects any purchase made
                // since the last reload.
                return LicenseData.GetAppReceipt(AppId, LicenseInformation);
            };

            return work().AsAsyncOperation();
        }

        public static IAsyncOperation<string> GetProductReceiptAsync(string productId)
        {
            Func<Task<string>> work = async delegate
            {
                var license = LicenseInformation.GetLicense(productId);
                if (license != null)
                    return LicenseData.ReceiptFromLicense(AppId, license);
                else
                    return "";
            };

            return work().AsAsyncOperation();
        }
    }
}
