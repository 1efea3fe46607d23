using MovieMaker.Gui.Controls;
using MovieMaker.Microphone;
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

namespace MovieMaker
{
    /// <summary>
    /// The editor state that the other MainPage pieces share, and the clip and track bars of the
    /// timeline.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        #region Timeline and playback

        /// <summary>
        /// The active tool; the Accept and Cancel buttons act on it.
        /// </summary>
        ToolBarItemEnum currentToolboxItem = ToolBarItemEnum._Undefined;

        /// <summary>
        /// The toolbox shows a category (transitions or audio fade) in place of the main tools.
        /// </summary>
        bool ToolBoxcategoryOpened;

        /// <summary>
        /// Moves the slider during playback; created by UpdateSliderRuler(MovieMakerEngine).
        /// </summary>
        DispatcherTimer tmrMovieTracker;

        bool skipSliderRuler_ValueChanged;
        bool sliderPressed;

        int playClickCounter;
        bool resumeAfterStreamReset;
        bool skipMediaElementClick;

        SystemMediaTransportControls systemControls;
        bool displayRequestRequested;

        /// <summary>
        /// The player controls are shown.
        /// </summary>
        bool isPlaying;

        bool recoveryUndoDone;

        BitmapImage arrowLeft;
        BitmapImage arrowRight;

        #endregion

        #region Project, undo and clipboard

        /// <summary>
        /// The undo level when a transition category was opened; Cancel goes back to it.
        /// </summary>
        int undoLevelBeforeEnteringTR;

        /// <summary>
        /// The project was saved since the last edit.
        /// </summary>
        bool justSaved;

        MediaClip curClipCopied;
        BackgroundAudioTrack curTrackCopied;

        #endregion

        #region Transitions

        MediaClip transitionClip1;
        MediaClip transitionClip2;
        ImageStream clip1StaticFrame;
        ImageStream clip2StaticFrame;
        List<ImageStream> clip1Frames;
        List<ImageStream> clip2Frames;
        int duration_ms;

        /// <summary>
        /// The sampler is busy; Back and Cancel only abort it.
        /// </summary>
        bool samplerIsElaborating;

        /// <summary>
        /// Tells Sampler_Completed where the sampled video goes.
        /// </summary>
        MovieMaker.Sampler.SampleTypes lastSampleType;

        #endregion

        #region Titles, images, audio, recording, encoding

        AddTitleColorPickerType titleColorPickerSelected;
        int tapCounter;

        LumiaFilters currentFilter = LumiaFilters.None;
        StorageFile currentImageFile;
        bool busy;

        double curOriginalVolume;
        bool skipSliderVolume_ValueChanged;

        AudioRecorder mic;

        /// <summary>
        /// The running render of MergeAllVideoClips; Cancel and Back cancel it.
        /// </summary>
        IAsyncOperationWithProgress<TranscodeFailureReason, double> renderOperation;

        bool flagIGUpload;

        string selectedFileName;
        AudioEncodingQuality selectedEncodingQuality;
        MediaTrimmingPreference selectedTrimmingPreferences;
        bool filePickerStops;

        #endregion

        #region Clip and track bars

        /// <summary>
        /// Pixels per millisecond of movie on the clip and track bars, which span the bar width.
        /// </summary>
        private double GetTimelineScale(FrameworkElement bar)
        {
            double width = bar.ActualWidth > 0 ? bar.ActualWidth : this.ActualWidth;
            if (movieMaker.Duration.TotalMilliseconds <= 0)
                return 0;
            return width / movieMaker.Duration.TotalMilliseconds;
        }

