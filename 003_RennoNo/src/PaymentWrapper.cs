using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Store;
using Windows.Foundation;

namespace RennoNo
{
    /// <summary>
    /// Payment wrapper class for WinApp, WinSim and Zenbedor managed products.
    /// </summary>
    internal static class PaymentWrapper
    {
        /// <summary>
        /// Stays null until SetServiceSecret is called. Zenbedor purchases use it without a null
        /// check, so SetServiceSecret must come first.
        /// </summary>
        private static Payment2 mPayment = null;
        private static Guid? mAppGuid = null;

        static Guid LoadAppGuid()
        {
            PackageId id = Package.Current.Id;
            String guidv = id.Name;
            // The package name must be in GUID format, or the Guid constructor throws. The parsed
            // value is cached, so the package is read at most once.
            mAppGuid = new Guid(guidv);
            return mAppGuid.Value;
        }

        public static Guid AppId
        {
            get
            {
                // In WindowsMock mode the simulator's ID is used and the package is never read.
                if (CurrentAppFacade.PaymentService == PaymentServiceMode.WindowsMock)
                    return CurrentAppSimulator2.AppId;
                return mAppGuid ?? LoadAppGuid();
            }
        }

        /// <summary>
        /// Sets the service secret of the payment, creating the payment on first use.
        /// </summary>
        /// <param name="serviceSecret"></param>
        public static void SetServiceSecret(string serviceSecret)
        {
            // Completed is subscribed only when the payment is created, so repeated calls never
            // attach the handler twice. Later calls only replace the secret.
            if (mPayment == null)
            {
                mPayment = new Payment2("", serviceSecret);
                mPayment.Completed += mPayment_Completed;
            }
            else
                Payment2.ViewModel.serviceSecret = serviceSecret;
        }        

        /// <summary>
        /// Event handler for the payment's Completed event.
        /// </summary>
        private static void mPayment_Completed(object sender, PaymentCompletedArgs e)
        {
            // Only completions whose sender equals the string "async" and that carry both a
            // service and a product ID produce a license. Anything else is ignored.
            if (!Object.Equals(sender, "async") || e == null || String.IsNullOrEmpty(e.service_id) || String.IsNullOrEmpty(e.product_id))
                return;
            FinishPurchase(e.product_id, GetPurchaseResults(e));
        }

        /// <summary>
        /// Converts a completed payment into purchase results.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private static PurchaseResult GetPurchaseResults(PaymentCompletedArgs e)
        {
            PurchaseResult result = new PurchaseResult();
            result.OfferId = "";
            result.ReceiptXml = "";
            result.Amount = e.amount;
            // A non-empty public_id must be in GUID format, or the Guid constructor throws
            // FormatException. Without one, a fresh random ID stands in as the transaction ID.
            result.TransactionId = !String.IsNullOrEmpty(e.public_id) ? new Guid(e.public_id) : Guid.NewGuid();
            // Every status other than ok maps to NotPurchased, so FinishPurchase leaves the
            // licenses untouched.
            result.Status = e.status == PaymentStatuses.ok ? PurchaseStatus.Succeeded : PurchaseStatus.NotPurchased;
            return result;
        }

        /// <summary>
        /// Registers the license of a successfully purchased product and notifies about the license change.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static PurchaseResult FinishPurchase(String productId, PurchaseResult result)
        {
            // Only a successful purchase changes licenses. Any other result is handed back
            // unchanged.
            if (result.Status != PurchaseStatus.Succeeded)
                return result;
            ProductListing2 lisiting = CurrentAppFacade.GetProduct(productId);
            // Store products take their amount from the listing Tag, replacing whatever the
            // purchase result carried.
            if (!lisiting.IsZenbedorManaged)
                result.Amount = lisiting.Tag;
            
            ProductLicenseInfo license = CurrentAppFacade.LicenseInformation.GetLicense(productId);
            // A product bought for the first time gets a license that never expires, keyed by its
            // product ID. A repeat purchase reuses and overwrites the existing license.
            if (license == null)
            {
                license = new ProductLicenseInfo();
                license.ProductId = productId;
                license.ExpirationDate = DateTimeOffset.MaxValue;
                CurrentAppFacade.LicenseInformation.Licenses.Add(productId, license);
            }

            license.IsActive = true;

            license.IsConsumable = lisiting.ProductType == ProductKind.Consumable;

            license.TransactionId = result.TransactionId;
            license.OfferId = result.OfferId;
            license.Amount = result.Amount;
            // The license is saved before LicenseChanged fires, so handlers see the stored state.
            LicenseStorage.Save(license);
            CurrentAppFacade.LicenseChanged.Invoke();
            return result;
        }


