/*
 * A XAML user control that shows one track and lets the user play, stop and select it by raising
 * events for a parent to handle. It also downloads the track's source into a local "Music" folder.
 * A download tap disables the button, shows the progress state, creates the target file and runs a
 * BackgroundDownloader operation through DownloadAsync, which sends percentages to UpdateProgress
 * on the UI thread. Success stores FilePath and marks the track InLibrary, while failure deletes
 * the partial file. Each handler catches its exceptions and reports them through
 * App.DisplayMessage instead of rethrowing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;
using MovieMaker.Models;
using Windows.Storage.Streams;

namespace MovieMaker
{
    public sealed partial class TrackDownloader : UserControl
    {
        /// <summary>
        /// The default TrackModel is built once at registration, so every control whose Track is
        /// never assigned shares that one instance.
        /// </summary>
        public static readonly DependencyProperty TrackProperty = DependencyProperty.
            Register("Track", typeof(TrackModel), typeof(TrackDownloader),
            new PropertyMetadata(new TrackModel()));
        public TrackModel Track
        {
            get
            {
                return (TrackModel)GetValue(TrackProperty);
            }
            set
            {
                SetValue(TrackProperty, value);
                // DataContext follows Track only when code assigns this CLR property; a XAML
                // binding calls SetValue directly and skips this line.
                DataContext = Track;
            }
        }

        /// <summary>
        /// Created or opened on the first download, then reused by later downloads from this
        /// control.
        /// </summary>
        private StorageFolder musicFld;
        /// <summary>
        /// Stays null until a download completes with status 200.
        /// </summary>
        public Uri FilePath;

        public event EventHandler SelectionEnabled;
        public event EventHandler Unchecked;

        public event EventHandler PlayStarted;
        public event EventHandler Stopped;

        public TrackDownloader()
        {
            try
            {
                this.InitializeComponent();
                // The control starts with selection off; only ButtonEnableSelection_Tapped
                // switches it to SelectionEnabledState.
                VisualStateManager.GoToState(this, "SelectionDisabledState", true);
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, ".ctor");
            }
        }

        private void ButtonPlay_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // The flag is set before PlayStarted fires, so handlers already see the track as
                // playing.
                Track.IsPlaying = true;
                if (PlayStarted != null)
                {
                    PlayStarted(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPlay_Tapped");
            }
        }
        private void ButtonStop_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                Track.IsPlaying = false;
                if (Stopped != null)
                {
                    Stopped(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonStop_Tapped");
            }
        }
        private async void ButtonDownload_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // disable the button 
                ButtonDownload.IsEnabled = false;

                // The bar stays indeterminate until the first progress report with a known total
                // size.
                VisualStateManager.GoToState(this, "ProgressVisible", true);
                Progress.IsIndeterminate = true;
                // get the Music folder to download files in
                if (musicFld == null)
                {
                    this.musicFld = await Windows.Storage.ApplicationData.Current.LocalFolder
                          .CreateFolderAsync("Music", CreationCollisionOption.OpenIfExists);
                }
                var myUri = new Uri(Track.Source);
                var fileName = System.IO.Path.GetFileName(myUri.AbsoluteUri);
                // ReplaceExisting makes a repeat download of the same name overwrite the earlier
                // file.
                var destinationFile = await this.musicFld.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                BackgroundDownloader downloader = new BackgroundDownloader();
                var download = downloader.CreateDownload(myUri, destinationFile);
                var success = await DownloadAsync(download);
                if (success)
                {
                    this.FilePath = new Uri(destinationFile.Path);
                    Track.InLibrary = true;
                }
                else
                {
                    // Cleanup errors are swallowed so the control still hides progress and
                    // re-enables the button below.
                    try
                    {
                        if (destinationFile != null)
                        {
                            await destinationFile.DeleteAsync();
                        }
                    }
                    catch (Exception)
                    { }
                }
                VisualStateManager.GoToState(this, "ProgressHidden", true);
                ButtonDownload.IsEnabled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonDownload_Tapped");
                // The button is re-enabled here too, so the user can retry after an error.
                ButtonDownload.IsEnabled = true;
            }
        }

        private async Task<bool> DownloadAsync(DownloadOperation download)
        {
            try
            {
                var downloadTask = download.StartAsync();
                // Progress reports arrive off the UI thread, which is why UpdateProgress marshals
                // through the dispatcher.
                downloadTask.Progress = async (operation, progress) =>
                {
                    try
                    {
                        if (operation.Status == AsyncStatus.Error) return;
                        // A zero total means the size is unknown, so no percentage is sent. With
                        // 512000 of 1024000 bytes, integer math gives 51200000 / 1024000 = 50.
                        if (progress.Progress.TotalBytesToReceive > 0)
                            await UpdateProgress(progress.Progress.BytesReceived * 100 / progress.Progress.TotalBytesToReceive);
                    }
                    catch (Exception ex)
                    {
                        App.DisplayMessage(ex, "DownloadAsync");
                    }
                };
                await downloadTask;
                var responseInfo = download.GetResponseInformation();
                // Any status code other than 200 returns false, which makes the caller delete the
                // destination file.
                return responseInfo.StatusCode == 200;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "DownloadAsync");
                // Returning false instead of throwing sends the caller down the same cleanup path
                // as a bad status.
                return false;
            }
        }

        public async Task UpdateProgress(double value)
        {
            try
            {
                // RunAsync runs the lambda on the UI thread, the only thread allowed to touch
                // Progress and ProgressText.
                await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    Progress.IsIndeterminate = false;
                    Progress.Value = value;
                    // Values come from integer division, so the text shows whole numbers such as
                    // "50%".
                    ProgressText.Text = value + "%";
                });
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateProgress");
            }
        }

        private void ButtonEnableSelection_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // The visual state changes before SelectionEnabled is raised, so handlers see the
                // control already in selection mode.
                VisualStateManager.GoToState(this, "SelectionEnabledState", true);
                if (SelectionEnabled != null)
                {
                    SelectionEnabled(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonEnableSelection_Tapped");
            }
        }

        private void CheckBoxSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unchecking only notifies listeners and leaves the visual state as it is.
                if (this.Unchecked != null)
                {
                    this.Unchecked(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "CheckBoxSelection_Unchecked");
            }
        }
    }
}
