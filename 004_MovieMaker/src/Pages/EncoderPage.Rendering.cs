/*
 * Renders the movie-maker timeline to a file while showing progress in the status bar. RenderFile
 * dims and locks the page, then, when there are background audio tracks, more than one clip and
 * the project is not audio-only, it first renders to a temporary file with all tracks shifted by
 * PostPoneAllTracks. It then replaces the clips with that one rendered clip and renders the final
 * file from it. An undo level saved at the start is reopened in the finally block on every exit
 * path. The progressSub overloads and progressSubAction map an operation's progress onto the bar,
 * offset by the progressDone field.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.Storage.Streams;
using Windows.Storage.Pickers;
using Lumia.Imaging;

namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        private async Task<bool> RenderFile(StorageFile file, StorageFile tmpFile4TickRemoval, MediaEncodingProfile encoder, MediaTrimmingPreference trimmingPreference)
        {            
            // Saved before the pre-render pass can clear and replace the clips, so the finally
            // block can pass it back to OpenUndo.
            int undoLevel = App.movieMaker.CurrentUndoLevel;
            AsyncOperationProgressHandler<TranscodeFailureReason, double> handler = null;
            AsyncOperationProgressHandler<TranscodeFailureReason, double> preRenderProgressHandler = null;
            // False only between the track shift and the shift back, so the inner finally knows
            // whether the tracks still need restoring.
            bool restoreCompleted = true;
            try
            {
                // A null file or an empty timeline skips all work; the finally block still runs
                // and the method returns false at the end.
                if (file != null && !App.movieMaker.IsEmpty)
                {
                    // The page stays dimmed and ignores input while encoding; every catch and the
                    // outer finally restore opacity, hit testing and the accept button.
                    LayoutRoot.Opacity = 0.3;
                    this.LayoutRoot.IsHitTestVisible = false;
                    AppBarButtonAccept.IsEnabled = false;

                    this.statusBar.ProgressIndicator.ProgressValue = 0;
                    await this.statusBar.ProgressIndicator.ShowAsync();
                    await statusBar.ShowAsync();

                    restoreCompleted = true;
                    if (App.FlagU2IG)
                    {
                        await SaveThumb4IG();
                    }
#region ticks removal
                    try
                    {
                        // The pre-render pass needs a temporary file, background audio, video
                        // content and at least two clips; otherwise the timeline is rendered
                        // directly.
                        if (tmpFile4TickRemoval != null && App.movieMaker.BackgroundAudioTracks.Count > 0 && !App.movieMaker.IsAudioOnly && App.movieMaker.Clips.Count > 1)
                        {
                            // For a 60 s timeline the tracks are shifted by 65 s here and by -65 s
                            // after the pre-render.
                            App.movieMaker.PostPoneAllTracks( App.movieMaker.Duration+ TimeSpan.FromSeconds(5));
                            restoreCompleted = false;
                            renderOperation = App.movieMaker.RenderToMP4Async(tmpFile4TickRemoval, encoder, trimmingPreference);
                            this.statusBar.ProgressIndicator.Text = "Encoding...";
                            preRenderProgressHandler = async (progressInfo, progress) => {
                                try
                                {
                                    if (progressInfo.Status == AsyncStatus.Error || progressInfo.Status == AsyncStatus.Canceled)
                                    {
                                        // This exception is swallowed by the empty catch below, so
                                        // an error or cancel status only skips the progress
                                        // update.
                                        throw new Exception("Encoding error");
                                    }

                                    await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                                        // This pass fills only the first quarter of the bar: a
                                        // progress of 100 gives 0.25.
                                        this.statusBar.ProgressIndicator.ProgressValue = (progress / 400.0);
                                    });
                                }
                                catch (Exception) { }
                            };
                            this.renderOperation.Progress = preRenderProgressHandler;
                            TranscodeFailureReason preRenderResult = await this.renderOperation;
                            // Shifts the tracks back by the same amount. Duration must be the same
                            // as at the PostPoneAllTracks call above, so nothing may change the
                            // timeline between the two calls.
                            App.movieMaker.PostPoneAllTracks(-(App.movieMaker.Duration + TimeSpan.FromSeconds(5)));
                            restoreCompleted = true;
                            // The tracks are shifted back before a failed result throws, so a
                            // failure still leaves the tracks where they started.
                            preRenderResult.ThrowIfRenderFailed();
                            // Adds an undo entry before the clips are cleared and the timeline is
                            // rebuilt from the pre-rendered file.
                            await App.movieMaker.AddUndo(0);
                            //create clip
                            App.movieMaker.Clips.Clear();
                            var clip = await Windows.Media.Editing.MediaClip.CreateFromFileAsync(tmpFile4TickRemoval);
                            App.currentClip = clip;
                            App.currentClip.AddOrUpdateFilePath(file.Path);
                            // The rendered temporary file becomes the only clip, so the final
                            // render below encodes it instead of the original clips.
                            App.movieMaker.AddClip(App.currentClip, TimeSpan.Zero, MediaTypeEnum.Video, true, 100);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        LayoutRoot.Opacity = 1.0;
                        this.LayoutRoot.IsHitTestVisible = true;
                        AppBarButtonAccept.IsEnabled = true;
                        // Cancelling returns false at once; the outer finally still runs,
                        // restoring the status bar and reopening the saved undo level.
                        return false;
                    }
                    catch (Exception ex)
                    {
                       // Other errors are shown, and rendering then continues with the final pass
                       // on the current timeline.
                       App.DisplayMessage(ex,"SaveMedia2Disk(1)");
                    }
                    finally
                    {
                        if (!restoreCompleted)
                        {
                            // Reached when an exception fired after the shift but before the shift
                            // back, so the tracks end up at their original positions.
                            App.movieMaker.PostPoneAllTracks(-(App.movieMaker.Duration + TimeSpan.FromSeconds(5)));
                        }
                    }
 #endregion

                    // With no encoding profile, the render uses automatic quality, precise
                    // trimming and a false flag, and ignores trimmingPreference.
                    renderOperation = (encoder == null)                       
                        ? App.movieMaker.RenderToMP4Async(file, VideoEncodingQuality.Auto, MediaTrimmingPreference.Precise, false)
                            : App.movieMaker.RenderToMP4Async(file, encoder, trimmingPreference);

                    this.statusBar.ProgressIndicator.Text = "Encoding...";


                    handler = async (progressInfo, progress) =>
                    {
                        try
                        {
                            if (progressInfo.Status == AsyncStatus.Error || progressInfo.Status == AsyncStatus.Canceled)
                            {
                                throw new Exception("Encoding error");
                            }

                            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                            {
                                // Uses the same progress-to-bar mapping as the pre-render handler,
                                // so 100 again gives 0.25.
                                this.statusBar.ProgressIndicator.ProgressValue = (progress / 400.0);
                            });
                        }
                        catch (Exception) { }
                    };

                    this.renderOperation.Progress = handler;
                    TranscodeFailureReason renderResult = await this.renderOperation;
                    // A failed result throws here and goes to the outer catch, which shows the
                    // error and returns false.
                    renderResult.ThrowIfRenderFailed();

                    int encodeCounter = 0;

                    // The counter is stored as a string in roaming settings; when the key is
                    // missing it starts at 0, so the first successful render stores "1".
                    if (Windows.Storage.ApplicationData.Current.RoamingSettings.Values.ContainsKey( "EncodeCounter"))
                    {
                        encodeCounter = int.Parse(Windows.Storage.ApplicationData.Current.RoamingSettings.Values["EncodeCounter"].ToString());
                    }

                   Windows.Storage.ApplicationData.Current.RoamingSettings.Values["EncodeCounter"] = (encodeCounter + 1).ToString();

                   await Task.Delay(2000);
                    // The temporary file is deleted after a two-second wait; a failed delete is
                    // ignored.
                    if (tmpFile4TickRemoval != null)
                    {
                        try
                        {
                            await tmpFile4TickRemoval.DeleteAsync();
                        }
                        catch (Exception) { }
                    }
                    // Returning true still runs the finally block, which reopens the saved undo
                    // level.
                    AppBarButtonAccept.IsEnabled = true;
                    return true;
                }
            }
            catch (TaskCanceledException)
            {
                LayoutRoot.Opacity = 1.0;
                this.LayoutRoot.IsHitTestVisible = true;
                AppBarButtonAccept.IsEnabled = true;
                return false;
            }
            catch (Exception ex)
            {
                // Low-RAM devices get a longer message with export advice, followed by the
                // exception text.
                if (Utils.IsLowRamDevice())
                {
                    App.DisplayMessage("Low ram devices could suffer from memory limitations with hi-res video encoding."+
                        "\r\nIf you experience crashes/errors try to export at WVGA.\r\n\r\n" + ex.Message, "Error", "ok");
                }
                else
                {
                    App.DisplayMessage(ex, "SaveMediaToDisk (2)");
                }
                return false;
            }
            finally
            {
                App.HideStatusBar();
                LayoutRoot.Opacity = 1.0;
                this.LayoutRoot.IsHitTestVisible = true;
                AppBarButtonAccept.IsEnabled = true;
                // Runs on every exit, including success, so the timeline is reopened at the saved
                // undo level even after the clips were replaced.
                App.movieMaker.OpenUndo(undoLevel, true);
            }

            // Reached only when the file is null or the timeline is empty.
            return false;
        }

        /// <summary>
        /// An operation's 0–100 progress is worth a quarter of the bar and is added to
        /// progressDone: progressDone 25 and progress 50 give 37.5, shown as 0.375.
        /// </summary>
        async void progressSub(Windows.Foundation.IAsyncOperationWithProgress<Windows.Media.Transcoding.TranscodeFailureReason, double> operation, double progress)
        {
            // On an error or cancel status the bar is left as it is.
            if (operation.Status == Windows.Foundation.AsyncStatus.Error || operation.Status == Windows.Foundation.AsyncStatus.Canceled)
            {
                return;
            }

            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                double calculatedProgress = progressDone + progress / 4;
                this.statusBar.ProgressIndicator.ProgressValue = (calculatedProgress / 100.0);
            });
        }


        /// <summary>
        /// The same mapping for actions that report progress but return no result.
        /// </summary>
        async void progressSub(IAsyncActionWithProgress<double> operation, double progress) {

            if (operation.Status == AsyncStatus.Error || operation.Status == AsyncStatus.Canceled)
            {
                return;                 
            }

            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                double calculatedProgress = progressDone + progress / 4;
                this.statusBar.ProgressIndicator.ProgressValue = (calculatedProgress / 100.0);
            });
        }

        /// <summary>
        /// Uses the same quarter-range formula as the progressSub overloads, for action operations.
        /// </summary>
        async void progressSubAction(Windows.Foundation.IAsyncActionWithProgress<double> operation, double progress) {
            if (operation.Status == AsyncStatus.Error || operation.Status == AsyncStatus.Canceled)
            {
                return;                
            }

            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                double calculatedProgress = progressDone + progress / 4;
                this.statusBar.ProgressIndicator.ProgressValue = (calculatedProgress / 100.0);
            });

        }
    }
}