        /// <summary>
        /// Waits for the purchase operation and then registers the license of the purchased product.
        /// </summary>
        /// <returns></returns>
        public static IAsyncOperation<PurchaseResult> FinishPurchase(String productId, IAsyncOperation<PurchaseResult> result)
        {
            // The license is registered only after the store operation completes, using its
            // result.
            Func<Task<PurchaseResult>> finish = async () => FinishPurchase(productId, await result);
            return finish().AsAsyncOperation();
        }


        /// <summary>
        /// PurchaseAsync wrapper for Zenbedor managed products.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private static IAsyncOperation<PurchaseResult> PurchaseZenbedorProduct(ProductListing2 product)
        {
            Func<Task<PurchaseResult>> purchase = async () =>
            {
                PurchaseResult uf = null;
                // An already active product opens no payment. A consumable reports NotFulfilled,
                // so it must be fulfilled before it can be bought again, and a durable reports
                // AlreadyPurchased.
                if (CurrentAppFacade.IsProductActive(product.ProductId))
                {
                    uf = new PurchaseResult();
                    if (product.ProductType == ProductKind.Consumable)
                        uf.Status = PurchaseStatus.NotFulfilled;
                    else
                        uf.Status = PurchaseStatus.AlreadyPurchased;
                    return uf;
                }
                // The shared mPayment and the static Payment2 fields hold the ID, service and
                // parameters of whatever payment was active before. They are saved here and
                // restored once ShowAsync returns, so this product's values stay in effect only
                // for this one purchase.
                String lastPaymentID = Payment2.CurrentPaymentPublicID;
                String lastSvID = Payment2.ViewModel.serviceID;
                List<KeyValuePair<String, String>> lastParams = mPayment.CopyParameters();
                Payment2.CurrentPaymentPublicID = null;
                Payment2.ViewModel.serviceID = product.ServiceId;
                // Parameters are cleared before "source" and "test" are added, so the purchase
                // carries only these and none of the saved ones.
                mPayment.ClearParameters();
                Payment2.CurrentPaymentProductID = product.ProductId;
                mPayment.AddParameter("source", "winrouter");
                if (CurrentAppFacade.PaymentService == PaymentServiceMode.ZenbedorMock)
                    mPayment.AddParameter("test", "ok");
                mPayment.PollPendingPayments();
                PaymentCompletedArgs result = await mPayment.ShowAsync();
                Payment2.CurrentPaymentPublicID = lastPaymentID;
                Payment2.ViewModel.serviceID = lastSvID;
                mPayment.SetParameters(lastParams);
                Payment2.CurrentPaymentProductID = null;
                uf = GetPurchaseResults(result);

                // The listing's Amount prefers this value over Tag once it is non-empty. It is
                // stored even when the status is not Succeeded.
                product.ZenbedorAmount = uf.Amount;
                return FinishPurchase(product.ProductId, uf);
            };
            return purchase().AsAsyncOperation();
        }

        /// <summary>
        /// Purchases a product through the store and registers its license on success.
        /// </summary>        
        /// <param name="pid"></param>
        /// <param name="oid"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static IAsyncOperation<PurchaseResult> PurchaseWinApp(String pid, String oid, ProductPurchaseDisplay p)
        {
            // Without display properties the single-argument overload is used, and oid is ignored.
            return FinishPurchase(pid, p == null ? WinApp.RequestProductPurchaseAsync(pid) : WinApp.RequestProductPurchaseAsync(pid, oid, p));
        }

