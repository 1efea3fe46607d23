/*
 * Handles taps on the editing toolbox list. A tap pauses playback and stores the playhead in
 * App.currentPosition. Taps that come too soon after the last accepted one, or that need media the
 * project lacks, are dropped. The rest are dispatched on the tapped item's Type: most call a
 * helper or navigate to an editing page with the type as parameter, while detach and the two
 * merges render new media into the project's temporary folder with progress shown and the command
 * bar and player panel disabled. lastMoviePositionChange is the shared timestamp that gates taps,
 * and every exception ends in App.DisplayMessage followed by HideProgressAndEnableAll.
 */
using Microsoft.WindowsAzure.MobileServices;
using MovieMaker.Models;
using MovieMaker.Pages;
using MovieMaker.Pages.Plugins.Effects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.Background;
using Windows.ApplicationModel.Resources;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Diagnostics;
using Windows.Globalization;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Media.SpeechRecognition;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using YouTubeEngine;

namespace MovieMaker
{
    /// <summary>
    /// Main page for the app, where the user can view and edit their video.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        #region ListboxToolBox

        /// <summary>
        /// Runs when the user taps an item in the toolbox list. Everything it awaits runs inside
        /// one try block, so a failure in any branch reaches the catch at the end rather than
        /// escaping the handler.
        /// </summary>
        private async void ListboxToolBox_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // Playback is paused before the position is read, so ts below stays the playhead
                // for the whole action, including the merge-side choice further down.
                PauseMedia();

                // Make sure something's selected and they're not editing something already.
                if ((currentClip == null || App.movieMaker.IsAudioOnly) && currentTrack == null)
                {
                    // Returns when there is neither a usable clip nor a selected track. A clip in
                    // an audio-only project counts as no clip here.
                    return;
                }

                TimeSpan ts = mediaPlayer.Position;
                // The position is kept in App.currentPosition as well as in ts, so the pages
                // navigated to below can read the playhead.
                App.currentPosition = ts;

                // If nothing is selected the cast gives null, and the first item.Type access below
                // throws into the catch.
                var item = (ListBoxToolItem)ListboxToolBox.SelectedItem;

                // check click delay
                var aftertime = DateTime.Now;
                // Time since the last accepted tap. Example: the last accepted tap was at t = 0
                // and a new tap comes at 300 ms, so 300 < 500 and the tap is dropped; a tap at 600
                // ms passes.
                var foretime = aftertime.Subtract(lastMoviePositionChange);
                // Drops fast repeat taps. In an empty project it also drops every item except
                // voice note and add title. Paste is exempt from both checks while a clip or track
                // is on the copy buffer.
                if ((foretime.TotalMilliseconds < 500
                    || (movieMaker.IsEmpty && (item.Type != ToolBarItemEnum._Voice_Note && item.Type != ToolBarItemEnum._Add_Title)))
                    && !(item.Type == ToolBarItemEnum.Paste && (curClipCopied != null || curTrackCopied != null))
                    )
                    return;
                // The stamp is reset only for accepted taps, so dropped taps do not extend the 500
                // ms window.
                lastMoviePositionChange = DateTime.Now;

                // Shared by the detach and merge branches, which each create their own output file
                // into it.
                StorageFile file = null;

                switch (item.Type)
                {
                    #region Effects,Fade,CrossFade,Titles,Slide

                    case ToolBarItemEnum.Transitions_Category:
                        {
                            // The undo level is stored before the toolbar switches into the
                            // transitions category.
                            undoLevelBeforeEnteringTR = App.movieMaker.CurrentUndoLevel;

                            this.ToolBoxcategoryOpened = true;
                            this.UpdateToolbar(ts);
                            this.ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);
                            // Clears the item's new marker the first time its category is opened.
                            if (item.IsNew)
                            {
                                item.IsNew = false;
                            }
                            break;
                        }
                    case ToolBarItemEnum.Fade_TR:
                        {
                            await AddFadeVideoTransition();

                            break;
                        }
                    case ToolBarItemEnum.CrossFade_TR:
                        {
                            await AddCrossFadeVideoTransition();

                            break;
                        }
                    case ToolBarItemEnum.Slide_TR:
                        {
                            await AddSlideTransition();

                            break;
                        }
                    case ToolBarItemEnum.Stripe_TR:
                        {
                            await AddStripeTransition();

                            break;
                        }
                    case ToolBarItemEnum.Twist3D_TR:
                        {
                            await AddTwistTransition();

                            break;
                        }
                    case ToolBarItemEnum.Fold3D_TR:
                        {
                            await AddFoldTransition();

                            break;
                        }
                    case ToolBarItemEnum.ZoomRotate_TR:
                        {
                            await OpenZoomTransition();

                            break;
                        }
                    case ToolBarItemEnum.Effects_Category:
                    // Both effects categories open the same page; only the item type passed along
                    // tells them apart.
                    case ToolBarItemEnum.Effects2_Category:
                        {
                            await App.SecureNavigate(typeof(EffectsPage), item.Type);
                            break;
                        }
                    case ToolBarItemEnum.AudioFade_TR:
                        {
                            // Reads the live player position rather than ts; playback was paused
                            // at the start, so both give the same point.
                            await AddFadeAudioTransition(mediaPlayer.Position, 250);

                            break;
                        }
                    case ToolBarItemEnum.Trim:
                        {
                            // Trim, Crop and Split all open TrimPage, differing only in the item
                            // type passed as parameter.
                            await App.SecureNavigate(typeof(TrimPage), item.Type);
                            break;
                        }
                    case ToolBarItemEnum.Crop:
                        {
                            await App.SecureNavigate(typeof(TrimPage), item.Type);
                            break;
                        }
                    case ToolBarItemEnum.Split:
                        {
                            await App.SecureNavigate(typeof(TrimPage), item.Type);
                            break;
                        }

