/*
 * Builds a square 480×480 JPEG thumbnail from one frame of the current movie and stores it as the
 * uploader thumbnail. It also maps the progress of two transcode operations onto one status bar
 * indicator, with the first filling the lower half and the second the upper half. Progress
 * callbacks marshal their updates through the page dispatcher.
 */
namespace MovieMaker.Pages
{
    using System;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Text;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.UI.Text;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Resources;

    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        private async Task SaveThumb4IG()
        {
            try
            {
                TimeSpan thumbTime = App.currentPosition;

                // Positions past 15 seconds fall back to 1 second, so 20 s becomes 1 s, while 12 s
                // is kept.
                if (thumbTime.TotalSeconds > 15)
                {
                    thumbTime = TimeSpan.FromSeconds(1);
                }

                StorageFile file = await ApplicationData.Current.TemporaryFolder.CreateFileAsync("IGThumb.jpg", CreationCollisionOption.ReplaceExisting);
                Windows.Graphics.Imaging.ImageStream frame;
                Windows.Storage.Streams.InMemoryRandomAccessStream mem;

                // Clamps the time to 100 ms before the end so a frame inside the clip is
                // requested; for a 0.5 s movie, 1 s becomes 0.4 s.
                if (thumbTime > App.movieMaker.Duration - TimeSpan.FromMilliseconds(100))
                {
                    thumbTime = App.movieMaker.Duration - TimeSpan.FromMilliseconds(100);
                }

                frame = await App.movieMaker.ExtractSingleClipFrame(thumbTime);
                // Cropping to a square first means the 480×480 scale below keeps the frame's
                // proportions.
                mem = await ImageManipulator.SquareImage(frame);

                var outputSettings = new Windows.Graphics.Imaging.BitmapTransform
                {
                    ScaledWidth = 480,
                    ScaledHeight = 480
                };

                await ImageManipulator.SaveBitmapAsync(mem, file, outputSettings);

                App.IGUploaderThumb = await file.ToImageSource();
            }
            catch (Exception fail)
            {
                // Failures are reported, not rethrown, and the previous thumbnail stays in place.
                App.DisplayMessage(fail, "SaveThumb4IG");
            }
        }

        private async void EncoderPage_Progress(Windows.Foundation.IAsyncOperationWithProgress<Windows.Media.Transcoding.TranscodeFailureReason, double> info, double progress)
        {
            try
            {
                // The thrown exception lands in the empty catch, so an errored or canceled
                // operation just leaves the bar unchanged.
                if (info.Status == Windows.Foundation.AsyncStatus.Error || info.Status == Windows.Foundation.AsyncStatus.Canceled)
                {
                    throw new Exception("Encoding error");
                }

                await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, delegate
                {
                    // Maps 0–100 onto 0–0.5; for example, 40 becomes 0.2.
                    this.statusBar.ProgressIndicator.ProgressValue = (progress / 2) / 100;
                });
            }
            catch (Exception)
            {
            }
        }

        private async void EncoderPage_Finishing(Windows.Foundation.IAsyncOperationWithProgress<Windows.Media.Transcoding.TranscodeFailureReason, double> info, double progress)
        {
            if (info.Status != Windows.Foundation.AsyncStatus.Error && info.Status != Windows.Foundation.AsyncStatus.Canceled)
            {
                await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, delegate
                {
                    // Maps 0–100 onto 50–100; for example, 40 becomes 70, shown as 0.7.
                    progress = 50 + progress / 2;
                    this.statusBar.ProgressIndicator.ProgressValue = progress / 100;
                });
            }
        }
    }
}
