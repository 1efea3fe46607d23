/*
 * Runs an editing screen where the user marks a time range or a single point on one video clip or
 * one background audio track, previews it, and then trims, crops or splits that item in the shared
 * movie. On load, Init builds a private MediaComposition from clones of the selected item, sets up
 * a range slider or a split slider in milliseconds, starts the waveform build, plays the
 * composition in the media element and starts a 250 ms timer that holds playback to the marked
 * range. Slider drags, frame steps and typed times all end up in lastStartValue and lastEndValue,
 * and both the timer and the Accept handler read those fields. Accept applies the values to
 * App.currentClip or App.currentTrack through App.movieMaker, records an undo level and returns to
 * MainPage. Cancel, or the hardware back button, returns without applying anything. The kind of
 * edit comes from the navigation parameter, which OnNavigatedTo stores before the Loaded event
 * runs Init.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Phone.UI.Input;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using MovieMaker.Gui.Controls;
using LorenzRoxSoftware.Audio.MovieMaker;
using Ralrevia.Base;
using VideoEffects;
using Ralrevia.Controls;
using MovieMaker.Models;
using Windows.UI.Xaml.Media.Animation;
using Windows.Networking.BackgroundTransfer;
using Windows.UI.Xaml.Data;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Media.Editing;
using Windows.Media.Core;
using Windows.Media.Transcoding;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Popups;
using Windows.UI.Xaml.Navigation;
using System.Threading.Tasks;
using Windows.UI.Popups;
using LorenzRoxSoftware.Audio.MovieMaker;
using VideoEffects;
using MovieMaker.Gui.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;
using Windows.System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Media;
using MovieMaker.Gui;
using Windows.Graphics.Display;
using Ralrevia.Controls;
using System.Linq.Expressions;
using Windows.UI.Xaml.Input;
using System.Threading;
using Windows.Phone.UI.Input;
using Windows.Storage.AccessCache;
using Windows.UI;
using MovieMaker.Gui.Controls;
using MovieMaker.Models;
using Windows.ApplicationModel.Resources.Core;
using Ralrevia.Base;
using BlockHandler = MovieMaker.Gui.Controls.BlockHandler;

namespace MovieMaker
{
    public sealed partial class TrimPage : Page
    {
        #region private property
        /// <summary>
        /// Non-null only while GenerateWaveForm awaits the renderer. The back button checks it to
        /// cancel that build instead of leaving the page. It is cleared in GenerateWaveForm's
        /// finally block and in OnNavigatedFrom.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;
        /// <summary>
        /// True from the moment the pointer enters the seek slider until pointer capture is lost.
        /// </summary>
        private bool sliderPressed = false;
        /// <summary>
        /// Preview composition owned by this page. It holds clones of the movie's items, so the
        /// trims zeroed here for playback leave the item being edited unchanged until Accept.
        /// </summary>
        private MediaComposition comp = new MediaComposition();
        /// <summary>
        /// Created at the end of Init. Stopped and unhooked in OnNavigatedFrom.
        /// </summary>
        private DispatcherTimer tmrMovieTracker = null;
        /// <summary>
        /// Where the edited item begins in the full movie. It is added to the player position so
        /// labels show movie time: an item starting at 12 s with the player at 3 s shows 15 s.
        /// </summary>
        private TimeSpan mediaStartTimeInComposition = TimeSpan.Zero;
        /// <summary>
        /// Waveform strip placed in TrackBar by GenerateWaveForm.
        /// </summary>
        private BlockHandler block;
        /// <summary>
        /// Set from the navigation parameter. It picks Trim, Crop or Split behaviour everywhere on
        /// the page, and it decides which control SliderRuler returns.
        /// </summary>
        private ToolBarItemEnum currentToolboxItemType;
        private StatusBar statusBar = StatusBar.GetForCurrentView();
        Random rnd = new Random();
        /// <summary>
        /// Left thumb value, or the split point in Split mode, in milliseconds from the start of
        /// the item's untrimmed media.
        /// </summary>
        private double lastStartValue = 0;
        /// <summary>
        /// Right thumb value in milliseconds. Init does not set it in Split mode.
        /// </summary>
        private double lastEndValue = 0;
        private double mediaPlayerPosition = 0;
        /// <summary>
        /// Tracks whether the player control overlay is shown; GridMediaPlayerControls_Tapped
        /// toggles it. It does not track playback.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Flipped between Uniform and UniformToFill by the two scale buttons.
        /// </summary>
        private Stretch currentStretchMode = Stretch.Uniform;
        private bool skipMediaElementClick = false;
        private bool lastResetted4resume = false;
        /// <summary>
        /// Guards GenerateWaveForm so a second build cannot start while one is running. It is reset
        /// on both success and failure.
        /// </summary>
        private bool busy = false;
        #endregion

        public TrimPage()
        {
            this.InitializeComponent();
        }

        #region Form Events
        /// <summary>
        /// Loaded fires after OnNavigatedTo, so currentToolboxItemType already holds the edit kind
        /// when Init reads it.
        /// </summary>
        private void TrimPage_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        /// Pauses playback while the pointer is over the seek slider. The chosen position is
        /// applied only when pointer capture is lost.
        /// </summary>
        private void SliderRuler2_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (mediaPlayer == null)
                    return;

                sliderPressed = true;

                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                    mediaPlayer.Pause();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderRuler_PointerPressed");
            }
        }

        /// <summary>
        /// SliderRuler2 works in seconds, because MediaOpened sets its Maximum from the duration in
        /// seconds. A value of 2.5 therefore seeks to 2.5 s.
        /// </summary>
        private void SliderRuler2_PointerCaptureLost(object sender, PointerRoutedEventArgs e)
        {

            try
            {
                sliderPressed = false;
                TimeSpan ts = TimeSpan.FromSeconds(SliderRuler2.Value);
                mediaPlayer.Position = ts;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderRuler2_PointerCaptureLost");
            }

        }

        /// <summary>
        /// Hooks the phone back button for the lifetime of the page. A parameter that is not a
        /// ToolBarItemEnum makes the cast throw; the error is shown and the field keeps its default
        /// value.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                Windows.Phone.UI.Input.HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                currentToolboxItemType = (ToolBarItemEnum)e.Parameter;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedTo");
            }
        }
        #endregion

        #region Main methods
        /// <summary>
        /// Builds the preview for whichever item is selected. A clip is used only when the clip bar
        /// is selected; otherwise the current track is used. Init then sets up the slider, starts
        /// the player and starts the tracker timer.
        /// </summary>
        private void Init()
        {
            try
            {
                // With nothing selected, the page stays empty: no composition source and no timer.
                if (App.currentClip == null && App.currentTrack == null)
                    return;

                if (App.IsClipBarSelected && App.currentClip != null)
                {
                    // Only video clips can be edited here. Under a debugger this throws, and the
                    // catch below shows the error; otherwise the page simply stays empty.
                    if (App.currentClip.MediaType() != MediaTypeEnum.Video)
                    {
                        if (Debugger.IsAttached) throw new Exception("Cannot trim image!");
                        return;
                    }
                    mediaStartTimeInComposition = App.currentClip.StartTimeInComposition;
                    //create a composition with a single clip
                    MediaClip clip = App.currentClip.Clone();
                    // With both trims zeroed, the preview plays the whole source file. Player
                    // position in milliseconds then equals slider value, so thumbs can seek
                    // directly.
                    clip.TrimTimeFromStart = TimeSpan.Zero;
                    clip.TrimTimeFromEnd = TimeSpan.Zero;
                    comp.Clips.Add(clip);

                    if (currentToolboxItemType == ToolBarItemEnum.Trim)
                    {//TRIM
                        //load duration ruler
                        SliderRuler.Bounds = RangeSlider.BoundsType.Enclosing;
                        // Trim: the thumbs mark the part that is kept. With a 60000 ms source, a
                        // 5000 ms start trim and a 10000 ms end trim, the thumbs sit at 5000 and
                        // 50000.
                        SliderRuler.Minimum = 0d;
                        SliderRuler.Maximum = App.currentClip.OriginalDuration.TotalMilliseconds;
                        SliderRuler.ValueStart = App.currentClip.TrimTimeFromStart.TotalMilliseconds;
                        SliderRuler.ValueEnd = App.currentClip.OriginalDuration.TotalMilliseconds - App.currentClip.TrimTimeFromEnd.TotalMilliseconds;
                        SliderRuler.Visibility = Visibility.Visible;
                    }
                    else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                    {//CROP
                        //load duration ruler
                        SliderRuler.Bounds = RangeSlider.BoundsType.Inside;
                        // Crop: the range between the thumbs is the part that the timer skips and
                        // that Accept passes to CropClip. It opens at the thirds of the trimmed
                        // length: 30000 ms trimmed gives 10000 and 20000.
                        SliderRuler.Minimum = 0d;
                        SliderRuler.Maximum = App.currentClip.OriginalDuration.TotalMilliseconds;
                        SliderRuler.ValueStart = App.currentClip.TrimmedDuration.TotalMilliseconds / 3;
                        SliderRuler.ValueEnd = 2 * (App.currentClip.TrimmedDuration.TotalMilliseconds / 3);
                        SliderRuler.Visibility = Visibility.Visible;
                    }
                    else if (currentToolboxItemType == ToolBarItemEnum.Split)
                    {//SPLIT
                        SliderRulerSplit.Minimum = 0d;
                        SliderRulerSplit.Maximum = App.currentClip.OriginalDuration.TotalMilliseconds;
                        // If the movie playhead lies inside this clip, the split point starts at
                        // the playhead's offset into the clip: a clip at 10 s with the playhead at
                        // 14.5 s gives 4500. A playhead within 20 ms of the clip start does not
                        // count, so the slider then opens at the middle.
                        if (App.currentPosition > App.currentClip.StartTimeInComposition + TimeSpan.FromMilliseconds(20) && App.currentPosition < App.currentClip.EndTimeInComposition + TimeSpan.FromMilliseconds(20))
                        {
                            SliderRulerSplit.Value = App.currentPosition.TotalMilliseconds - App.currentClip.StartTimeInComposition.TotalMilliseconds;
                        }
                        else
                        {
                            SliderRulerSplit.Value = (SliderRulerSplit.Maximum - SliderRulerSplit.Minimum) / 2;
                        }
                        SliderRulerSplit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Any other kind of edit is rejected; the catch below shows the message.
                        throw new Exception("Unexpected ToolboxItemType: " + currentToolboxItemType.ToString());
                    }

                    // Called without await, so Init carries on while the waveform renders. On a
                    // cache hit the method finishes before returning, because that path has no
                    // await.
                    GenerateWaveForm(App.currentClip.UniqueKey());
                }
                else if (App.currentTrack != null)
                {
                    // Track branch: the preview combines the movie's video under the track with
                    // the track's full audio.
                    AppBarVideoInfo.Label = "track info";
                    mediaStartTimeInComposition = App.currentTrack.StartTimeInComposition();
                    //check if the track reach the movie end ande use this  end as the track end (a movie with no clips yet has no end)
                    if (App.movieMaker.Clips.Count > 0 && App.currentTrack.EndTimeInComposition() > App.movieMaker.Duration)
                        App.currentTrack.TrimTimeFromEnd += (App.currentTrack.EndTimeInComposition() - App.movieMaker.Duration);

                    // The track's start in the movie, clamped at zero, so a track starting before
                    // the movie uses the window from 0.
                    TimeSpan traslazioneAudioNegativa = TimeSpan.Zero;
                    if ((traslazioneAudioNegativa = App.currentTrack.StartTimeInComposition()) < TimeSpan.Zero)
                        traslazioneAudioNegativa = TimeSpan.Zero;

                    // End of the movie window that the untrimmed track would cover if it began at
                    // the clamped start.
                    TimeSpan offsetEnd = traslazioneAudioNegativa + App.currentTrack.OriginalDuration;

                    //Utilizza i MediaClips giusti per la traccia audio selezionata
                    TimeSpan start = traslazioneAudioNegativa;
                    // The video clips overlapping the window [start, end) are taken in timeline
                    // order. A clip qualifies if it spans the start, spans the end, or lies
                    // entirely inside the window. A clip covering the whole window passes the
                    // first test.
                    TimeSpan end = offsetEnd;
                    IEnumerable<MediaClip> clips = App.movieMaker.Clips
                        .OrderBy(x => x.StartTimeInComposition)
                        .Where(x => (
                            ((x.StartTimeInComposition <= start) && (x.EndTimeInComposition > start)) ||
                            ((x.StartTimeInComposition < end) && (x.EndTimeInComposition >= end)) ||
                            (x.StartTimeInComposition >= start && x.EndTimeInComposition <= end)
                        ));

                    // Each overlapping clip is cloned and cut to the window. A clip at 0–20 s with
                    // a 5–15 s window gets 5 s added to each trim.
                    foreach (MediaClip mc in clips)
                    {
                        MediaClip clip = mc.Clone();
                        if (mc.StartTimeInComposition < start)
                        {
                            clip.TrimTimeFromStart += (start - mc.StartTimeInComposition);
                        }

                        if (mc.EndTimeInComposition > end)
                        {
                            clip.TrimTimeFromEnd += (mc.EndTimeInComposition - end);
                        }

                        comp.Clips.Add(clip);
                    }

                    // The track clone starts at zero with no delay or trims, so the preview plays
                    // the whole audio from time zero. Slider milliseconds then match player
                    // position, as in the clip branch.
                    BackgroundAudioTrack bat = App.currentTrack.Clone();

                    bat.Delay = TimeSpan.Zero;
                    bat.TrimTimeFromStart = TimeSpan.Zero;
                    bat.TrimTimeFromEnd = TimeSpan.Zero;

                    comp.BackgroundAudioTracks.Add(bat);
                    // When the video is shorter than the audio, black video pads the composition
                    // to the track length. With 8 s of clips and a 12 s track, 4 s of black is
                    // added.
                    if (comp.Duration < bat.OriginalDuration)
                    {
                        MediaClip mediaClip = MediaClip.CreateFromColor(Colors.Black, bat.OriginalDuration - comp.Duration);
                        comp.Clips.Add(mediaClip);
                    }

                    if (currentToolboxItemType == ToolBarItemEnum.Trim)
                    {//TRIM
                        //load duration ruler
                        SliderRuler.Bounds = RangeSlider.BoundsType.Enclosing;
                        // Same Trim layout as for a clip, taken from the track's original duration
                        // and trims.
                        SliderRuler.Minimum = 0d;
                        SliderRuler.Maximum = App.currentTrack.OriginalDuration.TotalMilliseconds;
                        SliderRuler.ValueStart = App.currentTrack.TrimTimeFromStart.TotalMilliseconds;
                        SliderRuler.ValueEnd = App.currentTrack.OriginalDuration.TotalMilliseconds - App.currentTrack.TrimTimeFromEnd.TotalMilliseconds;
                        SliderRuler.Visibility = Visibility.Visible;
                    }
                    else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                    {//CROP
                        //load duration ruler
                        SliderRuler.Bounds = RangeSlider.BoundsType.Inside;
                        // Same Crop layout as for a clip: the thumbs open at the thirds of the
                        // track's trimmed length.
                        SliderRuler.Minimum = 0d;
                        SliderRuler.Maximum = App.currentTrack.OriginalDuration.TotalMilliseconds;
                        SliderRuler.ValueStart = App.currentTrack.TrimmedDuration.TotalMilliseconds / 3;
                        SliderRuler.ValueEnd = 2 * (App.currentTrack.TrimmedDuration.TotalMilliseconds / 3);
                        SliderRuler.Visibility = Visibility.Visible;
                    }
                    else if (currentToolboxItemType == ToolBarItemEnum.Split)
                    {//SPLIT
                        // For a track, the split slider spans the trimmed duration. The playhead
                        // counts as inside the track between 20 ms after its start and 10 ms after
                        // its end; otherwise the slider opens at the middle.
                        SliderRulerSplit.Minimum = 0d;
                        SliderRulerSplit.Maximum = App.currentTrack.TrimmedDuration.TotalMilliseconds;
                        if (App.currentPosition > App.currentTrack.StartTimeInComposition() + TimeSpan.FromMilliseconds(20) && App.currentPosition < App.currentTrack.EndTimeInComposition() + TimeSpan.FromMilliseconds(10))
                        {
                            SliderRulerSplit.Value = App.currentPosition.TotalMilliseconds - App.currentTrack.StartTimeInComposition().TotalMilliseconds;
                        }
                        else
                        {
                            SliderRulerSplit.Value = (SliderRulerSplit.Maximum - SliderRulerSplit.Minimum) / 2;
                        }
                        SliderRulerSplit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        throw new Exception("Unexpected ToolboxItemType: " + currentToolboxItemType.ToString());
                    }

                    // Waveform results are cached per item key, so reopening the same clip or
                    // track reuses the image.
                    GenerateWaveForm(App.currentTrack.UniqueKey());
                }

                //Show the video
                mediaPlayer.SetMediaStreamSource(comp.GenerateMediaStreamSource(App.movieMaker.GetPreviewEncoder(400, 225, 25)));

                //Zoom in (when thumb range is less then 1/30 of the entire movie)
                if (currentToolboxItemType != ToolBarItemEnum.Split)
                {
                    // When the range is narrower than 1/30 of the full length, the range is
                    // widened by a tenth of that length. With Maximum 60000 and thumbs at
                    // 3000–4000, 60000/1000 = 60 > 30, so the end moves to 10000. If the end
                    // cannot move far enough, the start moves back instead. A zero-width range
                    // divides to infinity and is widened too.
                    if ((SliderRuler.Maximum / (SliderRuler.ValueEnd - SliderRuler.ValueStart)) > 30.0d)
                    {
                        double jump = SliderRuler.Maximum / 10;

                        if (SliderRuler.ValueEnd + jump <= SliderRuler.Maximum)
                        {
                            SliderRuler.ValueEnd += jump;
                        }
                        else
                        {
                            SliderRuler.ValueStart -= jump;
                        }
                    }

                    // The stored values are read back after any widening, so the timer and Accept
                    // use the range shown on screen.
                    lastStartValue = SliderRuler.ValueStart;
                    lastEndValue = SliderRuler.ValueEnd;
                    // Trim shows the kept length. Crop shows what remains after cutting out the
                    // range: 60000 ms with a 20000 ms range shows 40000.
                    if (currentToolboxItemType == ToolBarItemEnum.Trim)
                        TextBlockDuration.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastEndValue - lastStartValue), true);
                    else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                        TextBlockDuration.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(SliderRuler.Maximum - (lastEndValue - lastStartValue)), true);
                    TextBlockTrimStart.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(SliderRuler.ValueStart), true);
                    TextBlockTrimEnd.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastEndValue), true);
                }
                else
                {
                    // Split uses a single value, so the range legend and the end-time panel are
                    // hidden.
                    lastStartValue = SliderRulerSplit.Value;
                    PanelTrimLegend.Visibility = Visibility.Collapsed;
                    StackPanelTrimEnd.Visibility = Visibility.Collapsed;
                    TextBlockTrimStart.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(SliderRulerSplit.Value), true);
                }

                // Playback is checked four times a second, so Trim and Crop bounds are enforced
                // only as precisely as one tick.
                tmrMovieTracker = new DispatcherTimer();
                tmrMovieTracker.Interval = TimeSpan.FromMilliseconds(250);
                tmrMovieTracker.Tick += tmrMovieTracker_Tick;
                tmrMovieTracker.Start();
            }
            catch (Exception ex)
            {
                // On failure the status bar is hidden. Cancellation of an awaited task is not
                // reported.
                if (statusBar != null)
                    statusBar.HideAsync();
                if (ex.GetType() != typeof(TaskCanceledException))
                    App.DisplayMessage(ex, "Init");
            }
        }

        /// <summary>
        /// Unhooks the back button so it does not act on other pages.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            try
            {
                Windows.Phone.UI.Input.HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
                // The tracker only serves this page, so it stops when the page is left.
                if (tmrMovieTracker != null)
                {
                    tmrMovieTracker.Stop();
                    tmrMovieTracker.Tick -= tmrMovieTracker_Tick;
                }
                // Dropping the source makes a later back press take the Cancel path. It does not
                // cancel a build that is still running.
                m_cancellationTokenSource = null;
                // Cleared on every exit, so the next edit treats its item as already in the movie
                // unless someone sets the flag again.
                App.JustAddedMedia = false;
                base.OnNavigatedFrom(e);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The range slider for the current mode. It returns null in Split mode, so every use here
        /// is guarded by a Split check first.
        /// </summary>
        private RangeSlider SliderRuler
        {
            get
            {
                if (currentToolboxItemType == ToolBarItemEnum.Trim)
                    return SliderRulerTrim;
                else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                    return SliderRulerCrop;
                else
                    return null;
            }
        }

        /// <summary>
        /// Keeps playback inside the kept range in Trim mode. In Crop mode it jumps over the range
        /// being cut.
        /// </summary>
        private void tmrMovieTracker_Tick(object sender, object e)
        {
            try
            {
                // Ignores a tick that was already queued when the timer was stopped.
                if (tmrMovieTracker == null || !tmrMovieTracker.IsEnabled)
                    return;

                TimeSpan startTime = mediaPlayer.Position;
                TimeSpan trimStartPosition = TimeSpan.FromMilliseconds(lastStartValue);
                TimeSpan trimEndPosition = TimeSpan.FromMilliseconds(lastEndValue);

                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    // Shows the movie time: item start plus player position.
                    TextBlockPosition.Text = Utils.FormatTime(mediaStartTimeInComposition + mediaPlayer.Position, true);

                    if (currentToolboxItemType == ToolBarItemEnum.Trim)
                    {
                        // Trim: before the range, playback jumps to the start; at or past the end,
                        // it pauses at the end. With a 5000–50000 range and the player at 51 s,
                        // playback pauses at 50 s.
                        if (startTime < trimStartPosition)
                        {
                            mediaPlayer.Position = trimStartPosition;
                            startTime = trimStartPosition;
                        }
                        else if (startTime >= trimEndPosition)
                        {
                            mediaPlayer.Pause();
                            mediaPlayer.Position = trimEndPosition;
                        }
                    }
                    else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                    {
                        // Crop: inside the cut range, playback jumps to the range end. With
                        // 10000–20000 and the player at 12 s, it continues from 20 s. If the range
                        // reaches the media end, no jump is made.
                        if (startTime >= trimStartPosition && startTime < trimEndPosition)
                            if (trimEndPosition < mediaPlayer.NaturalDuration.TimeSpan)
                            {
                                mediaPlayer.Position = trimEndPosition;
                                startTime = trimStartPosition;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "tmrMovieTracker_Tick");
            }
        }

        /// <summary>
        /// Shared by real slider events and by direct calls that pass a null e (frame steps, typed
        /// time). It pauses playback, stores both thumbs and refreshes every time label.
        /// </summary>
        private void SliderRuler_ValueChanged(object sender, RangeSlider.RangeDoubleValueChangedEventArgs e)
        {
            try
            {
                mediaPlayer.Pause();

                lastStartValue = SliderRuler.ValueStart;
                lastEndValue = SliderRuler.ValueEnd;

                TextBlockTrimStart.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastStartValue), true);
                TextBlockTrimEnd.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastEndValue), true);
                TextBlockDuration.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastEndValue - lastStartValue), true);
                TextBlockPosition.Text = Utils.FormatTime(mediaStartTimeInComposition + mediaPlayer.Position, true);

                // Any thumb change closes the typed-time panel and brings back the frame-step
                // buttons.
                if (StackPanelCustomTime.Visibility == Visibility.Visible)
                {
                    StackPanelCustomTime.Visibility = Visibility.Collapsed;
                    PanelPrevNextFrame.Visibility = Visibility.Visible;
                }

                // A null e means the caller sets the player position itself. For a slider event,
                // the player seeks to the thumb marked as selected.
                if (e != null)
                {
                    if (e.OldValueStart != e.NewValueStart)
                    {
                        mediaPlayerPosition = e.NewValueStart;
                    }
                    else if (e.OldValueEnd != e.NewValueEnd)
                    {
                        mediaPlayerPosition = e.NewValueEnd;
                    }

                    if (SliderRuler.IsLeftThumbSelected)
                    {
                        mediaPlayer.Position = TimeSpan.FromMilliseconds(e.NewValueStart);
                    }
                    else
                    {
                        mediaPlayer.Position = TimeSpan.FromMilliseconds(e.NewValueEnd);
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderRuler_ValueChanged");
            }
        }

        /// <summary>
        /// Split counterpart of SliderRuler_ValueChanged. A null e comes from a direct call that
        /// seeks the player itself.
        /// </summary>
        private void SliderRulerSplit_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            try
            {
                mediaPlayer.Pause();

                lastStartValue = SliderRulerSplit.Value;

                TextBlockTrimStart.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastStartValue), true);
                TextBlockTrimEnd.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastEndValue), true);

                if (StackPanelCustomTime.Visibility == Visibility.Visible)
                {
                    StackPanelCustomTime.Visibility = Visibility.Collapsed;
                    PanelPrevNextFrame.Visibility = Visibility.Visible;
                }

                if (e != null && e.OldValue != e.NewValue)
                {
                    mediaPlayer.Position = TimeSpan.FromMilliseconds(e.NewValue);
                }
                // The duration label shows the split point in movie time: an item at 12 s split at
                // 3500 ms shows 15.5 s.
                TextBlockDuration.Text = Utils.FormatTime(TimeSpan.FromMilliseconds(lastStartValue + mediaStartTimeInComposition.TotalMilliseconds), true);
                TextBlockPosition.Text = Utils.FormatTime(mediaStartTimeInComposition + mediaPlayer.Position, true);

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderRulerSplit_ValueChanged");
            }
        }

        /// <summary>
        /// While the typed-time panel is open, Cancel only closes it. Otherwise the page is left.
        /// </summary>
        private async void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StorageFile file = null;
                if (StackPanelCustomTime.Visibility == Visibility.Visible)
                {
                    StackPanelCustomTime.Visibility = Visibility.Collapsed;
                    PanelPrevNextFrame.Visibility = Visibility.Visible;
                }
                else
                {
                    if (App.JustAddedMedia)
                    {
                        // Just-added media joins the movie only on Accept; the movie is reopened as
                        // its last snapshot holds it, which brings back an item removed to be
                        // replaced. A track's file is deleted only if the app made it in its own folder
                        // (a recording, a download, a library copy); a picked file is the user's own.
                        if (!App.IsClipBarSelected && App.currentTrack != null && App.currentTrack.FilePath().StartsWith(App.movieMaker.TemporaryFolder.Path))
                            file = await StorageFile.GetFileFromPathAsync(App.currentTrack.FilePath());
                        if (file != null)
                            await file.DeleteAsync();
                        await App.movieMaker.OpenUndo(App.movieMaker.CurrentUndoLevel);
                    }

                    // Leaving the page runs OnNavigatedFrom, which stops the timer and clears
                    // JustAddedMedia.
                    await App.SecureNavigate(typeof(MainPage), null);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonCancel_Click");
            }
        }

        /// <summary>
        /// Shows or hides the player control overlay. An empty movie keeps it hidden. A first tap
        /// shows it, and a later tap hides it only when it lands on the grid itself. Taps on its
        /// buttons, or on any element whose exact type is not Grid, leave it shown.
        /// </summary>
        private void GridMediaPlayerControls_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (App.movieMaker.IsEmpty)
            {
                VisualStateManager.GoToState(this, MainPage.GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                return;
            }

            if (!isPlaying)
            {
                isPlaying = true;
                VisualStateManager.GoToState(this, MainPage.GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
                return;
            }

            string currentType = e.OriginalSource.GetType().FullName;
            if (currentType == typeof(Grid).FullName)
            {//Tap Detected on the border
                Grid target = (Grid)e.OriginalSource;
                if (target.Name == "GridMediaPlayerControls")
                {
                    VisualStateManager.GoToState(this, MainPage.GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                    isPlaying = false;
                }
            }

        }

        /// <summary>
        /// Toggles between fitting and filling. The visible button swaps with the other one.
        /// Marking the tap handled stops it bubbling up to the overlay grid.
        /// </summary>
        private void ButtonScaleUniformToFit_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                ButtonScaleUniformToFit.Visibility = Visibility.Collapsed;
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
                e.Handled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonScaleUniformToFit_Tapped");
            }
        }

        /// <summary>
        /// Same toggle as the fit button, with the visibility swap reversed.
        /// </summary>
        private void ButtonScaleRestore_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                ButtonScaleUniformToFit.Visibility = Visibility.Visible;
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
        /// Switches the player to full window with its own transport controls and hides the app
        /// bar.
        /// </summary>
        private void ButtonFullscreen_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                this.BottomAppBar.Visibility = Visibility.Collapsed;
                mediaPlayer.IsFullWindow = true;
                mediaPlayer.AreTransportControlsEnabled = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonFullscreen_Tapped");
            }
        }

        /// <summary>
        /// Pauses only when playing at normal rate. Any other state, including playing at another
        /// rate, calls Play.
        /// </summary>
        private void ButtonPlayPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mediaPlayer.CurrentState == MediaElementState.Playing && mediaPlayer.PlaybackRate == 1)
                {
                    mediaPlayer.Pause();
                }
                else
                {
                    mediaPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPlayPause_Click");
            }
        }

        /// <summary>
        /// Sets the button icon from the player state. Opening, buffering and other unlisted states
        /// leave it as it is.
        /// </summary>
        private void UpdateMediaState()
        {
            switch (mediaPlayer.CurrentState)
            {
                case MediaElementState.Playing:
                    if (mediaPlayer.CurrentState == MediaElementState.Playing)
                    {
                        ButtonPlayPause.Icon = new SymbolIcon(Symbol.Pause);
                    }
                
                    ButtonPlayPause.Content = "\uE103";
                    break;
                case MediaElementState.Closed:
                case MediaElementState.Paused:
                case MediaElementState.Stopped:
                    ButtonPlayPause.Icon = new SymbolIcon(Symbol.Play);
                    break;
            }
        }



        /// <summary>
        /// While the typed-time panel is open, Accept applies the typed time to the selected thumb
        /// or to the split point. Otherwise it commits the edit to the movie.
        /// </summary>
        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (StackPanelCustomTime.Visibility == Visibility.Visible)
                {
                    double minute = 0d;
                    double seconds = 0d;
                    double milliseconds = 0d;

                    Double.TryParse(TextBlockMinute.Text, out minute);
                    Double.TryParse(TextBlockSeconds.Text, out seconds);
                    Double.TryParse(TextBlockMilliseconds.Text, out milliseconds);

                    // Fields that fail to parse count as 0, and fractions are dropped by the int
                    // casts. Overflowing fields carry over: 1 min, 90 s, 250 ms gives 150250 ms.
                    TimeSpan completeInterval = new TimeSpan(0, 0, (int)minute, (int)seconds, (int)milliseconds);

                    // Check
                    milliseconds = completeInterval.TotalMilliseconds;
                    // The typed time is clamped to the slider range: with Maximum 60000, a typed
                    // 65250 becomes 60000, and a negative time becomes 0.
                    double maxValue = 0d;
                    if (currentToolboxItemType != ToolBarItemEnum.Split)
                    {
                        maxValue = SliderRuler.Maximum;
                    }
                    else
                    {
                        maxValue = SliderRulerSplit.Maximum;
                    }

                    if (completeInterval.TotalMilliseconds > maxValue)
                    {
                        milliseconds = maxValue;
                    }
                    else if (completeInterval < TimeSpan.Zero)
                    {
                        milliseconds = 0;
                    }

                    if (currentToolboxItemType != ToolBarItemEnum.Split)
                    {
                        // The left thumb cannot pass the right one, and the right cannot pass the
                        // left. A start typed beyond ValueEnd lands on ValueEnd.
                        if (SliderRuler.IsLeftThumbSelected)
                        {
                            if (completeInterval.TotalMilliseconds > SliderRuler.ValueEnd)
                            {
                                milliseconds = SliderRuler.ValueEnd;
                            }

                            SliderRuler.ValueStart = milliseconds;
                        }
                        else
                        {
                            if (completeInterval.TotalMilliseconds < SliderRuler.ValueStart)
                            {
                                milliseconds = SliderRuler.ValueStart;
                            }

                            SliderRuler.ValueEnd = milliseconds;
                        }

                        // A null event refreshes the stored values and labels without seeking. The
                        // seek happens a few lines below.
                        SliderRuler_ValueChanged(this, null);
                    }
                    else
                    {
                        SliderRulerSplit.Value = milliseconds;

                        SliderRulerSplit_ValueChanged(this, null);
                    }

                    mediaPlayer.Position = completeInterval;
                    StackPanelCustomTime.Visibility = Visibility.Collapsed;
                    PanelPrevNextFrame.Visibility = Visibility.Visible;
                }
                else
                {
                    // Commit mode. A clip is used when the clip bar is selected; otherwise the
                    // track is used.
                    if (App.IsClipBarSelected && App.currentClip != null)
                    {
                        if (currentToolboxItemType == ToolBarItemEnum.Trim)
                        {
                            // A kept range of 33 ms or less counts as deleting the clip. Refusing
                            // the prompt keeps the page open. A just-added clip is not in the
                            // movie yet, so there is nothing to remove.
                            if (Math.Abs(lastStartValue - lastEndValue) <= 33)
                            {
                                var result = await App.OkCancelDialog("Delete clip ?", "", "ok", "cancel");

                                if (result == ContentDialogResult.Primary)
                                {
                                    if (!App.JustAddedMedia)
                                        App.movieMaker.Clips.Remove(App.currentClip);
                                }
                                else
                                    return;
                            }
                            else
                            {
                                // Trims shorter than 33 ms snap to zero. A 60000 ms clip with the
                                // end thumb at 59980 gets no end trim.
                                double tsStartVal = lastStartValue;
                                if (tsStartVal < 33)
                                    tsStartVal = 0;

                                double tsEndVal = App.currentClip.OriginalDuration.TotalMilliseconds - lastEndValue;
                                if (tsEndVal < 33)
                                    tsEndVal = 0;

                                // A trim is rewritten only when it moves by more than 33 ms. A
                                // start trim of 5000 with the thumb at 5020 stays at 5000.
                                double differenceStart = App.currentClip.TrimTimeFromStart.TotalMilliseconds - tsStartVal;
                                double differenceEnd = App.currentClip.TrimTimeFromEnd.TotalMilliseconds - tsEndVal;

                                if (Math.Abs(differenceStart) > 33)
                                    App.currentClip.TrimTimeFromStart = TimeSpan.FromMilliseconds(tsStartVal);

                                if (Math.Abs(differenceEnd) > 33)
                                    App.currentClip.TrimTimeFromEnd = TimeSpan.FromMilliseconds(tsEndVal);

                                // A just-added clip joins the movie at the playhead only now, with
                                // its trims already set.
                                if (App.JustAddedMedia)
                                    App.movieMaker.AddClip(App.currentClip, App.currentPosition, MediaTypeEnum.Video, true, 33);
                            }
                        }
                        else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                        {
                            // A cut range within 33 ms of the whole clip counts as deleting it:
                            // for 60000 ms, any range of 59967 ms or more.
                            if (Math.Abs(lastEndValue - lastStartValue) >= App.currentClip.OriginalDuration.TotalMilliseconds - 33)
                            {
                                ContentDialogResult result = await App.OkCancelDialog("Delete clip ?", "", "ok", "cancel");

                                if (result == ContentDialogResult.Primary)
                                {
                                    App.movieMaker.Clips.Remove(App.currentClip);
                                }
                                else
                                    return;
                            }
                            else
                            {
                                // CropClip receives the range start and its length. The playhead
                                // then moves to the clip's new end.
                                App.movieMaker.CropClip(App.currentClip, TimeSpan.FromMilliseconds(lastStartValue), TimeSpan.FromMilliseconds(lastEndValue - lastStartValue), true);
                                App.currentPosition = App.currentClip.EndTimeInComposition;
                            }
                        }
                        else if (currentToolboxItemType == ToolBarItemEnum.Split && SliderRulerSplit.Value > 0 && SliderRulerSplit.Value < SliderRulerSplit.Maximum)
                        {
                            App.movieMaker.SplitClip(App.currentClip, TimeSpan.FromMilliseconds(SliderRulerSplit.Value), true);
                            // The playhead lands on the split point in movie time.
                            App.currentPosition = App.currentClip.StartTimeInComposition + TimeSpan.FromMilliseconds(SliderRulerSplit.Value);
                        }
                    }
                    else if (App.currentTrack != null)
                    {
                        if (currentToolboxItemType == ToolBarItemEnum.Trim)
                        {
                            // Same deletion rule as for clips. A just-added track is not in the
                            // movie yet, so nothing is removed.
                            if (Math.Abs(lastStartValue - lastEndValue) <= 33)
                            {
                                var result = await App.OkCancelDialog("Delete track ?", "", "ok", "cancel");

                                if (result == ContentDialogResult.Primary)
                                {
                                    if (!App.JustAddedMedia)
                                        App.movieMaker.BackgroundAudioTracks.Remove(App.currentTrack);
                                }
                                else
                                    return;
                            }
                            else
                            {
                                // Same 33 ms snapping and change threshold as for clips, applied
                                // to the track's trims.
                                double tsStartVal = lastStartValue;
                                if (tsStartVal < 33)
                                    tsStartVal = 0;

                                double tsEndVal = App.currentTrack.OriginalDuration.TotalMilliseconds - lastEndValue;
                                if (tsEndVal < 33)
                                    tsEndVal = 0;

                                double differenceStart = App.currentTrack.TrimTimeFromStart.TotalMilliseconds - tsStartVal;
                                double differenceEnd = App.currentTrack.TrimTimeFromEnd.TotalMilliseconds - tsEndVal;

                                if (Math.Abs(differenceStart) > 33)
                                    App.currentTrack.TrimTimeFromStart = TimeSpan.FromMilliseconds(tsStartVal);

                                if (Math.Abs(differenceEnd) > 33)
                                    App.currentTrack.TrimTimeFromEnd = TimeSpan.FromMilliseconds(tsEndVal);

                                // A just-added track joins the movie at the playhead only now. The
                                // call is awaited, so AddUndo below sees it.
                                if (App.JustAddedMedia)
                                    await App.movieMaker.AddTrack(App.currentTrack, App.currentPosition, true, 100);
                            }
                        }
                        else if (currentToolboxItemType == ToolBarItemEnum.Crop)
                        {
                            // A cut range within 33 ms of the whole track counts as deleting it.
                            if (Math.Abs(lastEndValue - lastStartValue) >= App.currentTrack.OriginalDuration.TotalMilliseconds - 33)
                            {
                                ContentDialogResult result = await App.OkCancelDialog("Delete track ?", "", "ok", "cancel");

                                if (result == ContentDialogResult.Primary)
                                {
                                    App.movieMaker.BackgroundAudioTracks.Remove(App.currentTrack);
                                }
                                else
                                    return;
                            }
                            else
                            {
                                // Awaited, unlike CropClip, so the track's end time read next
                                // reflects the crop.
                                await App.movieMaker.CropTrack(App.currentTrack, TimeSpan.FromMilliseconds(lastStartValue), TimeSpan.FromMilliseconds(lastEndValue - lastStartValue), true);

                                App.currentPosition = App.currentTrack.EndTimeInComposition();

                            }
                        }
                        else if (currentToolboxItemType == ToolBarItemEnum.Split && SliderRulerSplit.Value > 0 && SliderRulerSplit.Value < SliderRulerSplit.Maximum)
                        {
                            // The playhead lands on the split point: the track start plus the
                            // slider value.
                            App.movieMaker.SplitTrack(App.currentTrack, TimeSpan.FromMilliseconds(SliderRulerSplit.Value), true);
                            App.currentPosition = App.currentTrack.StartTimeInComposition() + TimeSpan.FromMilliseconds(SliderRulerSplit.Value);
                        }
                    }
                    else
                    {
                        // With no clip or track selected, nothing is recorded and the page stays
                        // open.
                        return;
                    }

                    // Fine
                    await App.movieMaker.AddUndo();

                    await App.SecureNavigate(typeof(MainPage), null);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonAccept_Click");
            }
        }

        /// <summary>
        /// The back press is always marked handled, so the app is not closed. During a waveform
        /// build it requests cancellation after one second and stays on the page. Otherwise it
        /// behaves like Cancel, closing the typed-time panel first if that panel is open.
        /// </summary>
        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {

            try
            {
                e.Handled = true;
                if (m_cancellationTokenSource != null)
                {
                    statusBar.ProgressIndicator.Text = "Aborting...";
                    m_cancellationTokenSource.CancelAfter(1000);
                }
                else
                    this.AppBarButtonCancel_Click(sender, null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        /// <summary>
        /// Opens the typed-time panel filled from the start value and makes the left thumb the one
        /// that Accept moves. Only the Minutes component is shown, so whole hours are dropped:
        /// 3725500 ms fills 2, 5, 500.
        /// </summary>
        private void TextBlockTrimStart_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                TimeSpan tsPrev = TimeSpan.FromMilliseconds(lastStartValue);
                TextBlockMinute.Text = tsPrev.Minutes.ToString();
                TextBlockSeconds.Text = tsPrev.Seconds.ToString();
                TextBlockMilliseconds.Text = tsPrev.Milliseconds.ToString();
                StackPanelCustomTime.Visibility = Visibility.Visible;
                PanelPrevNextFrame.Visibility = Visibility.Collapsed;

                if (currentToolboxItemType != ToolBarItemEnum.Split)
                {
                    SliderRuler.IsLeftThumbSelected = true;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "TextBlockTrimStart_Tapped");
            }
        }

        /// <summary>
        /// Same as the start label, for the end value, and it selects the right thumb.
        /// </summary>
        private void TextBlockTrimEnd_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                TimeSpan tsPrev = TimeSpan.FromMilliseconds(lastEndValue);
                TextBlockMinute.Text = tsPrev.Minutes.ToString();
                TextBlockSeconds.Text = tsPrev.Seconds.ToString();
                TextBlockMilliseconds.Text = tsPrev.Milliseconds.ToString();
                StackPanelCustomTime.Visibility = Visibility.Visible;
                PanelPrevNextFrame.Visibility = Visibility.Collapsed;

                if (currentToolboxItemType != ToolBarItemEnum.Split)
                {
                    SliderRuler.IsLeftThumbSelected = false;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "TextBlockTrimEnd_Tapped");
            }
        }

        /// <summary>
        /// Refreshes the play button on every state change. On Play, the typed-time panel closes.
        /// In Trim mode, playback that starts at or past the end restarts from the range start, so
        /// Play after the timer's pause at the end replays the range.
        /// </summary>
        private void mediaPlayer_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateMediaState();

                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    if (StackPanelCustomTime.Visibility == Visibility.Visible)
                    {
                        StackPanelCustomTime.Visibility = Visibility.Collapsed;
                        PanelPrevNextFrame.Visibility = Visibility.Visible;
                    }

                    if (currentToolboxItemType == ToolBarItemEnum.Trim && mediaPlayer.Position >= TimeSpan.FromMilliseconds(SliderRuler.ValueEnd) && currentToolboxItemType == ToolBarItemEnum.Trim)
                    {
                        mediaPlayer.Position = TimeSpan.FromMilliseconds(SliderRuler.ValueStart);
                    }
                }
                else
                {
                    // Any state other than Playing hides the status bar.
                    App.HideStatusBar();
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "mediaPlayer_CurrentStateChanged");
            }

        }

        private void mediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Seek slider steps are 1/100 of the length, but never shorter than the duration
                // GetFrameDuration gives. A 120 s preview steps by 1.2 s; a 2 s preview with a
                // 0.04 s result steps by 0.04 s.
                double minimalStep = App.movieMaker.GetFrameDuration(TimeSpan.Zero).TotalSeconds;
                SliderRuler2.Maximum = mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                double stepFrequency = SliderRuler2.Maximum / 100;
                if (stepFrequency < minimalStep)
                    stepFrequency = minimalStep;

                SliderRuler2.StepFrequency = stepFrequency;

                // The player opens on the range start in Trim mode and on the split point in Split
                // mode. Crop leaves it at the beginning.
                if (currentToolboxItemType == ToolBarItemEnum.Trim)
                    mediaPlayer.Position = TimeSpan.FromMilliseconds(SliderRuler.ValueStart);
                else if (currentToolboxItemType == ToolBarItemEnum.Split)
                    mediaPlayer.Position = TimeSpan.FromMilliseconds(SliderRulerSplit.Value);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "mediaPlayer_MediaOpened");
            }
        }

        /// <summary>
        /// Moves the selected thumb, or the split point, back by the step GetFrameDuration gives
        /// for the current position. The start stops at Minimum, the end at the start, and the
        /// split point at 0. Labels then refresh through the null-event path and the player seeks
        /// to the new value. An error is shown and then rethrown.
        /// </summary>
        private void ButtonPrevFrame_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double minimalStep = App.movieMaker.GetFrameDuration(mediaPlayer.Position).TotalMilliseconds;

                double val = 0;
                if (currentToolboxItemType != ToolBarItemEnum.Split)
                {
                    if (SliderRuler.IsLeftThumbSelected)
                    {
                        val = SliderRuler.ValueStart - minimalStep;
                        if (val <= SliderRuler.Minimum)
                            val = SliderRuler.Minimum;
                        SliderRuler.ValueStart = val;
                    }
                    else
                    {
                        val = SliderRuler.ValueEnd - minimalStep;
                        if (val <= SliderRuler.ValueStart)
                            val = SliderRuler.ValueStart;
                        SliderRuler.ValueEnd = val;
                    }
                }
                else
                {
                    val = SliderRulerSplit.Value - minimalStep;
                    if (val <= 0)
                        val = 0;
                    SliderRulerSplit.Value = val;
                }
                if (currentToolboxItemType != ToolBarItemEnum.Split)
                    SliderRuler_ValueChanged(this, null);
                else
                    SliderRulerSplit_ValueChanged(this, null);
                mediaPlayer.Position = TimeSpan.FromMilliseconds(val);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPrevFrame_Click");
                throw;
            }

        }

        /// <summary>
        /// Forward counterpart of the previous-frame step. The start stops at the end, the end at
        /// Maximum, and the split point at the split Maximum. Errors are shown and rethrown here as
        /// well.
        /// </summary>
        private void ButtonNextFrame_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double minimalStep = App.movieMaker.GetFrameDuration(mediaPlayer.Position).TotalMilliseconds;

                double val = 0;
                if (currentToolboxItemType != ToolBarItemEnum.Split)
                {
                    if (SliderRuler.IsLeftThumbSelected)
                    {
                        val = SliderRuler.ValueStart + minimalStep;
                        if (val >= SliderRuler.ValueEnd)
                            val = SliderRuler.ValueEnd;
                        SliderRuler.ValueStart = val;
                    }
                    else
                    {
                        val = SliderRuler.ValueEnd + minimalStep;
                        if (val > SliderRuler.Maximum)
                            val = SliderRuler.Maximum;
                        SliderRuler.ValueEnd = val;
                    }
                }
                else
                {
                    val = SliderRulerSplit.Value + minimalStep;
                    if (val >= SliderRulerSplit.Maximum)
                        val = SliderRulerSplit.Maximum;
                    SliderRulerSplit.Value = val;
                }

                if (currentToolboxItemType != ToolBarItemEnum.Split)
                    SliderRuler_ValueChanged(this, null);
                else
                    SliderRulerSplit_ValueChanged(this, null);
                mediaPlayer.Position = TimeSpan.FromMilliseconds(val);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonNextFrame_Click");
                throw;
            }
        }

        /// <summary>
        /// Shows file details for the selected clip or track in a dialog. A file that cannot be
        /// opened ends in the catch, which shows the error.
        /// </summary>
        private async void AppBarVideoInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string message = string.Empty;
                if (App.IsClipBarSelected && App.currentClip != null)
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(App.currentClip.FilePath());
                    if (file != null)
                        message = await Utils.GetVideoInfos(file);
                    else
                        return;
                }
                else if (App.currentTrack != null)
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(App.currentTrack.FilePath());
                    if (file != null)
                        message = await Utils.GetAudioInfos(file);
                    else
                        return;
                }
                await App.DisplayMessage(message, "File Info", "ok");
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarVideoInfo_Click");
            }
        }

        /// <summary>
        /// Does nothing; Rectangle_Tapped forwards here.
        /// </summary>
        private void Block_Tapped(object sender, TappedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Builds or reuses the waveform image for the item key. A fresh block is placed in
        /// TrackBar at once. On a cache miss, a renderer fed by the preview composition draws the
        /// image into the block through a binding, and the result is cached under the key.
        /// </summary>
        private async Task GenerateWaveForm(string waveformKey)
        {
            try
            {
                // A call made while another build runs returns at once and draws nothing.
                if (!busy)
                {
                    busy = true;
                }
                else
                {
                    return;
                }

                block = new BlockHandler();

                block.ClipType = MediaTypeEnum.Track;
                // The block takes TrackBar's width as it is at the time of the call.
                block.Width = this.TrackBar.ActualWidth;
                this.TrackBar.Children.Add(block);

                // A cached image is reused, so no renderer or cancellation source is created.
                if (App.waveformImages.ContainsKey(waveformKey))
                {
                    block.Waveform = App.waveformImages[waveformKey];
                }
                else
                {

                    WaveformRenderer waveformRenderer;

                    double maxSeconds = 50;
                    int pixelsPerSecond = (int)(maxSeconds / comp.Duration.TotalSeconds);
                    if (pixelsPerSecond < 1) pixelsPerSecond = 1;

                    // RMS rendering at a fixed 10 pixels per second, white on a transparent
                    // background.
                    WaveformRendererOptions renderOptions = new WaveformRendererOptions
                    {
                        ChannelHeight = 38,
                        PixelsPerSecond = 10,
                        RenderMode = WaveformRenderMode.RMS,
                        ForegroundColor = Colors.White,
                        BackgroudColor = Colors.Transparent
                    };

                    waveformRenderer = renderOptions.CreateRenderer();

                    // Bind the renderer's ImageSource to the block's waveform.
                    Binding binding = new Binding();
                    binding.Path = new PropertyPath("ImageSource");
                    binding.Source = waveformRenderer;
                    block.SetBinding(BlockHandler.WaveformProperty, binding);

                    // The source is created just before the long await, so the back button can
                    // cancel the render. A cancelled render ends the await with a
                    // TaskCanceledException, which the catch does not report.
                    m_cancellationTokenSource = new CancellationTokenSource();
                    await waveformRenderer.SetSourceAsync(comp.GeneratePreviewMediaStreamSource(400, 225)).AsTask(m_cancellationTokenSource.Token);

                    // The image is cached only if the key is still absent when rendering
                    // completes.
                    if (!App.waveformImages.ContainsKey(waveformKey))
                        App.waveformImages.Add(waveformKey, waveformRenderer.ImageSource);
                }

                // Clears TrackBar and re-adds the block, so TrackBar ends up holding just this one
                // block.
                block.ShowProgress(false);
                this.TrackBar.Children.Clear();
                this.TrackBar.Children.Add(block);
                busy = false;
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(TaskCanceledException))
                    App.DisplayMessage(ex, "GenerateWaveForm");
                // Reset on failure as well, so a later build can start.
                busy = false;
            }
            finally
            {
                // Cleared on every exit, so the back button goes back to acting as Cancel.
                m_cancellationTokenSource = null;
            }
        }
        #endregion

        /// <summary>
        /// Forwards to Block_Tapped, which does nothing.
        /// </summary>
        private void Rectangle_Tapped(object sender, TappedRoutedEventArgs e)
        {
            Block_Tapped(sender, e);
        }

    }
}