        /// <summary>
        /// Purchases a product through the store simulator and registers its license on success.
        /// </summary>
        /// <returns></returns>
        public static IAsyncOperation<PurchaseResult> PurchaseWinSim(String pid, String oid, ProductPurchaseDisplay p)
        {
            // Without display properties the single-argument overload is used, and oid is ignored.
            return FinishPurchase(pid, p == null ? CurrentAppSimulator2.RequestProductPurchaseAsync(pid) : CurrentAppSimulator2.RequestProductPurchaseAsync(pid, oid, p));
        }
        /// <summary>
        /// Purchases a Zenbedor managed product, or falls back to the store for other products.
        /// </summary>
        /// <returns></returns>
        public static IAsyncOperation<PurchaseResult> PurchaseZenbedor(String pid, String oid, ProductPurchaseDisplay p)
        {
            ProductListing2 lisiting = CurrentAppFacade.GetZenbedorProduct(pid);
            // A product without a Zenbedor listing is bought through the store instead.
            return lisiting != null ? PurchaseZenbedorProduct(lisiting) : PurchaseWinApp(pid, oid, p);
        }

        
        /// <summary>
        /// Removes the license of the product when the fulfillment finished it.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        private static FulfillmentStatus FinishFulfill(String productId, FulfillmentStatus fr)
        {
            // Succeeded, PurchaseReverted and NothingToFulfill end the consumable, so its license
            // is removed from memory and storage. Any other status leaves the license in place.
            switch (fr)
            {
                case FulfillmentStatus.Succeeded:
                case FulfillmentStatus.PurchaseReverted:
                case FulfillmentStatus.NothingToFulfill:
                    break;
                default: return fr;
            }
            CurrentAppFacade.LicenseInformation.RemoveLicense(productId);
            LicenseStorage.Remove(productId);
            return fr;
        }

        /// <summary>
        /// Reports the fulfillment of a consumable product to the store.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="transactionId"></param>
        /// <returns></returns>
        public static IAsyncOperation<FulfillmentStatus> FulfillWinApp(String productId, Guid transactionId)
        {
            Func<Task<FulfillmentStatus>> fulfill = async () => { return FinishFulfill(productId, await WinApp.ReportConsumableFulfillmentAsync(productId, transactionId)); };
            return fulfill().AsAsyncOperation<FulfillmentStatus>();
        }

        /// <summary>
        /// Reports the fulfillment of a consumable product to the store simulator.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="transactionId"></param>
        /// <returns></returns>
        public static IAsyncOperation<FulfillmentStatus> FulfillWinSim(String productId, Guid transactionId)
        {
            Func<Task<FulfillmentStatus>> fulfill = async () => { return FinishFulfill(productId, await CurrentAppSimulator2.ReportConsumableFulfillmentAsync(productId, transactionId)); };
            return fulfill().AsAsyncOperation<FulfillmentStatus>();
        }

        /// <summary>
        /// Fulfills a Zenbedor managed consumable locally, or reports the fulfillment to the store for other products.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="transactionId"></param>
        /// <returns></returns>
        public static IAsyncOperation<FulfillmentStatus> FulfillZenbedor(String productId, Guid transactionId)
        {
            ProductListing2 lisiting = CurrentAppFacade.GetZenbedorProduct(productId);
            if (lisiting != null)
            {
                Func<Task<FulfillmentStatus>> fulfill = async () =>
                {
                    ProductLicenseInfo lic = CurrentAppFacade.GetLicense(productId);
                    // A missing, non-consumable or inactive license returns NothingToFulfill
                    // directly without passing through FinishFulfill, so no license is removed in
                    // this case.
                    if (lic == null || !lic.IsConsumable || !lic.IsActive)
                        return FulfillmentStatus.NothingToFulfill;
                    // Zenbedor consumables are fulfilled locally, and the transaction ID is not
                    // checked.
                    return FinishFulfill(productId, FulfillmentStatus.Succeeded);
                };
                return fulfill().AsAsyncOperation();
            }
            // Products without a Zenbedor listing are reported to the store instead.
            return FulfillWinApp(productId, transactionId);
        }