                    case ToolBarItemEnum.AudioLevel:
                        {
                            Volume();

                            break;
                        }

                    case ToolBarItemEnum.Cut:
                    case ToolBarItemEnum.Copy:
                        {
                            // Cut and Copy run the same Copy call. The tapped type is stored in
                            // currentToolboxItem first, and that is the only thing here that
                            // separates them.
                            currentToolboxItem = item.Type;
                            Copy();
                            break;
                        }
                    case ToolBarItemEnum.Paste:
                        {
                            Paste();
                            break;
                        }
                    case ToolBarItemEnum.Delete:
                        {
                            Delete();
                            break;
                        }
                    case ToolBarItemEnum.Image_Edit:
                        {
                            await ImageEdit();
                            break;
                        }

                    case ToolBarItemEnum.Move_Left:
                        {
                            MoveLeft();
                            break;
                        }
                    case ToolBarItemEnum.Move_Right:
                        {
                            MoveRight();
                            break;
                        }
                    case ToolBarItemEnum.Detach:
                        {
                            // Actual audio detach.
                            file = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + ".mp3", CreationCollisionOption.GenerateUniqueName);

                            // Show ProgressBar
                            this.StatusBar.ProgressIndicator.Text = "Detaching audio...";
                            // Progress starts at zero before the bar is shown. The handler
                            // attached to the render operation below drives it from there.
                            this.StatusBar.ProgressIndicator.ProgressValue = 0;
                            await this.StatusBar.ShowAsync();
                            await this.StatusBar.ProgressIndicator.ShowAsync();

                            // Disabling the command bar and making the player ignore input keeps
                            // the user from editing while the render runs; the player is also
                            // dimmed to 0.3 opacity.
                            commandBar.IsEnabled = false;
                            PanelMovieplayer.Opacity = 0.3;
                            PanelMovieplayer.IsHitTestVisible = false;

                            // The render uses a new composition holding only a clone of the
                            // current clip. The rest of the project is left out, and the clip in
                            // the project is left untouched.
                            MediaComposition mc = new MediaComposition();
                            var clip = this.currentClip.Clone();
                            // The clone is set to full volume so the extracted audio does not
                            // carry the clip's current level.
                            clip.Volume = 1.0;
                            mc.Clips.Add(clip);
                            var profile = MediaEncodingProfile.CreateM4a(AudioEncodingQuality.High);

                            // Rendered with precise trimming, using the high-quality M4A profile
                            // created above.
                            var op = mc.RenderToFileAsync(file, Windows.Media.Editing.MediaTrimmingPreference.Precise, profile);
                            // The progress handler is attached before the operation is awaited so
                            // that no progress report is missed.
                            op.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>(TranscodeProgressChanged);
                            TranscodeFailureReason renderResult = await op;

                            await App.HideStatusBar();

                            commandBar.IsEnabled = true;
                            PanelMovieplayer.Opacity = 1;
                            PanelMovieplayer.IsHitTestVisible = true;
                            // The result is checked only after the status bar is hidden and the
                            // controls are restored, so the page is usable again whether or not
                            // the render failed.
                            renderResult.ThrowIfRenderFailed();

