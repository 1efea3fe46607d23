using MovieMaker.Models;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Networking.BackgroundTransfer;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using YouTubeEngine.Services;
using YouTubeEngine.Services.Model;
using YouTubeEngine.Utils;

namespace MovieMaker.Pages
{
    /// <summary>
    /// Searches YouTube and downloads the tapped video into the movie: as a clip, or as a background track (the
    /// video's sound) when MainPage opens the page with true.
    /// </summary>
    public sealed partial class DownloadVideoPage : Page
    {
        private bool downloadAsTrack;

        /// <summary>
        /// Non-null only while DownloadAsync is running, because its finally block clears it. Back
        /// therefore cancels only a transfer that is in progress.
        /// </summary>
        private IAsyncOperationWithProgress<DownloadOperation, DownloadOperation> downloadOperation;
        /// <summary>
        /// Suppresses the failure message after the user backs out of a download.
        /// </summary>
        private bool downloadCancelled;

        public DownloadVideoPage()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, ".ctor");
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // Subscribed here and removed in OnNavigatedFrom, so a page that has been left no
                // longer handles Back.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                // MainPage passes true for a track and null for a video.
                downloadAsTrack = e.Parameter is bool && (bool)e.Parameter;
                TextBlockTitle.Text = downloadAsTrack ? "youtube track" : "youtube video";
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedTo");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedFrom");
            }

            base.OnNavigatedFrom(e);
        }

        private async void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // Handled so the system doesn't act on Back itself. The page does its own
                // navigation.
                e.Handled = true;

                // A download still running is cancelled, so it can't hand a file to the editor later.
                if (downloadOperation != null)
                {
                    downloadCancelled = true;
                    downloadOperation.Cancel();
                }

                await App.SecureNavigate(typeof(MainPage));
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "HardwareButtons_BackPressed");
            }
        }

        private async void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(TextBoxSearch.Text))
                    return;

                ButtonSearch.IsEnabled = false;

                var response = await YouTubeService.Istance.Search(new YouTubeSearchQuery() { Query = TextBoxSearch.Text });
                ListViewVideos.ItemsSource = response.Videos;

                if (response.Videos.Count == 0)
                    await App.DisplayMessage("No videos found.", string.Empty, "ok");
            }
            catch (Exception exc)
            {
                // Search throws with the service's own error message.
                await App.DisplayMessage(exc.Message, "search", "ok");
            }
            finally
            {
                ButtonSearch.IsEnabled = true;
            }
        }

        private async void ListViewVideos_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Disabled so a second tap can't start another download. The finally block
                // re-enables it on every path, including the early returns.
                ListViewVideos.IsEnabled = false;

                // The download is the other half of the YouTube uploader/downloader, under the upload's trial gate.
                if (!await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.YouTubeClient, 24, 7, true, false))
                    return;

                var video = (YouTubeSimpleVideo)e.ClickedItem;

                var videoInfos = await YouTubeService.Istance.GetVideoInfos(video);
                // A null info list is treated the same as no download link.
                var videoInfo = videoInfos == null ? null : videoInfos.TheOneWithMostInfo();
                if (videoInfo == null)
                {
                    await App.DisplayMessage("No download link found for this video.", string.Empty, "ok");
                    return;
                }

                // Downloaded beside the captured clips, in the movie's temporary folder.
                var file = await App.movieMaker.TemporaryFolder.CreateFileAsync(DateTime.Now.ToString("MM_dd_HH_mm_ss") + ".mp4", CreationCollisionOption.GenerateUniqueName);

                // DownloadVideo gives null when it finds no download link.
                var download = await YouTubeService.Istance.DownloadVideo(videoInfo, new BackgroundDownloader(), file);
                // With a null download, DownloadAsync is skipped by short-circuit evaluation.
                if (download == null || !await DownloadAsync(download))
                {
                    // The created file is removed on any failure, so no partial file stays in the
                    // temporary folder.
                    await file.DeleteAsync();

                    if (!downloadCancelled)
                        await App.DisplayMessage("The video could not be downloaded, please retry.", string.Empty, "ok");
                    return;
                }
                // Usage is counted only after a successful download.
                App.IAP.AddUsage(global::Ralrevia.IAPTools.IAPHelper.ProductId.YouTubeClient);

                // Handed to the trim page as just added media, as a captured video is.
                if (downloadAsTrack)
                {
                    var track = await BackgroundAudioTrack.CreateFromFileAsync(file);
                    track.AddOrUpdateFilePath(file.Path);
                    track.AddOrUpdateType(MediaTypeEnum.Track);

                    App.currentTrack = track;
                    App.IsClipBarSelected = false;
                }
                else
                {
                    MediaClip clip = await MediaClip.CreateFromFileAsync(file);
                    clip.AddOrUpdateType(MediaTypeEnum.Video);
                    clip.AddOrUpdateFilePath(file.Path);
                    // Must follow AddOrUpdateFilePath, because the original path is read back from
                    // FilePath.
                    clip.AddOrUpdateOriginalFilePath(clip.FilePath());

                    App.currentClip = clip;
                    App.IsClipBarSelected = true;
                }
                App.JustAddedMedia = true;

                await App.SecureNavigate(typeof(TrimPage), ToolBarItemEnum.Trim);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ListViewVideos_ItemClick");
            }
            finally
            {
                ListViewVideos.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns true only when the transfer completes with HTTP status 200. Failure,
        /// cancellation or any other status gives false. The finally block always clears
        /// downloadOperation and hides the progress panel.
        /// </summary>
        private async Task<bool> DownloadAsync(DownloadOperation download)
        {
            try
            {
                ProgressContainer.Visibility = Visibility.Visible;
                // Stays indeterminate until the server reports a total size.
                ProgressDownload.IsIndeterminate = true;
                ProgressText.Text = string.Empty;

                downloadOperation = download.StartAsync();
                // Progress callbacks arrive off the UI thread.
                downloadOperation.Progress = async (operation, progress) =>
                {
                    try
                    {
                        // The total is 0 while the size is unknown, and skipping it avoids a
                        // division by zero. Integer division truncates: 2,500,000 of 10,000,000
                        // bytes gives 25.
                        if (progress.Progress.TotalBytesToReceive > 0)
                        {
                            var value = progress.Progress.BytesReceived * 100 / progress.Progress.TotalBytesToReceive;
                            await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                            {
                                ProgressDownload.IsIndeterminate = false;
                                ProgressDownload.Value = value;
                                ProgressText.Text = value + "%";
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        App.DisplayMessage(ex, "DownloadAsync");
                    }
                };
                // A failed or cancelled transfer throws here.
                await downloadOperation;

                // A transfer that completes with, say, 404 still counts as failed.
                return download.GetResponseInformation().StatusCode == 200;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "DownloadAsync");
                return false;
            }
            finally
            {
                downloadOperation = null;
                ProgressContainer.Visibility = Visibility.Collapsed;
            }
        }
    }
}
