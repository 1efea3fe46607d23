/*
 * Exports the current movie as a square video in several encoding passes while reporting progress
 * on the page's status bar. When a temporary file is supplied and the movie has background audio
 * and more than one clip, it first renders the clips without that audio into the temporary file
 * and replaces the clip list with that single file. It then renders the movie to the target file,
 * transcodes it through a square crop effect into a temporary file, and copies or rescales that
 * result back over the target. The page is dimmed and the undo level read at entry is reopened on
 * every exit.
 */
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using MovieMaker.Common;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.Media.Transcoding;
using System;
using Windows.UI.Popups;
using Windows.Storage.Pickers;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.Storage.AccessCache;
using Windows.System.Display;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.Foundation;
using Windows.ApplicationModel.Background;
using Windows.UI.Notifications;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using Windows.UI;
using Windows.Data.Xml.Dom;
using Windows.ApplicationModel;
using Microsoft.WindowsAzure.MobileServices;
using System.IO;
using VideoEffects;
using Windows.ApplicationModel.Store;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;

namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        /// <summary>
        /// Returns true only when every pass finished; it returns false for a null file, an empty
        /// movie, cancellation or a failure. squareSize is the side length in pixels of the output.
        /// </summary>
        public async Task<bool> SaveMediaToDiskSquared(StorageFile file, StorageFile tmpFile4TickRemoval = null, MediaEncodingProfile encodingProfile = null, int squareSize = 350, MediaTrimmingPreference trimmingPreference = MediaTrimmingPreference.Precise)
        {
            // Declared outside the try so the outer finally can pass it to OpenUndo even when
            // reading it throws.
            int undoLevel = 0;

            try
            {
                undoLevel = App.movieMaker.CurrentUndoLevel;

                int progressDone;
                if (file != null && !App.movieMaker.IsEmpty)
                {
                    // Rounds an odd size down to the even number below it, so 351 becomes 350.
                    if (squareSize % 2 != 0) squareSize = squareSize - 1;

                    // Dims the page and blocks input during encoding; the outer finally undoes
                    // both on every path.
                    LayoutRoot.Opacity = 0.3;
                    LayoutRoot.IsHitTestVisible = false;
                    await statusBar.ShowAsync();

                    if (App.FlagU2IG) await SaveThumb4IG();

                    // Stays true unless the tracks are shifted below, so the inner finally shifts
                    // them back only after a shift that was not yet reversed.
                    bool tracksRestored = true;

                    progressDone = 0;
                    statusBar.ProgressIndicator.ProgressValue = 0;
                    await statusBar.ProgressIndicator.ShowAsync();
                    AppBarButtonAccept.IsEnabled = false;

                    // Once this runs the profile is never null, and the crop pass and final
                    // rescale read it.
                    if (encodingProfile == null) encodingProfile = App.movieMaker.GetComposition().CreateDefaultEncodingProfile();

                    try
                    {
                        try
                        {
                            // The pre-render runs only with a temporary file, at least one
                            // background audio track, a movie that is not audio-only and two or
                            // more clips.
                            if (tmpFile4TickRemoval != null && App.movieMaker.BackgroundAudioTracks.Count > 0 && !App.movieMaker.IsAudioOnly && App.movieMaker.Clips.Count > 1)
                            {
                                // Moves every background track to start 5 seconds after the movie
                                // ends, so this render contains only the clips.
                                App.movieMaker.PostPoneAllTracks(App.movieMaker.Duration + TimeSpan.FromSeconds(5));

                                tracksRestored = false;
                                renderOperation = App.movieMaker.RenderToMP4Async(tmpFile4TickRemoval, encodingProfile, trimmingPreference);

                                statusBar.ProgressIndicator.Text = "Encoding...";
                                // Moves the status bar onto the UI dispatcher and divides by 400,
                                // so a reported 100 percent fills the bar to 0.25, the first
                                // quarter.
                                renderOperation.Progress = (IAsyncOperationWithProgress<TranscodeFailureReason, double> asyncInfo, double percentComplete) => new Action(async () => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                                {
                                    statusBar.ProgressIndicator.ProgressValue = percentComplete / 400;
                                }))();
                                TranscodeFailureReason preRenderResult = await renderOperation;
                                progressDone = 25;

                                // Shifts the tracks back by the same span before checking the
                                // result, so a failed render does not leave them displaced.
                                App.movieMaker.PostPoneAllTracks(-(App.movieMaker.Duration + TimeSpan.FromSeconds(5)));
                                tracksRestored = true;
                                preRenderResult.ThrowIfRenderFailed();

                                // Saves an undo state, then swaps all clips for one clip made from
                                // the pre-rendered file, which the later passes render with the
                                // restored audio tracks.
                                await App.movieMaker.AddUndo(0);
                                App.movieMaker.Clips.Clear();
                                App.currentClip = await MediaClip.CreateFromFileAsync(tmpFile4TickRemoval);

                                Extensions.AddOrUpdateFilePath(App.currentClip, file.Path);
                                App.movieMaker.AddClip(App.currentClip, TimeSpan.Zero, MediaTypeEnum.Video, true, 100);
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            // Cancellation ends the export here; the inner finally and the outer
                            // finally still run.
                            LayoutRoot.Opacity = 1;
                            LayoutRoot.IsHitTestVisible = true;
                            AppBarButtonAccept.IsEnabled = true;
                            return false;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure in the pre-render is reported, and the export goes
                            // on with whatever clip list is current at that point.
                            App.DisplayMessage(ex, @"SaveMediaToDiskSquared(1)");
                        }
                    }
                    finally
                    {
                        if (!tracksRestored)
                            App.movieMaker.PostPoneAllTracks(-(App.movieMaker.Duration + TimeSpan.FromSeconds(5)));
                    }

                    // Built from the profile and the even size before the main render.
                    IVideoEffectDefinition squareCropEffect = CreateSquareEffectDefinition(encodingProfile, (uint)squareSize);

                    if (encodingProfile == null) renderOperation = App.movieMaker.RenderToMP4Async(file);
                    else renderOperation = App.movieMaker.RenderToMP4Async(file, encodingProfile, trimmingPreference);

                    statusBar.ProgressIndicator.Text = "Encoding...";
                    // This stage moves the bar only while progressDone is between 25 and 50, which
                    // holds only after the pre-render ran. Each callback adds a quarter of the
                    // reported percent, so at 25 a report of 40 gives 35.
                    renderOperation.Progress = (IAsyncOperationWithProgress<TranscodeFailureReason, double> asyncInfo, double percentComplete) => new Action(async () => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        if (progressDone >= 25 && progressDone < 50)
                        {
                            progressDone += (int)percentComplete / 4;
                            statusBar.ProgressIndicator.ProgressValue = (double)progressDone / 100;
                        }
                    }))();
                    TranscodeFailureReason renderResult = await renderOperation;
                    renderResult.ThrowIfRenderFailed();

                    #region croping...
                    // Starts the crop stage at half progress, whether or not the previous stage
                    // advanced the counter.
                    progressDone = 50;

                    var transcoder = new MediaTranscoder();
                    // The crop effect is optional; without it this pass transcodes with no effect.
                    if (squareCropEffect != null) transcoder.AddVideoEffect(squareCropEffect.ActivatableClassId, true, squareCropEffect.Properties);
                    // Reuses the pre-render's temporary file when one was given, or else creates a
                    // new, uniquely named file in the app's temporary folder.
                    if (tmpFile4TickRemoval == null) tmpFile4TickRemoval = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(@"squared.mp4", CreationCollisionOption.GenerateUniqueName);
                    // Reads the rendered target file and writes the cropped video to the temporary
                    // file.
                    var prepareOp = await transcoder.PrepareFileTranscodeAsync(file, tmpFile4TickRemoval, encodingProfile);

                    transcodeOperation = prepareOp.TranscodeAsync();

                    statusBar.ProgressIndicator.Text = "Encoding...";
                    transcodeOperation.Progress = (IAsyncActionWithProgress<double> asyncInfo, double percentComplete) => new Action(async () => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        if (progressDone >= 50 && progressDone < 75)
                        {
                            progressDone += (int)percentComplete / 4;
                            statusBar.ProgressIndicator.ProgressValue = (double)progressDone / 100;
                        }
                    }))();
                    await transcodeOperation;
                    progressDone = 75;

                    // If the profile already has the square size, the cropped file replaces the
                    // target as it is. Otherwise the profile is set to the square size and the
                    // cropped file is transcoded back into the target.
                    if (encodingProfile.Video.Width == squareSize && encodingProfile.Video.Height == squareSize)
                        await tmpFile4TickRemoval.CopyAndReplaceAsync(file);
                    else
                    {
                        // Changes the profile object in place, so a profile the caller passed in
                        // leaves with these dimensions.
                        encodingProfile.Video.Width = (uint)squareSize;
                        encodingProfile.Video.Height = (uint)squareSize;

                        var transcoder2 = new MediaTranscoder();

                        var prepareOp2 = await transcoder2.PrepareFileTranscodeAsync(tmpFile4TickRemoval, file, encodingProfile);

                        transcodeOperation = prepareOp2.TranscodeAsync();

                        statusBar.ProgressIndicator.Text = "Encoding...";
                        transcodeOperation.Progress = (IAsyncActionWithProgress<double> asyncInfo, double percentComplete) => new Action(async () => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                        {
                            // Keeps the counter between 0 and 100 so the bar never goes past full.
                            if (progressDone >= 75 && progressDone < 100)
                            {
                                var dd = progressDone;
                                dd += (int)percentComplete / 4;

                                if (dd < 0) dd = 0;

                                progressDone = dd;
                                if (progressDone <= 100) statusBar.ProgressIndicator.ProgressValue = (double)progressDone / 100;
                                else
                                {
                                    progressDone = 100;
                                    statusBar.ProgressIndicator.ProgressValue = (double)progressDone / 100;
                                }
                            }
                        }))();
                        await transcodeOperation;
                        // Closes and clears the shared operation field once the last pass is done.
                        transcodeOperation.Close();
                        transcodeOperation = null;

                        transcoder2.ClearEffects();
                        transcoder2 = null;
                    }
                    #endregion

                    // The roaming setting holds the count as a string, so it is parsed,
                    // incremented and written back as text.
                    int counter = 0;
                    if (ApplicationData.Current.RoamingSettings.Values.ContainsKey(@"EncodeCounter"))
                        counter = Int32.Parse(ApplicationData.Current.RoamingSettings.Values[@"EncodeCounter"].ToString());
                    ApplicationData.Current.RoamingSettings.Values[@"EncodeCounter"] = (counter + 1).ToString();

                    await Task.Delay(2000);

                    if (tmpFile4TickRemoval != null)
                    {
                        try
                        {
                            // Failures while deleting the temporary file are ignored, so they
                            // cannot turn a finished export into a false result.
                            await tmpFile4TickRemoval.DeleteAsync();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    AppBarButtonAccept.IsEnabled = true;

                    await App.HideStatusBar();
                    return true;
                }
                return false;
            }
            catch (TaskCanceledException)
            {
                // Cancellation of any later pass returns false with no message.
                return false;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, @"SaveMediaToDiskSquared");
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns. The status bar hide is not
                // awaited here.
                App.HideStatusBar();

                LayoutRoot.Opacity = 1;
                LayoutRoot.IsHitTestVisible = true;
                AppBarButtonAccept.IsEnabled = true;

                // Passes the undo level read at entry to OpenUndo, including after the pre-render
                // replaced the clips.
                App.movieMaker.OpenUndo(undoLevel, true);
            }
        }
    }
}
