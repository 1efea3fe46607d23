using Lumia.Imaging;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Transforms;
using Lumia.InteropServices.WindowsRuntime;
using System;
using Windows.ApplicationModel.Resources.Core;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.SpeechRecognition;
using Windows.Media.SpeechSynthesis;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Text;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using MovieMaker.Pages;
using Windows.Graphics.Display;
using Windows.UI.Notifications;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using MovieMaker.Models;
using Telerik.UI.Xaml.Controls.Primitives.TabStrip;

// Pour en savoir plus sur le modèle d'élément Page vierge, consultez la page http://go.microsoft.com/fwlink/?LinkId=391641

namespace MovieMaker
{
    /// <summary>
    /// Une page vide peut être utilisée seule ou constituer une page de destination au sein d'un frame.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Progress callback for a transcode; the operation reports progress on 0 to 100, while the
        /// status bar indicator takes 0 to 1, so 50 becomes 0.5.
        /// </summary>
        private async void TranscodeProgress(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
            // Skips the update once the operation is canceled or failed, and marshals the write
            // onto the UI thread through the dispatcher.
            if (ko.Status != AsyncStatus.Canceled && ko.Status != AsyncStatus.Error)
                await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => StatusBar.ProgressIndicator.ProgressValue = progress / 100);

        }
    }
}
