/*
 * Keeps the editor's timeline slider, position and duration labels, media player position and clip
 * or track selection in step with one another. Pointer events on the ruler set sliderPressed,
 * which pauses playback and makes value changes seek live, and the timer tick moves the ruler
 * during playback only while that flag is clear. Selection is kept by currentClip and currentTrack
 * together with the IsSelected and IsCurrent flags of the BlockHandler children of ClipBar and
 * TrackBar. Any code that sets SliderRuler.Value itself must set skipSliderRuler_ValueChanged
 * first and clear it afterwards, so that SliderRuler_ValueChanged does not treat the change as
 * user input.
 */
using Lumia.Imaging;
using LorenzRoxSoftware.Audio.MovieMaker;
using MovieMaker.Gui.Controls;
using MovieMaker.Models;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.Media.Editing;
using Windows.System.Display;
using Windows.Storage.Pickers;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker
{
    public sealed partial class MainPage : Windows.UI.Xaml.Controls.Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Moves the playhead back one block, either the current clip or the current background
        /// audio track, depending on which bar is selected.
        /// </summary>
        private void ButtonPrevBlock_Click(System.Object sender, RoutedEventArgs e)
        {
            try
            {
                if (App.movieMaker.IsEmpty)
                {
                    return;
                }
                // Clicks less than 250 ms after the last accepted one are ignored, so a quick
                // double click does not skip back two blocks.
                if (DateTime.Now.Subtract(lastMoviePositionChange).TotalMilliseconds < 250 || this.movieMaker.Clips.Count == 0)
                {
                    return;
                }
                lastMoviePositionChange = DateTime.Now;
                if (this.mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    PauseMedia();
                }
                TimeSpan begPos = TimeSpan.Zero;
                // On the clip bar the rule is: the first clip goes to zero; more than 250 ms into
                // a later clip rewinds to that clip's own start; otherwise it steps to the clip
                // with the previous composition index. For example, with the current clip starting
                // at 10 s, a position of 12 s returns to 10 s, but 10.2 s selects the previous
                // clip and goes to its start.
                if (IsClipBarSelected)
                {
                    this.DeselectAllTracks(true, true);
                    int idx = this.currentClip.IndexInComposition();
                    if (idx == 0)
                    {
                        begPos = TimeSpan.Zero;
                    }
                    else
                    {
                        if (this.mediaPlayer.Position > this.currentClip.StartTimeInComposition + TimeSpan.FromMilliseconds(250))
                        {
                            begPos = this.currentClip.StartTimeInComposition;
                        }
                        else
                        {
                            this.DeselectAllClips(true, true);
                            this.currentClip = this.movieMaker.Clips.FirstOrDefault(x => x.IndexInComposition() == idx - 1);
                            if (this.currentClip == null)
                                return;
                            this.SelectCurrentClip(this.currentClip.StartTimeInComposition);
                            begPos = this.currentClip.StartTimeInComposition;
                        }
                    }
                }
                else
                {
                    if (this.currentTrack != null)
                    {
                        this.DeselectAllClips(true, true);
                        this.DeselectAllTracks(true, true);
                        int idx = this.currentTrack.IndexInComposition();
                        // The previous track is the one with the highest composition index below
                        // the current one; if none exists, currentTrack is left as it is and the
                        // playhead goes to its start.
                        BackgroundAudioTrack newCurrentTrack = this.movieMaker.BackgroundAudioTracks.OrderByDescending(x => x.IndexInComposition()).FirstOrDefault(x => x.IndexInComposition() < idx);
                        if (newCurrentTrack != null)
                        {
                            this.currentTrack = newCurrentTrack;
                        }
                        this.SelectCurrentTrack(this.currentTrack.StartTimeInComposition());
                        begPos = this.currentTrack.StartTimeInComposition();
                    }
                }
                VisualStateManager.GoToState(this, MainPage.GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
                // This compares against the old slider value, so it must run before the slider is
                // moved below.
                if (this.SliderRuler.Value != begPos.TotalMilliseconds)
                {
                    this.UpdateToolbar(begPos);
                }
                this.mediaPlayer.Position = begPos;
                this.textBlockPosition.Text = Utils.FormatTime(begPos, true);
                // The skip flag stops SliderRuler_ValueChanged from acting on this change made in
                // code.
                this.skipSliderRuler_ValueChanged = true;
                this.SliderRuler.Value = begPos.TotalMilliseconds;
                this.skipSliderRuler_ValueChanged = false;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ButtonPrevBlock_Click");
            }
        }

        private async void ButtonStillFrameTitleBackground_Click(System.Object sender, RoutedEventArgs e)
        {
            // Does the same as the add-title button, passing on the same sender and arguments.
            ButtonAddTitle_Click(sender, e);
        }

        /// <summary>
        /// Hovering over the ruler already counts as a press: playback pauses and later value
        /// changes seek the player directly until the pointer capture is lost.
        /// </summary>
        private void SliderRuler_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (this.mediaPlayer == null)
                {
                    return;
                }
                this.sliderPressed = true;
                if (this.mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    this.PauseMedia();
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SliderRuler_PointerEntered");
            }
        }

        /// <summary>
        /// When the drag ends, the player seeks to the final ruler value and the block under it is
        /// selected on the active bar. The other bar gets setSelected false, which clears its
        /// selection.
        /// </summary>
        private void SliderRuler_PointerCaptureLost(System.Object sender, PointerRoutedEventArgs e)
        {
            try
            {
                TimeSpan position = TimeSpan.FromMilliseconds(this.SliderRuler.Value);
                this.mediaPlayer.Position = position;
                this.sliderPressed = false;
                this.SelectCurrentClip(position, this.IsClipBarSelected);
                this.SelectCurrentTrack(position, !this.IsClipBarSelected);
                if (this.ToolBoxcategoryOpened)
                {
                    this.UpdateToolbar(position);
                }
            }
            catch (System.Exception exc)
            {
                App.DisplayMessage(exc, "SliderStretchRate_PointerCaptureLost");
            }
        }

        /// <summary>
        /// Value changes made in code are skipped through the flag. While the slider is held, each
        /// change seeks the player so the user can scrub; while not playing, only the position
        /// label is refreshed.
        /// </summary>
        private void SliderRuler_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            try
            {
                if (this.skipSliderRuler_ValueChanged)
                {
                    return;
                }
                TimeSpan position = TimeSpan.FromMilliseconds(e.NewValue);
                if (sliderPressed)
                {
                    if (this.movieMaker.IsEmpty)
                        return;
                    this.mediaPlayer.Position = position;
                }
                if (this.mediaPlayer.CurrentState != MediaElementState.Playing)
                {
                    if (this.currentToolboxItem != ToolBarItemEnum.AudioLevel && this.currentClip != null)
                    {
                        if (this.IsClipBarSelected)
                        {
                            // A position within 10 ms of the current block's end snaps to that
                            // end, so the label shows the exact end time. The track branch is
                            // checked only when currentClip is also set.
                            if (position >= this.currentClip.EndTimeInComposition - TimeSpan.FromMilliseconds(10.0))
                                position = this.currentClip.EndTimeInComposition;
                        }
                        else if (this.currentTrack != null && position >= this.currentTrack.EndTimeInComposition() - TimeSpan.FromMilliseconds(10.0))
                            position = this.currentTrack.EndTimeInComposition();
                    }
                    this.UpdateTextblockPosition(position);
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SliderRuler_ValueChanged");
            }
        }

        /// <summary>
        /// Picks the ruler step from the duration. Under 10 minutes it is the length in tenths of a
        /// second rounded to a whole number, for example 5000 ms gives 50. From 10 to under 30
        /// minutes it is 10, from 30 to under 60 it is 30, and from one hour up it is 60.
        /// </summary>
        private double CalculateOptimalSliderFrequency(System.TimeSpan timevalue)
        {
            var optFreq = -1.0;

            double timeInMs = (int)Math.Round(timevalue.TotalMilliseconds, MidpointRounding.AwayFromZero);
            // Math.Round here uses banker's rounding, so 250 ms gives 2.5, which rounds to 2.
            optFreq = (int)Math.Round(timeInMs / 100);

            if (timevalue.TotalMinutes >= 10 && timevalue.TotalMinutes < 30)
            {
                optFreq = 10;
            }
            else if (timevalue.TotalMinutes >= 30 && timevalue.TotalMinutes < 60)
            {
                optFreq = 30;
            }
            else if (timevalue.TotalHours >= 1)
            {
                optFreq = 60;
            }

            // A value of 0 or 1 becomes the unrounded length in tenths: 40 ms gives 0, then 1,
            // then 0.4, and 120 ms gives 1.2.
            if (optFreq == 0)
            {
                optFreq++;
            }
            if (optFreq == 1)
            {
                // 1/10 second steps allow user to "scrub" audio
                optFreq = timeInMs / 100;
            }

            return optFreq;
        }

        /// <summary>
        /// Runs while media plays and copies the player position onto the ruler and the label,
        /// unless the user is holding the slider.
        /// </summary>
        private void tmrMovieTracker_Tick(object sender, object e)
        {
            if (this.tmrMovieTracker == null || !this.tmrMovieTracker.IsEnabled)
            {
                return;
            }
            if (!this.sliderPressed)
            {
                TimeSpan newPosition = this.mediaPlayer.Position;
                TimeSpan forcePlayFrom = TimeSpan.Zero;
                // With the clip bar active, the position is kept within zero and one millisecond
                // before the movie's end. Once it comes within 250 ms of that end, playback pauses
                // and the playhead parks there.
                if (this.currentToolboxItem != ToolBarItemEnum.AudioLevel && this.IsClipBarSelected)
                {
                    TimeSpan begMovie = TimeSpan.Zero;
                    TimeSpan endMovie = this.movieMaker.Duration - TimeSpan.FromMilliseconds(1);
                    if (newPosition < begMovie)
                    {
                        this.mediaPlayer.Position = begMovie;
                        newPosition = begMovie;
                    }
                    else if (newPosition >= endMovie - TimeSpan.FromMilliseconds(250))
                    {
                        this.PauseMedia();
                        this.mediaPlayer.Position = endMovie;
                        newPosition = endMovie;
                        // begMovie is always zero here, so this is always 1 ms. Every other tick
                        // that runs while the slider is not held resets forcePlayFrom to zero at
                        // the end.
                        forcePlayFrom = begMovie == TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : begMovie;
                    }
                }
                // The ruler is set without the skip flag, so SliderRuler_ValueChanged also runs.
                // With sliderPressed clear it does not seek; it only updates the label when
                // playback is not running.
                this.SliderRuler.Value = newPosition.TotalMilliseconds;
                this.UpdateTextblockPosition(newPosition);
                this.forcePlayFrom = forcePlayFrom;
            }
        }

        private void UpdateTextblockPosition(TimeSpan position)
        {
            try
            {
                // Positions of 10 ms or less show as zero, so the label does not show a few
                // milliseconds at the start.
                if (position <= TimeSpan.FromMilliseconds(10))
                    position = TimeSpan.Zero;
                this.textBlockPosition.Text = Utils.FormatTime(position, true);

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private void StartTimelineTimer()
        {
            this.tmrMovieTracker.Start();
        }

        private void StopTimelineTimer()
        {
            this.tmrMovieTracker.Stop();
        }

        /// <summary>
        /// Matches the tracker timer to the player state: it runs only while playing with the
        /// slider released, and stops on pause or stop.
        /// </summary>
        private void UpdateSliderTimer()
        {
            if (this.tmrMovieTracker != null)
            {
                if (this.mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    if (this.sliderPressed)
                    {
                        this.StopTimelineTimer();
                    }
                    else
                    {
                        this.StartTimelineTimer();
                    }
                }
                else if (this.mediaPlayer.CurrentState == MediaElementState.Paused || this.mediaPlayer.CurrentState == MediaElementState.Stopped)
                {
                    this.StopTimelineTimer();
                    // When the player stopped exactly at its natural duration, the ruler and label
                    // are pinned to the ruler maximum so they show the very end.
                    if (this.mediaPlayer.Position == this.mediaPlayer.NaturalDuration)
                    {
                        this.SliderRuler.Value = this.SliderRuler.Maximum;
                        this.UpdateTextblockPosition(TimeSpan.FromMilliseconds(this.SliderRuler.Maximum));
                    }
                }
            }
        }

        /// <summary>
        /// Makes the clip under position current and selected on the clip bar, or with setSelected
        /// false only clears the clip bar. ClipBar children are looked up by the clip's
        /// IndexInComposition, so their order must match the composition order.
        /// </summary>
        private void SelectCurrentClip(TimeSpan position, bool setSelected = true)
        {
            try
            {
                if (this.currentClip == null || this.ClipBar.Children.Count == 0 || this.movieMaker.IsAudioOnly)
                {
                    return;
                }

                // Shortcut: if the position is still inside the current clip and its block is
                // already in the requested state and marked current, only the toolbar is
                // refreshed.
                if (position >= this.currentClip.StartTimeInComposition && position < this.currentClip.EndTimeInComposition)
                {
                    MovieMaker.Gui.Controls.BlockHandler ditem = (MovieMaker.Gui.Controls.BlockHandler)this.ClipBar.Children[this.currentClip.IndexInComposition()];
                    if (ditem == null)
                    {
                        // A null child means the bar and the indexes are out of step, so the
                        // indexes are rebuilt. The code then falls through to a full reselect.
                        this.movieMaker.UpdateClipIndexes();
                    }
                    if (ditem != null && ditem.IsSelected == setSelected && ditem.IsCurrent)
                    {
                        UpdateToolbar(position);
                        return;
                    }
                }
                DeselectAllClips();
                if (!setSelected)
                {
                    return;
                }
                // The clip chosen is the one with the latest start at or before position. A
                // position before the first clip, or an empty clip list, gives null and nothing is
                // selected.
                this.currentClip = (from x in this.movieMaker.Clips
                                    orderby x.StartTimeInComposition
                                    select x into clip
                                    where clip.StartTimeInComposition <= position
                                    select clip).LastOrDefault();
                if (this.currentClip == null)
                    return;
                if (setSelected)
                {
                    MovieMaker.Gui.Controls.BlockHandler item = (MovieMaker.Gui.Controls.BlockHandler)this.ClipBar.Children[this.currentClip.IndexInComposition()];
                    if (item == null)
                    {
                        this.movieMaker.UpdateClipIndexes();
                        return;
                    }
                    if (!item.IsSelected)
                    {
                        item.IsSelected = true;
                        item.IsCurrent = true;
                        this.UpdateToolbar(position);
                        this.textBlockDuration.Text = Utils.FormatTime(this.currentClip.EndTimeInComposition, true);
                    }
                    else
                    {
                        // An already selected block refreshes the toolbar only when it has no
                        // items yet.
                        if (this.ListboxToolBox.Items.Count == 0)
                            this.UpdateToolbar(position);
                    }
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SelectCurrentClip");
            }
        }

        /// <summary>
        /// Uses the same lookup as SelectCurrentClip but selects nothing. It returns null when no
        /// clip starts at or before position or when the lookup throws.
        /// </summary>
        private MediaClip GetCurrentClip(TimeSpan position)
        {
            try
            {
                MediaClip result = (from x in this.movieMaker.Clips
                                    orderby x.StartTimeInComposition
                                    select x into clip
                                    where clip.StartTimeInComposition <= position
                                    select clip).LastOrDefault();
                return result;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "GetCurrentClip");
                return null;
            }
        }

        /// <summary>
        /// Checks whether position lies in the half of the current track that borders a neighbour,
        /// and whether that neighbour is within 100 ms of it. For example, a track starting at 10 s
        /// with 4 s trimmed duration tests its previous track for positions up to 12 s.
        /// </summary>
        private bool IsNextToNeighbourTrack(TimeSpan position, bool returnFalseIfAtStartOrEnd = false)
        {
            try
            {
                int idx = this.currentTrack.IndexInComposition();
                if (position <= this.currentTrack.StartTimeInComposition() + TimeSpan.FromMilliseconds(this.currentTrack.TrimmedDuration.TotalMilliseconds / 2))
                {
                    BackgroundAudioTrack previousTrack = this.movieMaker.BackgroundAudioTracks.FirstOrDefault(x => x.IndexInComposition() == idx - 1);
                    if (previousTrack == null)
                    {
                        // With no neighbour on that side, the answer is true unless the caller
                        // asks for false at the start or end of the list.
                        return returnFalseIfAtStartOrEnd ? false : true;
                    }
                    if (previousTrack.EndTimeInComposition() >= this.currentTrack.StartTimeInComposition() - TimeSpan.FromMilliseconds(100))
                    {
                        return true;
                    }
                    return false;
                }
                else if (position > this.currentTrack.EndTimeInComposition() - TimeSpan.FromMilliseconds(this.currentTrack.TrimmedDuration.TotalMilliseconds / 2))
                {
                    BackgroundAudioTrack nextTrack = this.movieMaker.BackgroundAudioTracks.FirstOrDefault(x => x.IndexInComposition() == idx + 1);
                    if (nextTrack == null)
                    {
                        return returnFalseIfAtStartOrEnd ? false : true;
                    }
                    if (nextTrack.StartTimeInComposition() <= this.currentTrack.EndTimeInComposition() + TimeSpan.FromMilliseconds(100))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "IsNextToNeighbourTrack");
                return false;
            }
        }

        /// <summary>
        /// True when position is within deltaMs of either end of the media. With a 60 s duration
        /// and the default 100 ms, that means up to 0.1 s or from 59.9 s.
        /// </summary>
        private bool IsAtStartOrEndMovie(TimeSpan position, int deltaMs = 100)
        {
            bool result = position >= this.mediaPlayer.NaturalDuration - TimeSpan.FromMilliseconds(deltaMs) || position <= TimeSpan.FromMilliseconds(deltaMs);
            return result;
        }

        /// <summary>
        /// Clears the current and selected flags on every clip block; each flag can be left alone
        /// through its parameter.
        /// </summary>
        private void DeselectAllClips(bool resetSelected = true, bool resetCurrent = true)
        {
            for (int i = 0; i < this.ClipBar.Children.Count; i++)
            {
                MovieMaker.Gui.Controls.BlockHandler item = (MovieMaker.Gui.Controls.BlockHandler)this.ClipBar.Children[i];
                if (item != null)
                {
                    if (resetCurrent && item.IsCurrent)
                    {
                        item.IsCurrent = false;
                    }
                    if (resetSelected && item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// The parameter order here is current then selected, the reverse of DeselectAllClips.
        /// </summary>
        private void DeselectAllTracks(bool resetCurrent = true, bool resetSelected = true)
        {
            for (int i = 0; i < this.TrackBar.Children.Count; i++)
            {
                MovieMaker.Gui.Controls.BlockHandler item = (MovieMaker.Gui.Controls.BlockHandler)this.TrackBar.Children[i];
                if (item != null)
                {
                    if (resetSelected)
                        item.IsSelected = false;
                    if (resetCurrent)
                        item.IsCurrent = false;
                }
            }
        }

        /// <summary>
        /// Track counterpart of SelectCurrentClip. It acts only while the AudioLevel toolbox item
        /// is active, and it takes the TrackBar child by its position in start-time order, not by
        /// composition index.
        /// </summary>
        private void SelectCurrentTrack(TimeSpan position, bool setSelected = true)
        {
            try
            {
                if (this.currentTrack == null || this.currentToolboxItem != ToolBarItemEnum.AudioLevel || this.TrackBar.Children.Count == 0 || this.movieMaker.BackgroundAudioTracks.Count == 0)
                {
                    return;
                }
                if (position >= this.currentTrack.StartTimeInComposition() && position < this.currentTrack.EndTimeInComposition())
                {
                    MovieMaker.Gui.Controls.BlockHandler ditem = (MovieMaker.Gui.Controls.BlockHandler)this.TrackBar.Children[this.currentTrack.IndexInComposition()];
                    if (ditem == null)
                    {
                        this.movieMaker.UpdateTrackIndexes();
                    }
                    if (ditem != null && ditem.IsSelected == setSelected && ditem.IsCurrent)
                    {
                        UpdateToolbar(position);
                        return;
                    }
                }
                DeselectAllTracks(true, true);
                if (!setSelected)
                {
                    return;
                }
                bool found = false;
                // Starts as the last index; the loop overwrites it whenever a match is found, and
                // the method returns when there is no match.
                int itrack = this.movieMaker.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition()).Count() - 1;
                var orderedTracks = this.movieMaker.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition());
                // Scans from the latest start backwards and takes the first track whose span
                // contains position, counting both ends. Where tracks overlap, the later track
                // wins.
                for (int ix = orderedTracks.Count() - 1; ix >= 0; ix--)
                {
                    var track = orderedTracks.ElementAt(ix);
                    if (track.StartTimeInComposition() <= position && track.EndTimeInComposition() >= position)
                    {
                        found = true;
                        itrack = ix;
                        currentTrack = track;
                        break;
                    }
                }
                if (!found)
                    return;
                MovieMaker.Gui.Controls.BlockHandler item = (MovieMaker.Gui.Controls.BlockHandler)this.TrackBar.Children[itrack];
                if (item == null)
                {
                    this.movieMaker.UpdateTrackIndexes();
                    return;
                }
                if (!item.IsSelected)
                {
                    item.IsSelected = true;
                    item.IsCurrent = true;
                    this.UpdateToolbar(position);
                    this.textBlockDuration.Text = Utils.FormatTime(this.currentTrack.EndTimeInComposition(), true);
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SelectCurrentTrack");
            }
        }

        /// <summary>
        /// Rebuilds the ruler for the whole movie, then moves the player, label, both bars and
        /// ruler to position. When a clip or track is current, the position is first pulled back
        /// inside that block.
        /// </summary>
        private void UpdateAll(TimeSpan position)
        {
            try
            {
                double positionOrg = position.TotalMilliseconds;
                this.UpdateSliderRuler(this.movieMaker);
                if (this.currentClip != null || this.currentTrack != null)
                {
                    // Shows the trimmed duration of the current clip or track, depending on the
                    // active bar, or the whole movie's duration when that block is null.
                    this.textBlockDuration.Text = Utils.FormatTime(IsClipBarSelected ? (this.currentClip == null ? this.movieMaker.Duration : this.currentClip.TrimmedDuration) : this.currentTrack == null ? this.movieMaker.Duration : this.currentTrack.TrimmedDuration, true);
                    if (IsClipBarSelected && this.currentClip != null)
                    {
                        // For a clip from 5000 to 9000 ms, 5050 becomes 5001 and 8950 becomes
                        // 8999. This keeps the playhead just inside the clip, so the bars select
                        // that clip.
                        if (positionOrg < this.currentClip.StartTimeInComposition.TotalMilliseconds + 100)
                        {
                            positionOrg = this.currentClip.StartTimeInComposition.TotalMilliseconds + 1;
                        }
                        else if (positionOrg > this.currentClip.EndTimeInComposition.TotalMilliseconds - 100)
                        {
                            positionOrg = this.currentClip.EndTimeInComposition.TotalMilliseconds - 1;
                        }
                    }
                    else if (!IsClipBarSelected && this.currentTrack != null)
                    {
                        // For a track, only positions more than 100 ms before its start move to
                        // start plus 1 ms. Positions more than 100 ms short of its end move to end
                        // minus 1 ms.
                        if (positionOrg < this.currentTrack.StartTimeInComposition().TotalMilliseconds - 100)
                        {
                            positionOrg = this.currentTrack.StartTimeInComposition().TotalMilliseconds + 1;
                        }
                        else if (positionOrg > this.currentTrack.EndTimeInComposition().TotalMilliseconds - 100)
                        {
                            positionOrg = this.currentTrack.EndTimeInComposition().TotalMilliseconds - 1;
                        }
                    }
                    if (positionOrg > 0)
                    {
                        position = TimeSpan.FromMilliseconds(positionOrg);
                    }
                }
                this.mediaPlayer.Position = position;
                this.UpdateTextblockPosition(position);
                // In the Movie toolbox the label always shows the full movie duration, replacing
                // the block duration set above.
                if (this.currentToolboxItem == ToolBarItemEnum.Movie)
                {
                    this.textBlockDuration.Text = Utils.FormatTime(this.movieMaker.Duration, true);
                }
                this.UpdateClipBar(position, this.IsClipBarSelected);
                this.UpdateTrackBar(position, !this.IsClipBarSelected);
                // The ruler gets the adjusted value under the skip flag, so setting it does not
                // trigger a second seek.
                this.skipSliderRuler_ValueChanged = true;
                this.SliderRuler.Value = positionOrg;
                this.skipSliderRuler_ValueChanged = false;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "UpdateAll");
            }
        }
    }

}
