global using FulfillmentStatus = Windows.ApplicationModel.Store.FulfillmentResult;
global using ProductKind = Windows.ApplicationModel.Store.ProductType;

using System.Threading.Tasks;

namespace RennoNo
{
    /// <summary>
    /// The backend that CurrentAppFacade routes to. ZenbedorMock carries the WindowsMock bit and
    /// both Zenbedor modes lie above WindowsMock, as IsMock and IsZenbedor expect.
    /// </summary>
    public enum PaymentServiceMode
    {
        Windows = 0,
        WindowsMock = 1,
        Zenbedor = 2,
        ZenbedorMock = 3
    }

    /// <summary>
    /// The store's ProductPurchaseStatus values, plus Fulfilled for receipts of fulfilled purchases.
    /// </summary>
    public enum PurchaseStatus
    {
        Succeeded = 0,
        AlreadyPurchased = 1,
        NotFulfilled = 2,
        NotPurchased = 3,
        Fulfilled = 4
    }

    public interface ISerializer
    {
        void Serialize(JsonSerializer serializer);
    }

    interface ILicenseInformationClass { }

    interface IListingInformationClass { }

    interface IProductLicenseClass { }

    static class PurchaseDialogHelper
    {
        /// <summary>
        /// The simulator's purchase dialog for a product or the app; true when "purchase" is chosen.
        /// </summary>
        internal static Task<bool> ShowPurchaseAsync(string formattedPrice, ProductPurchaseDisplay props)
        {
            return CurrentAppSimulator2.ShowPurchaseAsync(props.Description + "\nPrice: " + formattedPrice, props.Name);
        }
    }
}
