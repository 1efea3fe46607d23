/*
 * Shows one extra-content product and lets the user choose how to pay for it. On arrival the page
 * takes the product from App.currentExtraContent, binds it as the data context and subscribes to
 * the hardware back button; leaving the page unsubscribes. Tapping a payment option checks the
 * network, then either re-runs a store unlock for a product recorded as "PaidNotUnlocked" or
 * dispatches on the selected payment type. Back navigation is blocked while
 * App.IAP.FortumoCurrentPayment is non-null. Each handler reports its exceptions through
 * App.DisplayMessage under its own name instead of letting them propagate.
 */
namespace MovieMaker
{
    using MovieMaker.Common;
    using MovieMaker.Models;
    using MovieMaker.Pages;
    using System;
    using global::Ralrevia.IAPTools;
    using Windows.ApplicationModel.Resources;
    using Windows.Foundation;
    using Windows.Foundation.Collections;
    using Windows.Phone.UI.Input;
    using Windows.UI;
    using Windows.System.Threading;
    using Windows.UI.Core;
    using Windows.UI.Popups;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Animation;
    using Windows.UI.Xaml.Navigation;
    using Windows.ApplicationModel.Store;
	using System.Net.NetworkInformation;

    /// <summary>
    /// Page affichant les informations liées au produit.
    /// </summary>
    public sealed partial class ProductInfoPage : Page
    {
        /// <summary>
        /// Set by Init from App-wide state; it stays null until the page has been navigated to.
        /// </summary>
        public MovieMaker.Models.ExtraContentModel Product { get; set; }

        #region BackKey Pressed

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // Marked handled before any check, so the system's default back behaviour never
                // runs, even when navigation is blocked below.
                e.Handled = true;

                // While a Fortumo payment is pending, the press is swallowed and the page stays
                // put.
                if (App.IAP.FortumoCurrentPayment != null)
                {
                    return;
                }
                Frame.GoBack();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        #endregion

        /// <summary>
        /// Ce dictionnaire peut être remplacé par un modèle fortement typé approprié à votre problème.
        /// </summary>
        private ObservableDictionary defaultViewModel = new ObservableDictionary();

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// A failure in InitializeComponent is reported rather than thrown, so the page can exist
        /// without its named controls.
        /// </summary>
        public ProductInfoPage()
        {
            try
            {
                this.InitializeComponent();   
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, ".ctor");
            }
        }

        /// <summary>
        /// Initialise la page pour un produit donné.
        /// </summary>
        /// <param name="product">Produit contenant les données.</param>
        private void Init(ExtraContentModel product)
        {
            try
            {
                Product = product;
                // The product itself becomes the DataContext, so bindings on this page resolve
                // against the product, not DefaultViewModel.
                this.DataContext = Product;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "Init");
            }
        }

        #region Navigation

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // HardwareButtons.BackPressed is a static event. Without the matching removal in
                // OnNavigatedFrom, each visit would add another live subscription.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                // The navigation parameter is ignored, so App.currentExtraContent must already
                // hold the product before anyone navigates here.
                Init(App.currentExtraContent);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedTo");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }
        }

        #endregion

        #region Payments

        private async void ListBoxPayments_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // Check internet for ALL payments methods
                if(ListBoxPayments.SelectedItem != null && !NetworkInterface.GetIsNetworkAvailable())
                {
                    // A tap with no selected item does nothing at all, with or without a network.
                    await App.DisplayMessage("Please verify your internet connection and retry.", "", "ok");
                    return;
                }

                if (ListBoxPayments.SelectedItem != null)
                {
                    var productId = this.Product.ProductId;
                    // The per-product setting falls back to "notfound" when absent. Only the exact
                    // value "PaidNotUnlocked" takes the recovery path, whatever payment option is
                    // selected.
                    var currentAppLicenseInfo = Utils.GetSettings(productId.ToString(), "notfound", false);
                    
                    // OVERRIDE IF PAID BUT NOT UNLOCK : Once paied, always unlocked
                    if (currentAppLicenseInfo == "PaidNotUnlocked")
                    {
                        // The store purchase below is called with true for this recovery case,
                        // unlike the normal store path, which passes false.
                        await App.DisplayMessage("The " + productId.ToString() + " plugins was not completely installed, please finalize the installation.", "", "ok");

                        // Now unlock, always
                        await App.IAP.BuyProductFromStore(productId, true);
                    }
                    else    // normal process
                    {
                        // If the selected item is not a PaymentModel, the cast throws and the
                        // catch below reports it.
                        PaymentModel payment = (PaymentModel)ListBoxPayments.SelectedItem;

                        // A payment type other than these four cases falls through and does
                        // nothing.
                        switch (payment.Type)
                        {
                            case PaymentModel.PaymentType.Store:
                                await App.IAP.BuyProductFromStore(this.Product.ProductId, false);
                                break;

                            case PaymentModel.PaymentType.Fortumo:
                                await App.IAP.BuyProductFromFortumo(this.Product.ProductId);
                                break;

                            case PaymentModel.PaymentType.UnlockCode:
                                await App.IAP.ManagePromoCode(this.Product.ProductId);
                                break;

                            case PaymentModel.PaymentType.SlotMachine:
                                // This option does not buy anything here; it opens
                                // FeelingLuckyPage and passes the product ID as the navigation
                                // parameter.
                                await App.SecureNavigate(typeof(FeelingLuckyPage), this.Product.ProductId);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any awaited purchase, promo-code or navigation call above end up
                // here.
                App.DisplayMessage(ex, "ListBoxPayments_Tapped");
            }
        }

        #endregion
    }
}
