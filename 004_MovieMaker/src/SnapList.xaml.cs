/*
 * Shows a message dialog naming the event when the Scroller control is tapped, released or
 * finishes a manipulation. All three handlers share ShowDialogAsync, which uses one flag to keep
 * just one dialog open at a time.
 */
namespace MovieMaker {
    using System;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Storage.Pickers;
    using Windows.UI.Popups;
    using Windows.UI.ViewManagement;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Animation;
    using Windows.UI.Xaml.Navigation;
    using System.Runtime.InteropServices.WindowsRuntime;

    public sealed partial class SnapList : Windows.UI.Xaml.Controls.Page {
        #region Constructor
        /// <summary>
        /// The handlers are attached after InitializeComponent because Scroller is set up from the
        /// XAML there.
        /// </summary>
        public SnapList() {
            this.InitializeComponent();
            this.Scroller.ManipulationCompleted += Scroller_ManipulationCompleted;
            this.Scroller.PointerReleased += Scroller_PointerReleased;
            this.Scroller.Tapped += Scroller_Tapped;
        }
        #endregion

        #region Methods
        /// <summary>
        /// These are async void handlers; an event that arrives while a dialog is still open
        /// shows no dialog of its own. Several events from one touch can each try to open a dialog.
        /// </summary>
        private async void Scroller_Tapped(object sender, TappedRoutedEventArgs e) {
            await ShowDialogAsync("Tapped");
        }

        private async void Scroller_PointerReleased(object sender, PointerRoutedEventArgs e) {
            await ShowDialogAsync("PointerReleased");
        }

        private async void Scroller_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e) {
            await ShowDialogAsync("ManipulationCompleted");
        }

        private bool isDialogShowing;

        private async Task ShowDialogAsync(string text) {
            if (isDialogShowing) {
                return;
            }
            // The flag is set before the first await, so a second event handled on the same thread
            // while the dialog is up finds it already true.
            isDialogShowing = true;
            try {
                await new MessageDialog(text).ShowAsync();
            } finally {
                // Resetting the flag in finally lets later events show dialogs again even if
                // ShowAsync throws.
                isDialogShowing = false;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
        }
        #endregion
    }
}
