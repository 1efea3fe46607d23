/*
 * Shows a coin offer and, when its content is tapped, opens a store web address. The constructor
 * sets the coin product and starts in the NotPublished visual state. A tap with a network
 * available shows a status bar progress indicator, dims the content, launches the address, and
 * undoes both two seconds later. While the page is shown, the hardware back button navigates back.
 * Leaving the page removes that handler and also undoes the status bar and dimming.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using MovieMaker.Common;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Media;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Ralrevia.Controls;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Input;
using Windows.UI.ViewManagement;
using MovieMaker.Models;

namespace MovieMaker
{
    public sealed partial class GetCoinsPage : Page
    {
        /// <summary>
        /// The names are passed to VisualStateManager through ToString, so each one must match a
        /// visual state name defined for the page.
        /// </summary>
        enum GUIReviewCheckStates
        {
            NotPublished,
            WaitingForCheck,
            Published
        }
        DateTime RatePostDate = DateTime.MaxValue;

        #region Default View models
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        public ObservableDictionary DefaultViewModel { get { return this.defaultViewModel; } }
        #endregion
        public GetCoinsPage()
        {
            this.InitializeComponent();
            StoreItemCoins.Product = new ExtraContentModel(title: "10 Extra Coins", image: "ms-appx:///Assets/coins.png");
            // Passing false switches to the state without playing a transition.
            VisualStateManager.GoToState(this, GUIReviewCheckStates.NotPublished.ToString(), false);
        }       
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // This is paired with the removal in OnNavigatedFrom. Without that removal, each
                // visit would add another handler, and one press would call GoBack several times.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "GetCioins.OnNavigateTo");
            }
        }

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // Marking the press as handled stops the system's default back action, so only
                // this frame navigation runs.
                e.Handled = true;
                this.Frame.GoBack();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }       
        protected async override void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {                
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
                // This restores the status bar and opacity that ContentRoot_Tapped changes, in
                // case the page is left before its delayed reset runs.
                await App.HideStatusBar();
                ContentRoot.Opacity = 1.0;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }
        }
        
        private void ButtonFeedback_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void webBrowser_NavigationFailed(object sender, WebViewNavigationFailedEventArgs e)
        {
           
        }

        private async void ContentRoot_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // The check runs before any UI change, so returning early leaves nothing dimmed or
                // shown.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    await App.DisplayMessage("Please verify your internet connection and retry.");
                    return;
                }
                StatusBar statusBar = StatusBar.GetForCurrentView();
                statusBar.ProgressIndicator.ProgressValue = 0;
                statusBar.ProgressIndicator.Text = "Opening...";
                await statusBar.ProgressIndicator.ShowAsync();
                await statusBar.ShowAsync();
                ContentRoot.Opacity = 0.3;
                await Windows.System.Launcher.LaunchUriAsync(new Uri("http://www.windowsphone.com/s?appid=00000000-0000-0000-0000-000000000000"));
                // The reset is delayed 2000 ms after the launch call completes, so the dimmed
                // "Opening..." state stays visible for that time.
                Utils.RunDelayedMs(delay_ms: 2000, a: async () => 
                {
                    await App.HideStatusBar();
                    ContentRoot.Opacity = 1.0;                    
                });
            }
            catch(Exception ex)
            {
                App.DisplayMessage(ex, "ContentRoot_Tapped");
            }
       }
    }
}
