/*
 * Wraps the Windows Store CurrentApp API in a static class whose calls return the app's own
 * registry, purchase and consumable types instead of the store types. Two static registries, one
 * for listings and one for licenses, are created once and re-initialized in place on each load, so
 * every caller shares the same instances. Listing loads fill the listing registry, and reading
 * LicenseInformation re-initializes the license registry with it. The lookup methods at the end
 * only read these registries and start no store call. Async work runs in a Task-returning lambda
 * that AsAsyncOperation turns into an IAsyncOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Store;
using System.Threading.Tasks;
using Windows.Foundation;

namespace RennoNo
{
	static class WinApp
	{
		public static Guid AppId
		{
			get 
			{
				return CurrentApp.AppId;
			}
		}

		public static Uri LinkUri
		{
			get 
			{
				return CurrentApp.LinkUri;
			}
		}

		/// <summary>
		/// Shared across every caller and reused by the Init calls below rather than replaced, so a
		/// reference handed out earlier sees later loads.
		/// </summary>
		static ListingRegistry mListingInformation = new ListingRegistry();
		static LicenseRegistry mLicenseInformation = new LicenseRegistry();

		public static LicenseRegistry LicenseInformation
		{
			get
			{
				// Each read fetches the current store license and passes the listing registry as
				// it stands from the last listing load.
				var info = CurrentApp.LicenseInformation;			
				mLicenseInformation.Init(info, mListingInformation);
				return mLicenseInformation;
			}
		}

		public static IAsyncOperation<string> GetAppReceiptAsync()
		{
			return CurrentApp.GetAppReceiptAsync();
		}

		public static IAsyncOperation<string> GetProductReceiptAsync( string productId )
		{
			return CurrentApp.GetProductReceiptAsync(productId);
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationAsync()
		{
			Func<Task<ListingRegistry>> action = async () =>

	 		{
				var listingInfo = await CurrentApp.LoadListingInformationAsync();
				// Overwrites the shared registry in place, so the returned object is the same one
				// that GetProduct and GetZenbedorProduct read.
				mListingInformation.Init(listingInfo);
				return mListingInformation;
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationByKeywordsAsync(IEnumerable<string> keywords)
		{
			Func<Task<ListingRegistry>> action = async () =>
			{
				// Same shared instance as the plain load, so a keyword or product-id load changes
				// what every other caller of the listing registry sees.
				var listingInfo = mListingInformation;
				{
					var info = await CurrentApp.LoadListingInformationByKeywordsAsync(keywords);
					listingInfo.Init(info);
				}
				return mListingInformation;
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationByProductIdsAsync(IEnumerable<string> productIds)
		{
			Func<Task<ListingRegistry>> action = async () =>
			{
				var listingInfo = mListingInformation;
				{
					var info = await CurrentApp.LoadListingInformationByProductIdsAsync(productIds);
					listingInfo.Init(info);
				}
				return mListingInformation;
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<IReadOnlyList<UnfulfilledConsumableInfo>> GetUnfulfilledConsumablesAsync()
		{
			Func<Task<IReadOnlyList<UnfulfilledConsumableInfo>>> action = async () =>
			{
				var info = await CurrentApp.GetUnfulfilledConsumablesAsync();
				// Sized to the store list's count, then each entry is wrapped in the app's
				// UnfulfilledConsumableInfo.
				var list = new List<UnfulfilledConsumableInfo>(info.Count);
				foreach(var l in info)
				{
					list.Add(new UnfulfilledConsumableInfo(l));
				}
				return list;
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<FulfillmentStatus> ReportConsumableFulfillmentAsync( string productId, Guid transactionId )
		{
			Func<Task<FulfillmentStatus>> action = async () =>
			{
				return (FulfillmentStatus)await CurrentApp.ReportConsumableFulfillmentAsync(productId, transactionId);
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<string> RequestAppPurchaseAsync(bool includeReceipt)
		{
			return CurrentApp.RequestAppPurchaseAsync(includeReceipt);
		}

		public static IAsyncOperation<PurchaseResult> RequestProductPurchaseAsync( string productId )
		{
			Func<Task<PurchaseResult>> action = async () =>
			{
				var r = await CurrentApp.RequestProductPurchaseAsync(productId);
				var results = r;
				return new PurchaseResult(results);
			};
			return action().AsAsyncOperation();
		}

		public static IAsyncOperation<PurchaseResult> RequestProductPurchaseAsync(string productId, string offerId, ProductPurchaseDisplay displayProperties)
		{
			Func<Task<PurchaseResult>> action = async () =>
			{
				// A null displayProperties throws inside the async lambda, so it faults the
				// returned operation and is not thrown from this call.
				var r = await CurrentApp.RequestProductPurchaseAsync(productId, offerId, displayProperties.WASProperties);
				return new PurchaseResult(r);
			};
			return action().AsAsyncOperation();
		}

		public static bool IsProductActive(string productId)
		{
			// Reads the license registry as last initialized, which happens only when
			// LicenseInformation is read.
			return mLicenseInformation.IsLicenseActive(productId);
		}

		public static ProductListing2 GetZenbedorProduct(string productId)
		{
			return mListingInformation.GetZenbedorProduct(productId);
		}

		public static ProductListing2 GetProduct(string productId)
		{
			return mListingInformation.GetProduct(productId);
		}

		public static ProductLicenseInfo GetLicense(string productId)
		{
			return mLicenseInformation.GetLicense(productId);
		}
	}
}
