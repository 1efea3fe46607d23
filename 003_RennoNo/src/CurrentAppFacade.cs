/*
 * Routes in-app store calls for licences, listings, receipts, purchases and consumable fulfilment
 * to WinApp, CurrentAppSimulator2, PaymentWrapper or ZenbedorBackend, according to the current
 * PaymentServiceMode. Most members first call ValidateServiceMode and switch on the mode it
 * returns, so a mode without credentials is downgraded before any backend is chosen. The class
 * holds static state: the mode, the credentials, a cached licence registry and the listing
 * registry from the last load. SetServiceParams should run before a Zenbedor mode is used. A
 * LoadListing call must finish before GetProduct or GetZenbedorProduct. LicenseChanged is raised
 * after listings load and after local licences are cleared.
 */
namespace RennoNo
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	using Windows.Storage;
	using Windows.ApplicationModel;
	using Windows.Foundation;
	using System.Runtime.InteropServices;

	public static class CurrentAppFacade
	{
		/// <summary>
		/// ValidateServiceMode reads these two values, and if either is null or empty, a Zenbedor
		/// mode falls back to a Windows mode.
		/// </summary>
		internal static String APIKey = null;
		internal static String ServiceSecret = null;
		/// <summary>
		/// A null value means the next LicenseInformation read fetches a new registry from the
		/// backend for the current mode.
		/// </summary>
		static LicenseRegistry mLicenseInformation = null;
		/// <summary>
		/// This is assigned only by LoadListing, so it stays null until a load completes. It
		/// reflects the mode in effect at that load.
		/// </summary>
		static ListingRegistry mListingInformation = null;


		/// <summary>
		/// This defaults to Zenbedor. With no credentials set, the first validation stores Windows
		/// in its place.
		/// </summary>
		static PaymentServiceMode mPaymentService = PaymentServiceMode.Zenbedor;

		internal static ListingRegistry ListingInformation
		{
			get
			{
				return mListingInformation;
			}
		}

		/// <summary>
		/// Credentials are stored before ValidateServiceMode runs, so a Zenbedor mode chosen
		/// earlier stays in place when both values are non-empty and falls back otherwise.
		/// </summary>
		public static void SetServiceParams([In] String apiKey, [In] String serviceSecret)
		{
			APIKey = apiKey;
			ServiceSecret = serviceSecret;
			PaymentWrapper.SetServiceSecret(serviceSecret);
			ValidateServiceMode();
		}


		public static PaymentServiceMode PaymentService
		{
			[param: In]
			set
			{
				// The licence cache is dropped only on a real change, so setting the current mode
				// again keeps it. The listing cache is never cleared here.
				if (mPaymentService != value)
				{
					mLicenseInformation = null;
					mPaymentService = value;

				}
			}
			get
			{
				return mPaymentService;
			}
		}

		internal static Boolean IsMock
		{
			get
			{
				// This is a flag test: it is true when every bit of WindowsMock is also set in the
				// mode. Its result for the Zenbedor members therefore depends on their underlying
				// values.
				return (mPaymentService & PaymentServiceMode.WindowsMock) == PaymentServiceMode.WindowsMock;
			}
		}

		internal static Boolean IsZenbedor
		{
			get
			{
				// Treats every enum value above WindowsMock as a Zenbedor mode, so this relies on
				// the Zenbedor members having larger underlying values than both Windows members.
				return (Int32)mPaymentService > (Int32)PaymentServiceMode.WindowsMock;
			}
		}


		/// <summary>
		/// Callers switch on the returned mode rather than reading the field. After this runs, the
		/// field holds one of the four named modes.
		/// </summary>
		internal static PaymentServiceMode ValidateServiceMode()
		{
			switch (mPaymentService)
			{
				case PaymentServiceMode.Windows:
					break;
				case PaymentServiceMode.WindowsMock:
					break;
				case PaymentServiceMode.Zenbedor:
				case PaymentServiceMode.ZenbedorMock:
					if (String.IsNullOrEmpty(APIKey) || String.IsNullOrEmpty(ServiceSecret))
					{
						// Missing credentials downgrade the mode and store it, so Zenbedor falls
						// back to Windows and ZenbedorMock to WindowsMock for this call and every
						// later one, until PaymentService is set again.
						mPaymentService = mPaymentService == PaymentServiceMode.Zenbedor ? PaymentServiceMode.Windows : PaymentServiceMode.WindowsMock;
						return mPaymentService;
					}
					break;
				// Any value outside the four named members, such as a cast integer or a combined
				// flag value, is reset to Windows and stored.
				default:
					mPaymentService = PaymentServiceMode.Windows;
					return mPaymentService;
			}
			return mPaymentService;
		}

		[Windows.Foundation.Metadata.DefaultOverloadAttribute()]
		public static IAsyncAction ReloadSimulatorAsync([In] StorageFile settingsJsonFile)
		{
			Func<Task> action = async () =>
			{
				// The cache is cleared before the reload so that the next LicenseInformation read
				// rebuilds from the reloaded settings. Every mode reaches the same simulator
				// reload.
				mLicenseInformation = null;

				switch (ValidateServiceMode())
				{
					case PaymentServiceMode.Windows:
					case PaymentServiceMode.WindowsMock:
						await CurrentAppSimulator2.ReloadSimulatorAsync(settingsJsonFile);
						break;

					case PaymentServiceMode.Zenbedor:
					case PaymentServiceMode.ZenbedorMock:
						await CurrentAppSimulator2.ReloadSimulatorAsync(settingsJsonFile);
						break;
				}
			};

			// The lambda starts running when it is invoked here, and the returned Task is wrapped
			// as a WinRT IAsyncAction.
			return action().AsAsyncAction();
		}

		public static IAsyncAction ReloadSimulatorAsync([In] String settingsJson)
		{
			Func<Task> action = async () => 
			{
				// The string is a file path resolved inside the package's installed folder, not
				// JSON text. That file is then passed to the StorageFile overload.
				var file = await Package.Current.InstalledLocation.GetFileAsync(settingsJson);
				await ReloadSimulatorAsync(file);
			};
			return action().AsAsyncAction();
		}

		public static Guid AppId
		{
			get
			{
				Guid result = Guid.Empty;

				// Both Zenbedor modes take their id from PaymentWrapper, whereas LinkUri and the
				// receipt calls use WinApp for those modes.
				switch (ValidateServiceMode())
				{
					case PaymentServiceMode.Windows:
						result = WinApp.AppId;
						break;
					case PaymentServiceMode.WindowsMock:
						result = CurrentAppSimulator2.AppId;
						break;
					case PaymentServiceMode.Zenbedor:
						result = PaymentWrapper.AppId;
						break;
					case PaymentServiceMode.ZenbedorMock:
						result = PaymentWrapper.AppId;
						break;
				}
				return result;
			}
		}

		public static Uri LinkUri
		{
			get
			{
				Uri result = null;
				// Only WindowsMock reads from the simulator. Every other mode, Zenbedor included,
				// uses WinApp.
				switch (ValidateServiceMode())
				{
					case PaymentServiceMode.Windows:
						result = WinApp.LinkUri;
						break;
					case PaymentServiceMode.WindowsMock:
						result = CurrentAppSimulator2.LinkUri;
						break;
					case PaymentServiceMode.Zenbedor:
						result = WinApp.LinkUri;
						break;
					case PaymentServiceMode.ZenbedorMock:
						result = WinApp.LinkUri;
						break;

				}
				return result;
			}
		}

		public static LicenseRegistry LicenseInformation
		{
			get
			{
				// Licence information is cached after the first read; it is rebuilt only after the
				// cache is cleared by a mode change, a simulator reload or
				// ClearLocalZenbedorLicenses.
				if (mLicenseInformation == null)
				{
					switch (ValidateServiceMode())
					{
						case PaymentServiceMode.Windows:
							mLicenseInformation = WinApp.LicenseInformation;
							break;
						case PaymentServiceMode.WindowsMock:
							mLicenseInformation = CurrentAppSimulator2.LicenseInformation;
							break;
						case PaymentServiceMode.Zenbedor:
							mLicenseInformation = WinApp.LicenseInformation;
							break;
						case PaymentServiceMode.ZenbedorMock:
							mLicenseInformation = WinApp.LicenseInformation;
							break;

					}

					// On every rebuild, the fresh registry is passed to LicenseStorage.LoadAll
					// before it is cached and returned.
					LicenseStorage.LoadAll(mLicenseInformation);
				}

				return mLicenseInformation;
			}
		}



		public static IAsyncOperation<String> GetAppReceiptAsync()
		{
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return WinApp.GetAppReceiptAsync();
				case PaymentServiceMode.WindowsMock:
					return CurrentAppSimulator2.GetAppReceiptAsync();
				case PaymentServiceMode.Zenbedor:
					return WinApp.GetAppReceiptAsync();
				case PaymentServiceMode.ZenbedorMock:
					return WinApp.GetAppReceiptAsync();
			}
			return WinApp.GetAppReceiptAsync();
		}

		public static IAsyncOperation<String> GetProductReceiptAsync([In] String productId)
		{
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return WinApp.GetProductReceiptAsync(productId);
				case PaymentServiceMode.WindowsMock:
					return CurrentAppSimulator2.GetProductReceiptAsync(productId);
				case PaymentServiceMode.Zenbedor:
					return WinApp.GetProductReceiptAsync(productId);
				case PaymentServiceMode.ZenbedorMock:
					return WinApp.GetProductReceiptAsync(productId);
			}
			return WinApp.GetProductReceiptAsync(productId);
		}

		/// <summary>
		/// Storage and simulator licences are cleared before the cache is nulled and the event
		/// fires. Handlers that read LicenseInformation then rebuild from the cleared state.
		/// </summary>
		public static void ClearLocalZenbedorLicenses()
		{
			LicenseStorage.Clear();
			CurrentAppSimulator2.ClearLocalZenbedorLicenses();

			mLicenseInformation = null;
			LicenseChanged.Invoke();
		}

		/// <summary>
		/// Sets the shared listing cache that GetProduct and GetZenbedorProduct read from, so those
		/// two need one of the LoadListing calls to have finished first.
		/// </summary>
		static async Task<ListingRegistry> LoadListing(Func<IAsyncOperation<ListingRegistry>> liveLoader,
														  Func<IAsyncOperation<ListingRegistry>> mockLoader)
		{
			// Validation must happen before IsZenbedor and IsMock are read, otherwise a mode
			// without credentials would still take the Zenbedor path.
			ValidateServiceMode();

			// Both the Zenbedor branch and the plain Windows branch use the live loader. Only a
			// non-Zenbedor mode with the mock bit set uses mockLoader. For example, WindowsMock
			// leads to mockLoader.
			if (IsZenbedor)
			{
				mListingInformation = await liveLoader();
			}
			else if (IsMock)
			{
				mListingInformation = await mockLoader();
			}
			else
			{
				mListingInformation = await liveLoader();
			}

			if(IsZenbedor)
			{
				// Reading LicenseInformation here may rebuild the licence cache before
				// ZenbedorBackend updates the new listing.
				await ZenbedorBackend.UpdateListing(mListingInformation, LicenseInformation);
			}

			// The event fires after every successful load, whatever the mode.
			LicenseChanged.Invoke();

			return mListingInformation;
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationAsync()
		{
			return LoadListing(WinApp.LoadListingInformationAsync, CurrentAppSimulator2.LoadListingInformationAsync).AsAsyncOperation();
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationByKeywordsAsync([In] IEnumerable<String> keywords)
		{
			// Wrapping each call in a lambda defers it, so only the loader that LoadListing
			// chooses actually runs, with the captured keywords.
			return LoadListing(() => { return WinApp.LoadListingInformationByKeywordsAsync(keywords); },
					  () => { return CurrentAppSimulator2.LoadListingInformationByKeywordsAsync(keywords); }).AsAsyncOperation();
		}

		public static IAsyncOperation<ListingRegistry> LoadListingInformationByProductIdsAsync([In] IEnumerable<String> productIds)
		{
			return LoadListing(() => { return WinApp.LoadListingInformationByProductIdsAsync(productIds); },
					    () => { return CurrentAppSimulator2.LoadListingInformationByProductIdsAsync(productIds); }).AsAsyncOperation();
		}

		public static IAsyncOperation<IReadOnlyList<UnfulfilledConsumableInfo>> GetUnfulfilledConsumablesAsync()
		{
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return WinApp.GetUnfulfilledConsumablesAsync();
				case PaymentServiceMode.WindowsMock:
					return CurrentAppSimulator2.GetUnfulfilledConsumablesAsync();
				case PaymentServiceMode.Zenbedor:
				case PaymentServiceMode.ZenbedorMock:
					return PaymentWrapper.GetUnfulfilled();

			}
			return WinApp.GetUnfulfilledConsumablesAsync();
		}

		public static IAsyncOperation<FulfillmentStatus>
			ReportConsumableFulfillmentAsync([In] string productId, [In] Guid transactionId)
		{
			// Unlike the receipt calls, fulfilment in the Windows modes also goes through
			// PaymentWrapper, with a separate entry point for each mode.
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return PaymentWrapper.FulfillWinApp(productId, transactionId);
				case PaymentServiceMode.WindowsMock:
					return PaymentWrapper.FulfillWinSim(productId, transactionId);
				case PaymentServiceMode.Zenbedor:
				case PaymentServiceMode.ZenbedorMock:
					return PaymentWrapper.FulfillZenbedor(productId, transactionId);
			}
			return null;
		}

		public static IAsyncOperation<String> RequestAppPurchaseAsync([In] Boolean includeReceipt)
		{
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return WinApp.RequestAppPurchaseAsync(includeReceipt);
				case PaymentServiceMode.WindowsMock:
					return CurrentAppSimulator2.RequestAppPurchaseAsync(includeReceipt);
				case PaymentServiceMode.Zenbedor:
					return WinApp.RequestAppPurchaseAsync(includeReceipt);
				case PaymentServiceMode.ZenbedorMock:
					return WinApp.RequestAppPurchaseAsync(includeReceipt);
			}
			return WinApp.RequestAppPurchaseAsync(includeReceipt);
		}

		public static IAsyncOperation<PurchaseResult> RequestProductPurchaseAsync([In] String productId)
		{
			// This single-argument overload reaches the same PaymentWrapper entry points as the
			// three-argument overload, with a null offer id and null display properties.
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return PaymentWrapper.PurchaseWinApp(productId, null, null);
				case PaymentServiceMode.WindowsMock:
					return PaymentWrapper.PurchaseWinSim(productId, null, null);
				case PaymentServiceMode.Zenbedor:
				case PaymentServiceMode.ZenbedorMock:
					return PaymentWrapper.PurchaseZenbedor(productId, null, null);
			}
			return PaymentWrapper.PurchaseWinApp(productId, null, null);
		}

		public static IAsyncOperation<PurchaseResult>
			RequestProductPurchaseAsync([In] String productId, [In] String offerId, [In] ProductPurchaseDisplay displayProperties)
		{
			switch (ValidateServiceMode())
			{
				case PaymentServiceMode.Windows:
					return PaymentWrapper.PurchaseWinApp(productId, offerId, displayProperties);
				case PaymentServiceMode.WindowsMock:
					return PaymentWrapper.PurchaseWinSim(productId, offerId, displayProperties);
				case PaymentServiceMode.Zenbedor:
				case PaymentServiceMode.ZenbedorMock:
					return PaymentWrapper.PurchaseZenbedor(productId, offerId, displayProperties);
			}
			return PaymentWrapper.PurchaseWinApp(productId, offerId, displayProperties);
		}

		public static Boolean IsProductActive([In] String productId)
		{
			// This goes through the LicenseInformation property, so it validates the mode and
			// builds the cache when the cache is empty.
			return LicenseInformation.IsLicenseActive(productId);
		}

		public static ProductListing2 GetZenbedorProduct([In] String productId)
		{
			// This reads the listing cache directly without validating the mode, so the result
			// follows the mode used at the last load.
			return mListingInformation.GetZenbedorProduct(productId);
		}

		public static ProductListing2 GetProduct([In] String productId)
		{
			return mListingInformation.GetProduct(productId);
		}

		public static ProductLicenseInfo GetLicense([In] String productId)
		{
			return LicenseInformation.GetLicense(productId);
		}

        /// <summary>
        /// This one shared instance is invoked by ClearLocalZenbedorLicenses and by LoadListing.
        /// </summary>
        internal static WRTLicenseChanged LicenseChanged = new WRTLicenseChanged();
	}
}