                            // The original clip is muted before the extracted audio is added at
                            // the clip's start time in the composition, so the sound is heard
                            // once, from the new detached-audio track.
                            this.currentClip.Volume = 0;
                            await this.AddNewMedia(new List<StorageFile>() { file }, this.currentClip.StartTimeInComposition, MediaTypeEnum.DetachedAudio);
                            break;
                        }
                    case ToolBarItemEnum.Replace:
                        {
                            // The replace flag is raised before browsing. The clip is preferred
                            // when the clip bar is selected; otherwise the track is used, and if
                            // neither exists the flag is lowered again.
                            App.flagReplaceMedia = true;
                            if (this.IsClipBarSelected && currentClip != null)
                                this.BrowseForNewClip();
                            else
                                if (currentTrack != null)
                                    this.BrowseForNewTrack();
                                else
                                    App.flagReplaceMedia = false;
                            break;
                        }
                    case ToolBarItemEnum._Add_Title:
                        {
                            ShowTitlePanel();
                            break;
                        }

                    case ToolBarItemEnum.Merge_Int:
                        {
                            int nclips = movieMaker.Clips.Count;
                            // A merge needs at least two clips; with fewer, the tap does nothing.
                            if (nclips > 1)
                            {
                                // Show ProgressBar
                                this.StatusBar.ProgressIndicator.Text = "Merging...";
                                this.StatusBar.ProgressIndicator.ProgressValue = 0;
                                await this.StatusBar.ShowAsync();
                                await this.StatusBar.ProgressIndicator.ShowAsync();

                                commandBar.IsEnabled = false;
                                PanelMovieplayer.Opacity = 0.3;
                                PanelMovieplayer.IsHitTestVisible = false;

                                // The selected clip's position in the composition decides which
                                // neighbour it merges with.
                                var index = currentClip.IndexInComposition();

                                file = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + ".mp4", CreationCollisionOption.GenerateUniqueName);
                                // The first clip always merges with the next one and the last with
                                // the previous one. A middle clip uses the playhead: with a start
                                // of 10 s and a trimmed duration of 4 s the midpoint is 12 s, so
                                // ts = 11 s merges with the previous clip and ts = 13 s with the
                                // next.
                                if (index == 0)
                                    currentClip = await movieMaker.MergeClips(index, index + 1, file, false);
                                else
                                    if (index == App.movieMaker.Clips.Count() - 1)
                                    currentClip = await movieMaker.MergeClips(index - 1, index, file, false);
                                else
                                {
                                    if (ts <= currentClip.StartTimeInComposition + TimeSpan.FromMilliseconds(currentClip.TrimmedDuration.TotalMilliseconds / 2))
                                        currentClip = await movieMaker.MergeClips(index - 1, index, file, false);
                                    else
                                        currentClip = await movieMaker.MergeClips(index, index + 1, file, false);
                                }

                                // An undo step is recorded only when the merge returned a clip; a
                                // null result leaves the undo history unchanged.
                                if (currentClip != null)
                                    await AddUndo();

                                await App.HideStatusBar();

                                commandBar.IsEnabled = true;
                                PanelMovieplayer.Opacity = 1;
                                PanelMovieplayer.IsHitTestVisible = true;
                            }
                            break;
                        }
                    case ToolBarItemEnum.Merge_Ext:
                        {
                            int nclips = movieMaker.Clips.Count;
                            if (nclips > 1)
                            {
                                // Show ProgressBar
                                this.StatusBar.ProgressIndicator.Text = "Merging...";
                                this.StatusBar.ProgressIndicator.ProgressValue = 0;
                                await this.StatusBar.ShowAsync();
                                await this.StatusBar.ProgressIndicator.ShowAsync();

                                commandBar.IsEnabled = false;
                                PanelMovieplayer.Opacity = 0.3;
                                PanelMovieplayer.IsHitTestVisible = false;

                                var index = currentClip.IndexInComposition();

                                file = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + ".mp4", CreationCollisionOption.GenerateUniqueName);
                                // The ends are handled as in the internal merge. A middle clip
                                // passes index - 1 and index + 1, naming the neighbours on both
                                // sides at once instead of choosing one by the playhead.
                                if (index == 0)
                                    currentClip = await movieMaker.MergeClips(index, index + 1, file, false);
                                else
                                    if (index == App.movieMaker.Clips.Count() - 1)
                                    currentClip = await movieMaker.MergeClips(index - 1, index, file, false);
                                else
                                    currentClip = await movieMaker.MergeClips(index - 1, index + 1, file, false);

                                // As with the internal merge, a null result adds no undo step.
                                if (currentClip != null)
                                    await AddUndo();

                                await App.HideStatusBar();

                                commandBar.IsEnabled = true;
                                PanelMovieplayer.Opacity = 1;
                                PanelMovieplayer.IsHitTestVisible = true;
                            }
                            break;
                        }
                    case ToolBarItemEnum.Still_Frame:
                        {
                            await ExtractFrame();

                            break;
                        }

                        #endregion
                }
            }
            catch (Exception exception)
            {
                // Any exception is reported with the handler name here. An async void handler has
                // no caller to pass it to. A merge that fails gives the page back as a finished
                // one does.
                App.DisplayMessage(exception, "ListboxToolBox_Tapped");
                // Called with false to restore the status bar, the command bar and the player
                // after any failure, including one thrown midway through a render or merge.
                await HideProgressAndEnableAll(false);
            }
        }

        #endregion// ListboxToolBox
    }
}