        /// <summary>
        /// Rebuilds the clip bar: one block per clip, in composition index order, each as wide as
        /// its part of the movie. With selected set, the block of the clip at the position is
        /// marked selected and current.
        /// </summary>
        private void UpdateClipBar(TimeSpan position, bool selected)
        {
            try
            {
                ClipBar.Children.Clear();
                if (movieMaker.IsEmpty || movieMaker.IsAudioOnly)
                    return;

                double scale = GetTimelineScale(ClipBar);
                MediaClip clipAtPosition = GetCurrentClip(position);

                foreach (var clip in movieMaker.Clips.OrderBy(x => x.IndexInComposition()))
                {
                    var block = new BlockHandler();
                    var type = clip.MediaSubType() == MediaTypeEnum.Title ? MediaTypeEnum.Title : clip.MediaType();
                    // A clip without a stored type is still a clip, not a track.
                    block.ClipType = type == MediaTypeEnum.Undefined ? MediaTypeEnum.Video : type;
                    block.Tag = clip.IndexInComposition();
                    block.Width = clip.TrimmedDuration.TotalMilliseconds * scale;
                    block.IsSelected = selected && clip == clipAtPosition;
                    block.IsCurrent = block.IsSelected;
                    block.Tapped += BlockHandler_Tapped;
                    ClipBar.Children.Add(block);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateClipBar");
            }
        }

        /// <summary>
        /// Rebuilds the track bar: one block per background track, in composition index order,
        /// placed at its start time and cut at the end of the movie. With selected set, the block
        /// of the track at the position is marked selected and current.
        /// </summary>
        private void UpdateTrackBar(TimeSpan position, bool selected)
        {
            try
            {
                TrackBar.Children.Clear();
                if (movieMaker.BackgroundAudioTracks.Count == 0)
                    return;

                double scale = GetTimelineScale(TrackBar);
                var tracks = movieMaker.BackgroundAudioTracks.OrderBy(x => x.IndexInComposition()).ToList();
                BackgroundAudioTrack trackAtPosition = GetCurrentTrack(position);

                TimeSpan prevEnd = TimeSpan.Zero;
                foreach (var track in tracks)
                {
                    var start = track.StartTimeInComposition();
                    var end = track.EndTimeInComposition() < movieMaker.Duration ? track.EndTimeInComposition() : movieMaker.Duration;

                    var block = new BlockHandler();
                    block.ClipType = track.MediaType() == MediaTypeEnum.Undefined ? MediaTypeEnum.Track : track.MediaType();
                    block.Tag = track.IndexInComposition();
                    block.Width = Math.Max(0, (end - start).TotalMilliseconds * scale);
                    block.Margin = new Thickness(Math.Max(0, (start - prevEnd).TotalMilliseconds * scale), 0, 0, 0);
                    block.IsSelected = selected && track == trackAtPosition;
                    block.IsCurrent = block.IsSelected;
                    block.Tapped += BlockHandler_Tapped;
                    TrackBar.Children.Add(block);

                    if (end > prevEnd)
                        prevEnd = end;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateTrackBar");
            }
        }

        /// <summary>
        /// The track at the position; where tracks overlap, the one that starts later.
        /// </summary>
        private BackgroundAudioTrack GetCurrentTrack(TimeSpan position)
        {
            return movieMaker.BackgroundAudioTracks.OrderBy(x => x.IndexInComposition()).LastOrDefault(x => x.StartTimeInComposition() <= position && x.EndTimeInComposition() >= position);
        }

        #endregion

        #region Paste

        /// <summary>
        /// Inserts a copy of the copied clip at the player position.
        /// </summary>
        private async Task<bool> PasteMediaClip(MediaClip clip)
        {
            try
            {
                if (clip == null)
                    return false;

                PauseMedia();
                justSaved = false;

                // A fresh copy each time, so the same clip can be pasted again.
                var newClip = clip.Clone();
                IsClipBarSelected = true;
                currentClip = newClip;
                movieMaker.AddClip(newClip, mediaPlayer.Position, clip.MediaType());

                await AddUndo();
                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PasteMediaClip");
                return false;
            }
        }

        /// <summary>
        /// Inserts a copy of the copied background track at the player position.
        /// </summary>
        private async Task<bool> PasteTrackClip(BackgroundAudioTrack track)
        {
            try
            {
                if (track == null)
                    return false;

                PauseMedia();
                justSaved = false;

                var newTrack = track.Clone();
                IsClipBarSelected = false;
                currentTrack = newTrack;
                await movieMaker.AddTrack(newTrack, mediaPlayer.Position);

                await AddUndo();
                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PasteTrackClip");
                return false;
            }
        }

        #endregion
    }
}