        /// <summary>
        /// Retrieves the unfulfilled consumables from the stored licenses.
        /// </summary>
        /// <returns></returns>
        public static IAsyncOperation<IReadOnlyList<UnfulfilledConsumableInfo>> GetUnfulfilled()
        {
            Func<Task<IReadOnlyList<UnfulfilledConsumableInfo>>> unfulfilled = async () =>
            {
                List<UnfulfilledConsumableInfo> list = new List<UnfulfilledConsumableInfo>();
                foreach (var license in CurrentAppFacade.LicenseInformation.Licenses)
                {
                    ProductLicenseInfo pl = license.Value;
                    // Every consumable license is listed, whether or not it is active.
                    if (pl.IsConsumable)
                        list.Add(new UnfulfilledConsumableInfo(license.Key, pl.OfferId, pl.TransactionId, pl.Amount));
                }
                return (IReadOnlyList<UnfulfilledConsumableInfo>)list;
            };
            return unfulfilled().AsAsyncOperation<IReadOnlyList<UnfulfilledConsumableInfo>>();
        }


    }

    /// <summary>
    /// Data returned from a purchase.
    /// </summary>
    public sealed partial class PurchaseResult
    {
        internal PurchaseResult() { }

        /// <summary>
        /// Data returned from a purchase.
        /// </summary>
        public PurchaseResult(Windows.ApplicationModel.Store.PurchaseResults pr)
        {
            OfferId = pr.OfferId;
            ReceiptXml = pr.ReceiptXml;
            // The cast relies on PurchaseStatus sharing its numeric values with the platform enum.
            Status = (PurchaseStatus)pr.Status;
            TransactionId = pr.TransactionId;
            // The platform result carries no amount, so it starts empty.
            Amount = "";
        }
    }

    /// <summary>
    /// Information about a consumable that has not been fulfilled yet.
    /// </summary>
    public sealed partial class UnfulfilledConsumableInfo
    {
        internal UnfulfilledConsumableInfo() { }

        /// <summary>
        /// Copies the platform UnfulfilledConsumable.
        /// </summary>
        public UnfulfilledConsumableInfo(Windows.ApplicationModel.Store.UnfulfilledConsumable uc)
        {
            OfferId = uc.OfferId;
            ProductId = uc.ProductId;
            TransactionId = uc.TransactionId;
            // The platform record carries no amount, so it starts empty.
            Amount = "";
        }

        /// <summary>
        /// Creates the information for an unfulfilled consumable.
        /// </summary>
        public UnfulfilledConsumableInfo(string productId, string offerId, Guid transactionId, string amount)
        {
            OfferId = offerId;
            ProductId = productId;
            TransactionId = transactionId;
            Amount = amount;
        }

    }

    /// <summary>
    /// Properties that allow you to specify additional information about a product at the time of purchase.
    /// </summary>
    public sealed partial class ProductPurchaseDisplay
    {
        internal Windows.ApplicationModel.Store.ProductPurchaseDisplayProperties WASProperties
        {
            get 
            {
                // Each read builds a new platform object from the current values.
                var result = new Windows.ApplicationModel.Store.ProductPurchaseDisplayProperties();
                result.Description = Description;
                result.Image = Image;
                result.Name = Name;
                return result;
            }
        }

        /// <summary>
        /// Properties that allow you to specify additional information about a product at the time of purchase.
        /// </summary>
        public ProductPurchaseDisplay() { }

