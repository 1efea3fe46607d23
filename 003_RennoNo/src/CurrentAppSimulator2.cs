/*
 * Holds the simulator's shared state, the listing and licence registries plus the app id and link,
 * and fills it from a JSON settings file. ReloadSimulatorAsync reads the whole file, then handles
 * the ListingInformation and LicenseInformation sections independently. A missing section leaves
 * that registry as it was, while a present one has its product or licence collection cleared and
 * rebuilt. The listing is loaded before the licences because each licence takes its consumable
 * flag from the listing. The string overload only resolves a file name in the installed package
 * before delegating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;

using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using Windows.Storage;
using Windows.Storage.Streams;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        /// <summary>
        /// Both registries are created once and only edited in place, never reassigned, so
        /// references handed out earlier stay current.
        /// </summary>
        internal static ListingRegistry mListingInformation = new ListingRegistry();
        internal static LicenseRegistry mLicenseInformation = new LicenseRegistry();

        public static Guid AppId { get; internal set; }

        public static Uri LinkUri { get; internal set; }

        public static LicenseRegistry LicenseInformation
        {
            get { return mLicenseInformation; }
        }

        /// <summary>
        /// Marks this as the overload WinRT exposes by default, since both ReloadSimulatorAsync
        /// overloads take one argument.
        /// </summary>
        [DefaultOverload]
        public static IAsyncAction ReloadSimulatorAsync(StorageFile settingsJsonFile)
        {
            Func<Task> work = async delegate
            {
                IRandomAccessStream stream = await settingsJsonFile.OpenAsync(Windows.Storage.FileAccessMode.Read);

                // The buffer is sized from the stream length so that a single read pulls in the
                // whole file.
                IBuffer buffer = new Windows.Storage.Streams.Buffer((uint)stream.Size);
                buffer = await stream.ReadAsync(buffer, (uint)stream.Size, InputStreamOptions.None);
                string json = DataReader.FromBuffer(buffer).ReadString(buffer.Length);

                JObject root = Json.Parse(json);

                JObject ListingInformation = Json.Object(root, "ListingInformation");
                JObject LicenseInformation = Json.Object(root, "LicenseInformation");

                if (ListingInformation != null)
                {
                    // Products are cleared before the App block is parsed. An AppId or LinkUri
                    // that is missing or malformed makes Guid.Parse or the Uri constructor throw,
                    // which ends the reload with an empty product list.
                    mListingInformation.Products.Clear();

                    JObject appinfo = Json.Object(ListingInformation, "App");
                    if (appinfo != null)
                    {
                        AppId = Guid.Parse(Json.String(appinfo, "AppId", ""));
                        LinkUri = new Uri(Json.String(appinfo, "LinkUri", ""));
                        mListingInformation.CurrentMarket = Json.String(appinfo, "CurrentMarket", "");
                        // The JSON number is read as a double and truncated to uint; an absent
                        // value means 0.
                        mListingInformation.AgeRating = (uint)Json.Number(appinfo, "AgeRating", 0.0);
                        mListingInformation.Name = Json.String(appinfo, "Name", "");
                        mListingInformation.Description = Json.String(appinfo, "Description", "");
                        mListingInformation.FormattedPrice = Json.String(appinfo, "FormattedPrice", "");
                    }

                    List<JObject> Products = Json.Array(ListingInformation, "Products");
                    if (Products != null)
                    {
                        foreach (var product in Products)
                        {
                            var ProductId = Json.String(product, "ProductId", "");
                            var Name = Json.String(product, "Name", "");
                            var Price = Json.String(product, "FormattedPrice", "");
                            // Products are durable unless IsDurable is explicitly false.
                            var ProductType = Json.Bool(product, "IsDurable", true) ? ProductKind.Durable : ProductKind.Consumable;

                            var livingStore = new ProductListing2(ProductId, Name, Price, ProductType);
                            livingStore.ServiceId = Json.String(product, "ServiceId", "");
                            livingStore.Tag = Json.String(product, "Tag", "");
                            livingStore.Description = Json.String(product, "Description", "");
                            var ImageUri = Json.String(product, "ImageUri", "");
                            // An empty ImageUri leaves the property unset; otherwise both relative
                            // and absolute paths are accepted.
                            if (ImageUri.Length > 0)
                                livingStore.ImageUri = new Uri(ImageUri, UriKind.RelativeOrAbsolute);
                            var Keywords = Json.Array(product, "Keywords");
                            if (Keywords != null)
                                livingStore.KeywordList.AddRange(Keywords.ConvertAll(keyword => keyword.StringValue));

                            // Entries with no ProductId are built but dropped, so they never
                            // appear in queries.
                            if (!string.IsNullOrEmpty(ProductId))
                                mListingInformation.Products.Add(ProductId, livingStore);
                        }
                    }
                }

                if (LicenseInformation != null)
                {
                    mLicenseInformation.Licenses.Clear();

                    JObject license = Json.Object(LicenseInformation, "App");
                    if (license != null)
                    {
                        mLicenseInformation.IsActive = Json.Bool(license, "IsActive", false);
                        // Absent flags default to an inactive trial.
                        mLicenseInformation.IsTrial = Json.Bool(license, "IsTrial", true);
                        string exDate = Json.String(license, "ExpirationDate", "");
                        // An empty or missing date means the licence never expires, which is
                        // stored as DateTimeOffset.MaxValue.
                        if (exDate.Length > 0)
                            mLicenseInformation.ExpirationDate = DateTimeOffset.Parse(exDate);
                        else
                            mLicenseInformation.ExpirationDate = DateTimeOffset.MaxValue;
                    }

                    List<JObject> products = Json.Array(LicenseInformation, "Products");
                    if (products != null)
                    {
                        foreach (var item in products)
                        {
                            var license2 = new ProductLicenseInfo();
                            license2.ProductId = Json.String(item, "ProductId", "");
                            license2.IsActive = Json.Bool(item, "IsActive", false);
                            string exDate = Json.String(item, "ExpirationDate", "");
                            if (exDate.Length > 0)
                                license2.ExpirationDate = DateTimeOffset.Parse(exDate);
                            else
                                license2.ExpirationDate = DateTimeOffset.MaxValue;

                            // This relies on the listing section having been loaded above; when
                            // the file has no ListingInformation, the previous listing is used.
                            license2.UpdateIsConsumable(mListingInformation);
                            mLicenseInformation.Licenses.Add(license2.ProductId, license2);
                        }
                    }
                }
            };

            return work().AsAsyncAction();
        }

        public static IAsyncAction ReloadSimulatorAsync(string settingsJson)
        {
            Func<Task> work = async delegate
            {
                // The name is resolved relative to the app's installed package folder, so the file
                // must ship with the package.
                StorageFile settingsJsonFile = await Package.Current.InstalledLocation.GetFileAsync(settingsJson);
                await CurrentAppSimulator2.ReloadSimulatorAsync(settingsJsonFile);
            };

            return work().AsAsyncAction();
        }

        /// <summary>
        /// Deactivates every licence but keeps the entries, so RequestProductPurchase treats those
        /// products as buyable again and GetUnfulfilledConsumablesAsync no longer lists them.
        /// </summary>
        internal static void ClearLocalZenbedorLicenses()
        {
            foreach (ProductLicenseInfo item in mLicenseInformation.Licenses.Values)
            {
                item.IsActive = false;
                item.ExpirationDate = DateTimeOffset.MaxValue;
            }
        }
    }
}
