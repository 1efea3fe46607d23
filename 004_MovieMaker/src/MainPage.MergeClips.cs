/*
 * Implements three editing actions on the page: merging all video clips into one rendered MP4,
 * opening a saved copy of the composition in a handler for the slow-motion project extension, and
 * adding audio fades to the selected background track. The merge and fade actions share one
 * pattern: show the status bar progress indicator, disable the command bar and dim the movie
 * player panel, edit the composition through movieMaker, then record an undo step with AddUndo.
 * The merge renders to the picked file and then clears the clip list, replacing it with a single
 * clip made from that file. The fade chooses fade-in or fade-out from the player position relative
 * to the middle of the current track.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Serialization;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Effects;
using Windows.Media.Core;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Resources;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Notifications;
using Windows.ApplicationModel.Resources.Core;
using Microsoft.WindowsAzure.MobileServices;

using MovieMaker.Models;

using VideoEffects;

using Lumia.Imaging;



namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {

        /// <summary>
        /// Does nothing unless a video file is given and the composition holds more than one clip
        /// and is not empty or audio-only; the default null file therefore always returns early.
        /// </summary>
        private async Task MergeAllVideoClips(StorageFile file = null)
        {

            AsyncOperationProgressHandler<TranscodeFailureReason, double> progressHandler = null;

            // False only while the tracks are shifted for rendering, so the catch block knows
            // whether it must shift them back.
            bool noUndoChangeClip = true;
            try
            {

                this.PauseMedia();
               
                // The content type check passes for any type containing "video", such as
                // "video/mp4". This early return also runs the finally block, which re-enables
                // controls that were never disabled, but it skips hiding the progress indicator,
                // which was not yet shown.
                if (file == null || movieMaker.IsEmpty || movieMaker.IsAudioOnly || !file.ContentType.Contains("video") || movieMaker.Clips.Count == 1)
                {
                    return;
                }

                await StatusBar.ShowAsync();

                // Update the progress bar.
                StatusBar.ProgressIndicator.Text = "";
                StatusBar.ProgressIndicator.ProgressValue = 0;
                await  StatusBar.ProgressIndicator.ShowAsync();

                commandBar.IsEnabled = false;
                PanelMovieplayer.Opacity = 0.30;
                PanelMovieplayer.IsHitTestVisible = false;

                if (file != null && movieMaker.Clips.Count > 0 &&  !movieMaker.IsAudioOnly && movieMaker.Clips.Count > 1)
                {

                    // Moves all tracks later by the composition duration plus five seconds while
                    // the render runs. For example, a 60 s duration shifts them by 65 s; the
                    // negated shift follows the render and, on failure, the catch block.
                    movieMaker.PostPoneAllTracks(movieMaker.Duration + TimeSpan.FromSeconds(5));

                    noUndoChangeClip = false;

                    // Kept in a field. A cancelled render surfaces as TaskCanceledException, which
                    // the catch block does not report.
                    this.renderOperation = movieMaker.RenderToMP4Async(file, VideoEncodingQuality.Auto, MediaTrimmingPreference.Precise, false);

                    // Update the progress bar.
                    StatusBar.ProgressIndicator.Text = "Merging clips...";

                    progressHandler = (result, percent) =>
                    {
                        // The render reports percent from 0 to 100 but ProgressValue runs from 0
                        // to 1, so 45 becomes 0.45.
                        this.StatusBar.ProgressIndicator.ProgressValue = percent / 100;
                    };

                    // Decide what to do when the transcode operation completes.
                    this.renderOperation.Progress = progressHandler;
                    // Awaiting yields the failure reason rather than throwing for an unsuccessful
                    // render, so it is checked at 107.
                    TranscodeFailureReason renderResult = await this.renderOperation;

                    movieMaker.PostPoneAllTracks(-(movieMaker.Duration + TimeSpan.FromSeconds(5)));

                    // Reset right after shifting back, so an exception from the result check
                    // cannot make the catch block shift the tracks a second time.
                    noUndoChangeClip = true;

                    renderResult.ThrowIfRenderFailed("Merging clips failed: ");

                    // From here the clip list is replaced by the single merged file, added at time
                    // zero.
                    movieMaker.Clips.Clear();

                    IsClipBarSelected = true;

                    this.currentClip = await MediaClip.CreateFromFileAsync(file);

                    this.currentClip.AddOrUpdateFilePath(file.Path);

                    movieMaker.AddClip(currentClip, TimeSpan.Zero, MediaTypeEnum.Video, false, 100);

                    // Records the merged state so the change enters the undo history.
                    await this.AddUndo();

                }

            }

            catch (Exception ex)
            {
                if (!noUndoChangeClip)
                {
                    movieMaker.PostPoneAllTracks(-(movieMaker.Duration + TimeSpan.FromSeconds(5)));      
                }

                // Compares the exact type, so only TaskCanceledException itself is silent; other
                // exceptions, including other cancellation types, are shown.
                if (ex.GetType() != typeof(System.Threading.Tasks.TaskCanceledException))
                {
                    App.DisplayMessage(ex, "MergeAllVideoClips"); 
                }

            }

            finally
            {
                PanelMovieplayer.Opacity = 1;
                PanelMovieplayer.IsHitTestVisible = true;

                commandBar.IsEnabled = true;
            }

            // Reached after success or a handled exception, because the catch block does not
            // rethrow.
            await StatusBar.ProgressIndicator.HideAsync();

            
        }

        /// <summary>
        /// Being async void, it catches all exceptions itself, since a caller could not observe
        /// them.
        /// </summary>
        private async void RunSlowly(object sender, double speed)
        {
            try
            {                
                if(!movieMaker.IsEmpty && this.currentClip != null) 
                {
                    this.PauseMedia();

                    // The name carries the current clip's index in the composition, e.g. index 2
                    // gives "tempProject-2.slowly-mm"; GenerateUniqueName adds a suffix if that
                    // file already exists.
                    string fileName = "tempProject-" +Extensions.IndexInComposition(currentClip).ToString() + ".slowly-mm";

                    StorageFile file = await Windows.Storage.ApplicationData.Current.TemporaryFolder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);

                    StorageFile projectFile = file;

                    await movieMaker.GetComposition().SaveAsync(projectFile);

                    // Opens the saved project with whatever app is associated with the .slowly-mm
                    // extension.
                    await Windows.System.Launcher.LaunchFileAsync(projectFile);
                }                
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "RunSlowly");
            }
        }

        /// <summary>
        /// deltaMs is the tolerance in milliseconds within which a neighbouring background track
        /// counts as adjacent, so both tracks get matching fades.
        /// </summary>
        private async Task AddFadeAudioTransition(TimeSpan time, double deltaMs)
        {
            try
            {
                if (currentTrack != null)
                {

                    noChangeFlag = false;

                    ListBoxToolItem lbi = (ListBoxToolItem)ListboxToolBox.SelectedItem;

                    // The position is captured before the one-second pause, so the fade choice
                    // uses where playback stood when the call began.
                    TimeSpan pos = mediaPlayer.Position;

                    // Neighbours are looked up by this index, idx - 1 for the previous track and
                    // idx + 1 for the next.
                    int idx = currentTrack.IndexInComposition();

                    BottomAppBar.IsEnabled = false;

                    StatusBar.ProgressIndicator.Text = "Applying audio fade eff...";
                    StatusBar.ProgressIndicator.ProgressValue = 0;
                    await StatusBar.ShowAsync();

                    await StatusBar.ProgressIndicator.ShowAsync();

                    commandBar.IsEnabled = false;
                    PanelMovieplayer.Opacity = 0.3;
                    PanelMovieplayer.IsHitTestVisible = false;

                    // The controls stay disabled for one second and are re-enabled before any edit
                    // is made.
                    await Task.Delay(1000);

                    commandBar.IsEnabled = true;
                    PanelMovieplayer.Opacity = 1.0;
                    PanelMovieplayer.IsHitTestVisible = true;

                    // Case if. Fade Out Audio Same here
                    if (currentTrack.EndTimeInComposition() > mediaPlayer.NaturalDuration)
                    {
                        // Only the part of the track inside the player's natural duration counts
                        // here. For example, with a 60 s duration and a track starting at 40 s,
                        // remaining is 20 s and the middle is 10 s, so a position after 50 s takes
                        // this branch.
                        TimeSpan remainingTimeOfTrack = mediaPlayer.NaturalDuration.TimeSpan - currentTrack.StartTimeInComposition();
                        TimeSpan middleRemainingTimeOfTrack = TimeSpan.FromMilliseconds(remainingTimeOfTrack.TotalMilliseconds / 2);
                        
                        if (pos > mediaPlayer.NaturalDuration.TimeSpan - middleRemainingTimeOfTrack)
                        {
                            // Splits the track at the playable end, given relative to the track
                            // start, and then fades out. Undo is recorded only when both succeed,
                            // and the return skips the general undo at 272.
                            if (movieMaker.SplitTrack(currentTrack, mediaPlayer.NaturalDuration.TimeSpan - currentTrack.StartTimeInComposition(), true) != null)
                                if (movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeOut, TimeSpan.FromSeconds(5), false))
                                {
                                    await this.AddUndo();
                                }
                            return;
                        }

                    }

                    // Positions in the first half of the trimmed track give a fade-in. For
                    // example, a track starting at 10 s with 20 s trimmed gives a midpoint of 20
                    // s, so a position of 15 s fades in.
                    if (pos < currentTrack.StartTimeInComposition() + TimeSpan.FromMilliseconds(currentTrack.TrimmedDuration.TotalMilliseconds / 2))
                    {
                        var track = movieMaker.BackgroundAudioTracks.Where(x => x.IndexInComposition() == idx - 1).FirstOrDefault();
                        if (track == null)
                        {
                            movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeIn, TimeSpan.FromSeconds(5), false);
                        }
                         else
                        {
                            // The tracks are linked when the previous one ends no more than
                            // deltaMs before this one starts, or overlaps it. For example, with
                            // deltaMs 500 and a start at 30 s, an end at 29.6 s qualifies. In that
                            // case this track fades in and the previous one fades out.
                            if (track.EndTimeInComposition() >= currentTrack.StartTimeInComposition() - TimeSpan.FromMilliseconds(deltaMs))
                            {
                                // Handle linked audio 
                                movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeIn, TimeSpan.FromSeconds(5), true);
                                movieMaker.AddAudioFade(track, MovieMakerEngine.FadeTypeEnum.FadeOut, TimeSpan.FromSeconds(5), false);
                            }
                            else
                            {
                                movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeIn, TimeSpan.FromSeconds(5), false);
                            }
                        }
                    }
                    else if (pos > currentTrack.EndTimeInComposition() - TimeSpan.FromMilliseconds(currentTrack.TrimmedDuration.TotalMilliseconds / 2))                        
                    {
                        // Positions in the second half look for the next track instead and mirror
                        // the fade-in logic.
                        var track = movieMaker.BackgroundAudioTracks.Where(x => x.IndexInComposition() == idx + 1).FirstOrDefault();
                        if (track == null)
                        {
                            movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeOut, TimeSpan.FromSeconds(5), false);
                        }
                        else
                        { 
                            // Linked when the next track starts no later than deltaMs after this
                            // track ends; it then fades in while this one fades out.
                            if (track.StartTimeInComposition() <= currentTrack.EndTimeInComposition() + TimeSpan.FromMilliseconds(deltaMs))
                            {
                                // Handle link audio
                                movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeOut, TimeSpan.FromSeconds(5), true);
                                movieMaker.AddAudioFade(track, MovieMakerEngine.FadeTypeEnum.FadeIn, TimeSpan.FromSeconds(5), false);
                            }
                            else
                            {
                                movieMaker.AddAudioFade(currentTrack, MovieMakerEngine.FadeTypeEnum.FadeOut, TimeSpan.FromSeconds(5), false);
                            }                                            
                        }

                    }

                    // Runs whatever the AddAudioFade results, including when the position falls in
                    // neither half and no fade was added.
                    await this.AddUndo();

                }

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AddFadeAudioTransition");

            }
            finally
            {
                // Also runs after the early return at 223, so the app bar and status bar are
                // restored on every path.
                BottomAppBar.IsEnabled = true;
                App.HideStatusBar();
            }
        }

    }

}