        /// <summary>
        /// Properties that allow you to specify additional information about a product at the time of purchase.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="image"></param>
        /// <param name="description"></param>
        public ProductPurchaseDisplay(string name, Uri image, string description)
        {
            Name = name;
            Image = image;
            Description = description;
        }

        /// <summary>
        /// Properties that allow you to specify additional information about a product at the time of purchase.
        /// </summary>
        /// <param name="dp"></param>
        public ProductPurchaseDisplay(Windows.ApplicationModel.Store.ProductPurchaseDisplayProperties dp)
        {
            Description = dp.Description;
            Image = dp.Image;
            Name = dp.Name;
        }
    }

    /// <summary>
    /// Product listing contains details about an application's add-on.
    /// </summary>
    public sealed partial class ProductListing2
    {
        internal String ServiceId
        {
            get;
            set;
        }

        internal List<String> KeywordList;

        /// <summary>
        /// Gets a value that specifies whether the product is Zenbedor managed.
        /// </summary>
        public Boolean IsZenbedorManaged
        {
            get
            {
                // Only a non-empty ServiceId marks a product as Zenbedor managed. Every
                // constructor except the copy constructor sets it to "", so the listing is not
                // Zenbedor managed unless ServiceId is set later.
                return !String.IsNullOrEmpty(ServiceId);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this add-on is consumable.
        /// </summary>
        public Boolean IsConsumable
        {
            get
            {
                return ProductType == ProductKind.Consumable;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this add-on is durable.
        /// </summary>
        public Boolean IsDurable
        {
            get
            {
                return ProductType == ProductKind.Durable;
            }
        }

        /// <summary>
        /// Gets a list of app-defined keyword strings for this add-on.
        /// </summary>
        public IEnumerable<string> Keywords
        {
            get
            {
                return KeywordList;
            }
        }


        /// <summary>
        /// Gets the amount paid for the product, or its tag until a Zenbedor amount is set.
        /// </summary>
        public String Amount
        {
            get
            {
                // For example, a Zenbedor product with Tag "100" reports "100" until a purchase
                // stores ZenbedorAmount "250", and then reports "250". Products that are not
                // Zenbedor managed always report Tag.
                return !IsZenbedorManaged || String.IsNullOrEmpty(ZenbedorAmount) ? Tag : ZenbedorAmount;
            }
        }

        internal String ZenbedorAmount
        {
            get;
            set;
        }

        internal ProductListing2() { }

        internal ProductListing2(String productId, String name, String price, ProductKind type)
        {
            ProductId = productId;
            Name = name;
            FormattedPrice = price;
            ProductType = type;
            ServiceId = "";            
            Description = "";
            ImageUri = null;            
            KeywordList = new List<string>();
            Tag = "";
            ZenbedorAmount = "";
        }

        internal ProductListing2(ProductListing2 pl)
        {
            ProductId = pl.ProductId;            
            Name = pl.Name;            
            FormattedPrice = pl.FormattedPrice;                                    
            ProductType = pl.ProductType;                        
            ServiceId = pl.ServiceId;            
            Description = pl.Description;            
            ImageUri = pl.ImageUri;
            Tag = pl.Tag;            
            // The keyword list is copied, so changing it on the copy leaves the source unchanged.
            KeywordList = new List<String>(pl.KeywordList);
            Tag = pl.Tag;
            ZenbedorAmount = pl.ZenbedorAmount;    
        }
        /// <summary>
        /// Product listing contains details about an application's add-on that are returned from Windows Store.
        /// </summary>
        public ProductListing2(Windows.ApplicationModel.Store.ProductListing pl)
        {
            FormattedPrice = pl.FormattedPrice;
            Name = pl.Name;            
            ProductId = pl.ProductId;
            ServiceId = "";
            ProductType = pl.ProductType;
            Description = pl.Description;
            ImageUri = pl.ImageUri;
            Tag = pl.Tag;
            // The platform keywords are copied into a list that this listing owns.
            KeywordList = new List<string>(pl.Keywords);
            ZenbedorAmount = "";            
        }
    }
}
