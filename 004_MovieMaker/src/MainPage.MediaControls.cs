/*
 * Drives the movie preview player. It reacts to the MediaElement opening and changing state, keeps
 * the system transport controls and the play/pause icon in step, and sizes the time slider to the
 * whole composition, a selected clip or a selected background audio track. The handlers share
 * state on the page: mediaPlayer, movieMaker, currentClip and currentTrack, IsClipBarSelected,
 * App.currentPosition, tmrMovieTracker and the skipSliderRuler_ValueChanged and
 * lastMoviePositionChange guards. The composition overload of UpdateSliderRuler is the one that
 * creates tmrMovieTracker. The clip and track overloads only reconfigure that timer, so they rely
 * on the composition overload having run first. Play, pause, double-click reset and the next-block
 * button all move the playhead and rebuild the selection through these shared fields.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.System.Display;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Telerik.Core;
using VideoEffects;

#pragma warning disable 1591

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Runs each time the preview source finishes opening. The first open after startup
        /// switches to the editor layout and picks an initial clip or track. Later opens keep a
        /// matching selection or rebuild it for the reopened project, then refresh the UI at
        /// App.currentPosition.
        /// </summary>
        void Media_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The finally block clears resumeAfterStreamReset on every exit, including the early
            // returns, so one double-click reset is consumed by exactly one open event.
            try
            {
                // set back stretch mode when user reset it to default
                mediaPlayer.Stretch = currentStretchMode;

                //disable double click reset
                playClickCounter = 0;
                // Input is re-enabled before the empty check, so the preview and toolbox respond
                // even when there is nothing to play.
                PanelMoviePreview.IsHitTestVisible = true;
                ListboxToolBox.IsHitTestVisible = true;

                // With no clips and no background tracks, the method returns before the slider is
                // shown and before UpdateAll runs.
                if (movieMaker.Clips.Count + movieMaker.BackgroundAudioTracks.Count == 0)
                {
                    return;
                }

                SliderRuler.Visibility = Windows.UI.Xaml.Visibility.Visible;

                //after mp is first opened (playback is ready) we need to show toolbars
                if (flagMediaJustOpened)
                {
                    flagMediaJustOpened = false;
                    // The player is sized to 16:9 of the panel width. For a width of 640 the
                    // height is 640*9/16 = 360, and the title background takes the same size. A
                    // zero width, before layout has run, leaves the sizes unchanged.
                    var widthMediaControl = PanelMovieplayer.ActualWidth;
                    if (widthMediaControl > 0) {
                        var height16_9 = widthMediaControl*9/(double) 16;
                        mediaPlayer.Height = height16_9;
                        bgTitle.Height = height16_9;
                        bgTitle.Width = PanelMovieplayer.ActualWidth;
                    }
                    // The startup panel stops taking input and its start button is hidden once
                    // real media has opened.
                    PanelStartup.IsHitTestVisible = false;
                    ButtonStartWithMedia.Visibility = Visibility.Collapsed;

                    TextBlockTitle.Text = "Loading...";

                    // The Editor visual state and the collapsed command bar are applied only while
                    // the startup panel is still visible.
                    if (PanelStartup.Visibility == Windows.UI.Xaml.Visibility.Visible)
                    {
                        commandBar.Visibility = Visibility.Collapsed;
                        VisualStateManager.GoToState(this, "Editor", true);
                    }
                    VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
                    ShowDefaultToolbars(false, true);
                    commandBar.ClosedDisplayMode = AppBarClosedDisplayMode.Compact;

                    // Audio-only projects start with the first background track selected, and all
                    // other projects start with the first clip.
                    if (movieMaker.IsAudioOnly)
                    {
                        currentTrack = movieMaker.BackgroundAudioTracks[0];
                    }
                    else
                    {
                        currentClip = movieMaker.Clips[0];
                    }

                    // The clip bar counts as selected when a clip was chosen, or when neither a
                    // clip nor a track is set.
                    IsClipBarSelected = currentClip != null || currentTrack == null;

                    // Undo is dimmed to 0.3 when CurrentUndoLevel is 1 or less, and redo is dimmed
                    // once the level has reached MaxUndoLevel. For example, level 1 of max 3 gives
                    // undo 0.3 and redo 1.0.
                    ButtonUndo.Opacity = movieMaker.CurrentUndoLevel > 1 ? 1.0 : 0.3;
                    ButtonRedo.Opacity = movieMaker.CurrentUndoLevel < movieMaker.MaxUndoLevel ? 1.0 : 0.3;
                }
                else if (!movieMaker.IsEmpty)
                {
                    // resetSelection is true when the existing selection already fits the selected
                    // bar. That means a clip on the clip bar of a project that is not audio-only,
                    // or a track on the track bar.
                    var resetSelection = false;
                    if (IsClipBarSelected && currentClip != null && !movieMaker.IsAudioOnly)
                    {
                        resetSelection = true;
                    } else if (!IsClipBarSelected && currentTrack != null)
                    {
                        resetSelection = true;
                    }
                    // A kept selection from the composition that was reopened is taken again from
                    // the reopened project at the playhead.
                    if (currentClip != null && !movieMaker.Clips.Contains(currentClip))
                        currentClip = GetCurrentClip(App.currentPosition);
                    // If the kept track is no longer in the project, the track under the playhead
                    // is taken instead.
                    if (currentTrack != null && !movieMaker.BackgroundAudioTracks.Contains(currentTrack))
                        currentTrack = GetCurrentTrack(App.currentPosition);

                    // When the selection did not fit its bar, a new one is chosen from the
                    // project's contents.
                    if (!resetSelection)
                    {
                        // Audio-only projects always use the track bar, drop any clip and fall
                        // back to the first track.
                        if (movieMaker.IsAudioOnly)
                        {
                            IsClipBarSelected = false;
                            currentClip = null;

                            if (currentTrack == null && movieMaker.BackgroundAudioTracks.Count > 0)
                            {
                                currentTrack = movieMaker.BackgroundAudioTracks[0];
                            }
                        }
                        else
                        {
                            // && binds tighter than ||, so this reads (track bar selected and
                            // tracks exist) or no clips exist. For example, clip bar selected with
                            // 0 clips still takes the track branch.
                            if (!IsClipBarSelected && movieMaker.BackgroundAudioTracks.Count != 0 || movieMaker.Clips.Count <= 0)
                            {
                                IsClipBarSelected = false;
                                if (currentTrack == null && movieMaker.BackgroundAudioTracks.Count > 0)
                                {
                                    currentTrack = movieMaker.BackgroundAudioTracks[0];
                                    currentClip = null;
                                }
                            }
                            else
                            {
                                // Otherwise the clip bar wins. The track is cleared and the first
                                // clip is used if none is selected.
                                IsClipBarSelected = true;
                                currentTrack = null;
                                if (currentClip == null && movieMaker.Clips.Count > 0)
                                {
                                    currentClip = movieMaker.Clips[0];
                                }
                            }
                        }
                    }
                    else
                    {
                        // After a double-click stream reset, the playhead goes back to the saved
                        // position. The method then returns without calling UpdateAll, and the
                        // finally block clears the flag.
                        if (resumeAfterStreamReset)
                        {
                            mediaPlayer.Position = App.currentPosition;
                            return;
                        }
                    }
                }
                else
                {
                    // movie maker empty, clean up
                    currentTrack = null;
                    currentClip = null;
                }

                // Every path that reaches here refreshes the UI at the position last stored in
                // App.currentPosition.
                var time = App.currentPosition;
                UpdateAll(time);
            }
            catch (Exception ex)
            {
                // Errors are reported through App.DisplayMessage and are not rethrown to the media
                // pipeline.
                App.DisplayMessage(ex, "Media_MediaOpened");
            }
            finally
            {
                resumeAfterStreamReset = false;
            }
        }

        /// <summary>
        /// sets time ruler/slider for total movie
        /// </summary>
        /// <param name="comp"></param>
        private void UpdateSliderRuler(MovieMakerEngine comp)
        {
            // Sets the slider to span the whole composition in milliseconds and rebuilds
            // tmrMovieTracker, keeping its running state.
            try {
                var duration = comp.Duration;
                // The slider maximum is the duration rounded to a whole millisecond, away from
                // zero. For example, 12345.5 ms becomes 12346.
                var maxValue = (int)Math.Round(duration.TotalMilliseconds, MidpointRounding.AwayFromZero);

                textBlockDuration.Text = Utils.FormatTime(duration, true);
                // The flag stays true while Minimum, Maximum, StepFrequency and Value are assigned
                // here, and is cleared afterwards. Code that checks it can then tell these
                // assignments apart from user drags.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Minimum = 0;
                SliderRuler.Maximum = maxValue;
                SliderRuler.StepFrequency = CalculateOptimalSliderFrequency(duration);
                SliderRuler.Value = mediaPlayer.Position.TotalMilliseconds;
                skipSliderRuler_ValueChanged = false;

                // The old timer is stopped and its Tick handler removed before it is replaced, so
                // only the new timer calls tmrMovieTracker_Tick.
                var wasTracking = false;
                if (tmrMovieTracker != null)
                {
                    wasTracking = tmrMovieTracker.IsEnabled;
                    tmrMovieTracker.Stop();
                    tmrMovieTracker.Tick -= tmrMovieTracker_Tick;
                }
                tmrMovieTracker = new DispatcherTimer();
                tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(SliderRuler.StepFrequency);

                // The tick interval follows the slider step but is clamped to 250–1000 ms. A step
                // of 100 gives 250 ms, and a step of 4000 gives 1000 ms.
                if (tmrMovieTracker.Interval.TotalMilliseconds < 250)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(250);
                }

                if (tmrMovieTracker.Interval.TotalMilliseconds > 1000)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(1000);
                }

                tmrMovieTracker.Tick += new EventHandler<object>(tmrMovieTracker_Tick);
                // The new timer starts only if the old one was running, so a paused player stays
                // untracked.
                if (wasTracking)
                {
                    tmrMovieTracker.Start();
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateSliderRuler");
            }
        }

        /// <summary>
        /// sets slider for current clip wrt. clip duration 
        /// </summary>
        /// <param name="clip"></param>
        private void UpdateSliderRuler(MediaClip clip)
        {
            try
            {
                // Limits the slider to one clip. Minimum is the clip's start in the composition,
                // and Maximum is that start plus the trimmed duration minus 1 ms.
                var durationSelectedClip = clip.TrimmedDuration;
                var maxValue = durationSelectedClip.TotalMilliseconds;
                // For a clip starting at 5000 ms with a trimmed duration of 3000 ms, the range is
                // 5000–7999. The maximum stays below 8000, where the next clip would begin.
                maxValue = maxValue - 1;

                textBlockDuration.Text = Utils.FormatTime(clip.StartTimeInComposition.Add(TimeSpan.FromMilliseconds(maxValue)), true);
                
                skipSliderRuler_ValueChanged = true;
                
                // set start time for the clip on the timeline
                SliderRuler.Minimum = clip.StartTimeInComposition.TotalMilliseconds;

                // determines the end of the currently slected clip to the total runtime of the movie exported
                // if the clip is at the end of the movie the rest of the track will be silent
                SliderRuler.Maximum = SliderRuler.Minimum + maxValue;
                
                SliderRuler.StepFrequency = CalculateOptimalSliderFrequency(durationSelectedClip);
                
                SliderRuler.Value = mediaPlayer.Position.TotalMilliseconds;

                // prevent resetting when first selected (for background stack)
                if ((SliderRuler.Value - SliderRuler.Minimum) < 250)
                {
                    SliderRuler.Value = SliderRuler.Minimum;
                }

                skipSliderRuler_ValueChanged = false;

                // This reuses the timer built by the composition overload. If that timer does not
                // exist yet, the exception is caught and reported below.
                tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(SliderRuler.StepFrequency);

                if (tmrMovieTracker.Interval.TotalMilliseconds < 250)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(250);
                }

                if (tmrMovieTracker.Interval.TotalMilliseconds > 1000)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(1000);
                }

                // Removing the handler before adding it keeps a single subscription when this
                // overload runs repeatedly.
                tmrMovieTracker.Tick -= tmrMovieTracker_Tick;
                tmrMovieTracker.Tick += tmrMovieTracker_Tick;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateSliderRuler(currentTrack)");
            }
        }

        /// <summary>
        /// sets slider for current track wrt. track duration 
        /// </summary>
        /// <param name="track"></param>
        /// <param name="forceDuration">force track to this duration (milliseconds)</param>
        private void UpdateSliderRuler(BackgroundAudioTrack track, double forceDuration = 0)
        {
            try
            {
                // Limits the slider to one background track, using the same range rule and
                // snapping as the clip overload.
                var durationSelectedTrack = track.TrimmedDuration;
                var maxValue = durationSelectedTrack.TotalMilliseconds;

                textBlockDuration.Text = Utils.FormatTime(track.EndTimeInComposition(), true);

                // A positive forceDuration, in milliseconds, replaces the trimmed duration for the
                // range only. StepFrequency and the end-time label still come from the track
                // itself. With a start of 1000 and forceDuration 2000 the range is 1000–2999.
                if (forceDuration > 0)
                {
                    maxValue = forceDuration;
                }

                maxValue = maxValue - 1;

                skipSliderRuler_ValueChanged = true;

                // set start time for the clip on the timeline
                SliderRuler.Minimum = track.StartTimeInComposition().TotalMilliseconds;

                // determines the end of the currently slected clip to the total runtime of the movie exported
                // if the clip is at the end of the movie the rest of the track will be silent
                SliderRuler.Maximum = SliderRuler.Minimum + maxValue;

                SliderRuler.StepFrequency = CalculateOptimalSliderFrequency(durationSelectedTrack);

                SliderRuler.Value = mediaPlayer.Position.TotalMilliseconds;

                // prevent resetting when first selected (for background stack)
                if ((SliderRuler.Value - SliderRuler.Minimum) < 250)
                {
                    SliderRuler.Value = SliderRuler.Minimum;
                }

                skipSliderRuler_ValueChanged = false;

                tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(SliderRuler.StepFrequency);

                if (tmrMovieTracker.Interval.TotalMilliseconds < 250)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(250);
                }

                if (tmrMovieTracker.Interval.TotalMilliseconds > 1000)
                {
                    tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(1000);
                }

                tmrMovieTracker.Tick -= tmrMovieTracker_Tick;
                tmrMovieTracker.Tick += tmrMovieTracker_Tick;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateSliderRuler(currentTrack)");
            }
        }

#pragma warning restore 1591

        /// <summary>
        /// Any state change clears the play-click counter, so two play clicks separated by a state
        /// change never count as a double click.
        /// </summary>
        void Media_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            playClickCounter = 0;
            UpdateMediaState();
        }

        void Media_RateChanged(object sender, RateChangedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// displayRequestRequested allows at most one active request at a time. Two calls with true
        /// make one RequestActive, and a release happens only after a request was made. Without a
        /// displayRequestManager this does nothing.
        /// </summary>
        public void DisableScreenAutoPowerOff(bool disableAutoPowerOff)
        {
            if (displayRequestManager != null)
            {
                if (disableAutoPowerOff)
                {
                    if (!this.displayRequestRequested)
                    {
                        this.displayRequestRequested = true;
                        this.displayRequestManager.RequestActive();
                    }
                }
                else
                {
                    if (this.displayRequestRequested)
                    {
                        this.displayRequestRequested = false;
                        this.displayRequestManager.RequestRelease();
                    }
                }
            }
        }

        #region Media Controls Routines
        /// <summary>
        /// Transport button presses are marshalled onto the page dispatcher before touching the
        /// player. The returned operation is not awaited, and buttons other than Play, Stop and
        /// Pause are ignored.
        /// </summary>
        void SystemControls_ButtonPressed(SystemMediaTransportControls sender, 
            SystemMediaTransportControlsButtonPressedEventArgs e)
        {
            var ignored = Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                switch (e.Button)
                {
                    case SystemMediaTransportControlsButton.Play:
                        this.PlayMedia();
                        break;
                    case SystemMediaTransportControlsButton.Stop:
                        this.StopMedia();
                        break;
                    case SystemMediaTransportControlsButton.Pause:
                        this.PauseMedia();
                        break;
                }
            });
        }

        /// <summary>
        /// Mirrors the player state into the system transport controls and the play/pause icon.
        /// Buffering and Opening return before UpdateSliderTimer runs.
        /// </summary>
        private void UpdateMediaState()
        {
            switch (mediaPlayer.CurrentState)
            {
                case MediaElementState.Playing:
                    systemControls.PlaybackStatus = MediaPlaybackStatus.Playing;
                    if (mediaPlayer.CurrentState == MediaElementState.Playing)
                    {
                        this.SetPlayPauseButton(PlayPauseButtonState.Pause);
                    }
                    ButtonPlayPause.Content = "\xE103";
                    break;
                case MediaElementState.Paused:
                    // On pause the position is saved to App.currentPosition, which later opens and
                    // resets resume from.
                    App.currentPosition = mediaPlayer.Position;
                    systemControls.PlaybackStatus = MediaPlaybackStatus.Paused;
                    this.SetPlayPauseButton(PlayPauseButtonState.Play);

                    // The selection follows the paused position only while no tool is active and
                    // only past 250 ms. A pause at the very start therefore leaves the selection
                    // untouched.
                    if (currentToolboxItem == Models.ToolBarItemEnum._Undefined)
                    {
                        // The selection follows the paused position only while no tool is active and
                        // only past 250 ms, so a pause at the very start leaves the selection
                        // untouched.
                        if (mediaPlayer.Position > TimeSpan.FromMilliseconds(250))
                        {
                            SelectCurrentClip(mediaPlayer.Position, IsClipBarSelected);
                            SelectCurrentTrack(mediaPlayer.Position, !IsClipBarSelected);
                        }
                    }
                    break;
                case MediaElementState.Stopped:
                    // On stop the position is also saved. The selection is recomputed with false
                    // for both bars, unlike pause, which passes true for whichever bar is
                    // selected.
                    App.currentPosition = mediaPlayer.Position;
                    systemControls.PlaybackStatus = MediaPlaybackStatus.Stopped;
                    
                    this.SetPlayPauseButton(PlayPauseButtonState.Play);
                    SelectCurrentClip(mediaPlayer.Position, false);
                    SelectCurrentTrack(mediaPlayer.Position, false);
                    break;
                case MediaElementState.Closed:
                    systemControls.PlaybackStatus = MediaPlaybackStatus.Closed;
                    this.SetPlayPauseButton(PlayPauseButtonState.Play);
                    break;
                case MediaElementState.Buffering:
                case MediaElementState.Opening:
                    return;
            }

            UpdateSliderTimer();
        }

        /// <summary>
        /// The icon shows the action the button will perform next: Play while stopped or paused,
        /// Pause while playing.
        /// </summary>
        private void SetPlayPauseButton(PlayPauseButtonState buttonState)
        {
            switch (buttonState)
            {
                case PlayPauseButtonState.Play:
                    ButtonPlayPause.Icon = new SymbolIcon(Symbol.Play);
                    break;
                case PlayPauseButtonState.Pause:
                    ButtonPlayPause.Icon = new SymbolIcon(Symbol.Pause);
                    break;
            }
        }

        /// <summary>
        /// With no active tool, all clip and track selections are cleared before playback. The rate
        /// is forced back to 1.0 so the play/pause click sees normal playback afterwards.
        /// </summary>
        private void PlayMedia()
        {
            if (mediaPlayer == null)
            {
                return;
            }

            // reset selections
            if (this.currentToolboxItem == Models.ToolBarItemEnum._Undefined)
            {
                DeselectAllClips(true, true);
                DeselectAllTracks(true, true);
            }
            mediaPlayer.PlaybackRate = 1.0;
            mediaPlayer.Play();
        }

        private void PauseMedia()
        {
            try
            {
                // The tracking timer is stopped first so it does not tick over a paused player.
                if (tmrMovieTracker != null)
                {
                    tmrMovieTracker.Stop();
                }

                // Pause runs only from the Playing state, and the resulting position is saved for
                // later reopen and resume.
                if (mediaPlayer != null && mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    mediaPlayer.Pause();
                    App.currentPosition = mediaPlayer.Position;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PauseMedia");
                // After reporting, the exception is rethrown, so callers such as the click
                // handlers report it a second time in their own catch.
                throw;
            }
        }

        private void StopMedia()
        {
            if (mediaPlayer != null)
            {
                // Stopping also records the player's position in App.currentPosition.
                mediaPlayer.Stop();
                App.currentPosition = mediaPlayer.Position;
            }
        }

        /// <summary>
        /// Toggles playback. A second play click while not playing resets the stream, and a pending
        /// forcePlayFrom seek is applied before playing.
        /// </summary>
        private void ButtonPlayPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is raised before the debounce check, so it is set on every click,
                // including ignored ones.
                skipMediaElementClick = true;
                // prevent play/ pause button holding and accidental background track selections
                if (DateTime.Now.Subtract(lastMoviePositionChange).TotalMilliseconds < 500)
                {
                    return;
                }

                lastMoviePositionChange = DateTime.Now;

                // Only normal-rate playback pauses. Playback at any other rate falls into the play
                // path and is restarted at rate 1.0.
                if (mediaPlayer.CurrentState == MediaElementState.Playing && mediaPlayer.PlaybackRate == 1.0)
                {
                    PauseMedia();
                }
                else
                {
                    // Two play clicks without an intervening state change trigger a stream reset.
                    playClickCounter++;
                    // double click play resets media
                    if (playClickCounter >= 2)
                    {
                        // Setting the timestamp 2 s into the future blocks further play clicks for
                        // about 2.5 s and next-block clicks for about 2.25 s.
                        // resumeAfterStreamReset makes the next open restore App.currentPosition,
                        // and playback resumes 1000 ms later.
                        lastMoviePositionChange = DateTime.Now.AddSeconds(2);
                        resumeAfterStreamReset = true;
                        movieMaker.ResetStreamSource();
                        playClickCounter = 0;
                        Utils.RunDelayedMs(1000, () =>
                        {
                            this.PlayMedia();
                        }, false);
                        return;
                    }
                    // A pending forcePlayFrom seek is applied once and then cleared. Targets under
                    // 100 ms are treated as 0, so 80 ms plays from the start.
                    if (forcePlayFrom != new TimeSpan())
                    {
                        if (forcePlayFrom < TimeSpan.FromMilliseconds(100))
                        {
                            forcePlayFrom = new TimeSpan();
                        }
                        mediaPlayer.Position = forcePlayFrom;
                        forcePlayFrom = new TimeSpan();
                        SliderRuler.Value = mediaPlayer.Position.TotalMilliseconds;
                    }
                    PlayMedia();
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPlay_Click");
            }
        }

        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            StopMedia();
        }

        /// <summary>
        /// Switches between Uniform and UniformToFill and swaps which scale button is visible. The
        /// chosen mode is reapplied whenever new media opens.
        /// </summary>
        private void ButtonScaleUniformToFit_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                ButtonScaleUniformToFit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                ButtonScaleRestore.Visibility = Visibility.Visible;

                if (currentStretchMode == Stretch.Uniform)
                {
                    currentStretchMode = Stretch.UniformToFill;
                }
                else
                {
                    currentStretchMode = Stretch.Uniform;
                }

                mediaPlayer.Stretch = currentStretchMode;

                // Marking the tap handled keeps it from also reaching elements behind the button.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonScaleUniformToFit_Tapped");
            }
        }

        /// <summary>
        /// Performs the same Uniform/UniformToFill toggle as the other scale button and shows that
        /// button again.
        /// </summary>
        private void ButtonScaleRestore_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                ButtonScaleUniformToFit.Visibility = Windows.UI.Xaml.Visibility.Visible;
                ButtonScaleRestore.Visibility = Visibility.Collapsed;

                if (currentStretchMode == Stretch.Uniform)
                {
                    currentStretchMode = Stretch.UniformToFill;
                }
                else
                {
                    currentStretchMode = Stretch.Uniform;
                }

                mediaPlayer.Stretch = currentStretchMode;

                e.Handled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonScaleRestore_Tapped");
            }
        }

        /// <summary>
        /// Hides both app bars and shows the player full window with its built-in transport
        /// controls enabled.
        /// </summary>
        private void ButtonFullscreen_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                this.BottomAppBar.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                commandBar.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mediaPlayer.IsFullWindow = true;
                mediaPlayer.AreTransportControlsEnabled = true;

                e.Handled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonFullscreen_Tapped");
            }
        }

        #endregion Media routines

        #region Next button toolbox routine

        // jump to end of clip or start of next clip if at the end
        private void ButtonNextBlock_Click(object sender, RoutedEventArgs e)
        {
            // Moves the playhead to the next boundary on the selected bar, pausing playback first.
            try
            {
                if (App.movieMaker.IsEmpty)
                {
                    return;
                }

                // Presses within 250 ms of the last position change are ignored, and so is any
                // press when the project has no clips, even if tracks exist.
                if (DateTime.Now.Subtract(lastMoviePositionChange).TotalMilliseconds < 250 || movieMaker.Clips.Count == 0)
                {
                    return;
                }

                lastMoviePositionChange = DateTime.Now;

                // check if playing, if yes pause, if no
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    PauseMedia();
                }

                var newPosition = TimeSpan.Zero;
                // On the clip bar, the last clip jumps to its own end. Any other clip moves to the
                // clip whose IndexInComposition is one higher, and selects it.
                if (IsClipBarSelected)
                {
                  DeselectAllTracks(true, true);
                    // get list order by starttime
                    var idx = currentClip.IndexInComposition();
                    // determine last element
                    if (idx == movieMaker.Clips.Count - 1)
                    {
                        // move to end
                        newPosition = currentClip.EndTimeInComposition;
                    }
                    else
                    {
                        DeselectAllClips(true, true);
                        // next element
                        currentClip = movieMaker.Clips.FirstOrDefault(x => x.IndexInComposition() == idx + 1);
                        if (currentClip == null)
                        {
                            return;
                        }
                        SelectCurrentClip(currentClip.StartTimeInComposition, true);
                        newPosition = currentClip.StartTimeInComposition;
                    }
                }
                else
                {
                    // On the track bar with no current track, newPosition stays zero and the
                    // playhead returns to the start.
                    if (currentTrack != null)
                    {
                        DeselectAllClips(true, true);
                        // get list order by starttime
                        var idx = currentTrack.IndexInComposition();
                        // determine last element
                        if (idx == movieMaker.BackgroundAudioTracks.Max(x => x.IndexInComposition()))
                        {
                            // move to end
                            newPosition = currentTrack.EndTimeInComposition();

                            // if selected track is before clip end and no other track(s) are available jump to the end of the movie
                            if (newPosition > movieMaker.Duration)
                            {
                                newPosition = movieMaker.Duration;
                            }
                        }
                        else
                        {
                            DeselectAllTracks(true, true);
                            
                            // next element
                            var nextTrack = movieMaker.BackgroundAudioTracks.OrderBy(x => x.IndexInComposition())
                                .FirstOrDefault(x => x.IndexInComposition() > idx);
                            if (nextTrack == null)
                            {
                                return;
                            }

                            // check if track is in between
                            var pos = mediaPlayer.Position;
                            // If the playhead is more than 100 ms before the current track's end
                            // and the next track starts more than 100 ms after it, the first press
                            // stops at the gap. For example, with the current track ending at 10
                            // s, the next starting at 15 s and the playhead at 4 s, it goes to 10
                            // s. A second press from 10 s moves to 15 s.
                            if (pos < currentTrack.EndTimeInComposition() - TimeSpan.FromMilliseconds(100) && (nextTrack.StartTimeInComposition() > currentTrack.EndTimeInComposition() + TimeSpan.FromMilliseconds(100)))
                            {
                                newPosition = currentTrack.EndTimeInComposition();

                                SelectCurrentTrack(currentTrack.StartTimeInComposition(),
                                    true);
                            }
                            else
                            {
                                currentTrack = nextTrack;
                                SelectCurrentTrack(currentTrack.StartTimeInComposition(),
                                    true);
                                newPosition = currentTrack.StartTimeInComposition();
                            }
                        }
                    }
                }

                VisualStateManager.GoToState(this, MainPage.GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
                
                // only trigger update if position changed
                if (SliderRuler.Value != newPosition.TotalMilliseconds)
                {
                    this.UpdateToolbar(newPosition);
                }

                mediaPlayer.Position = newPosition;

                textBlockPosition.Text = Utils.FormatTime(newPosition, true);
                // The slider is moved under the skip flag so this assignment counts as
                // programmatic rather than a user drag.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = newPosition.TotalMilliseconds;

                skipSliderRuler_ValueChanged = false;
            }
            catch (Exception ex)
            {
                // Errors, including those rethrown by PauseMedia, are reported here and not
                // rethrown.
                App.DisplayMessage(ex, "ButtonNextBlock_Click");
            }
        }

        #endregion Next button toolbox routine
    }
}
