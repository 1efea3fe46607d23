/*
 * Implements the editing operations on the composition's video clips and background audio tracks,
 * and keeps the player's preview in step with them. Clips are kept in list order in
 * m_composition.Clips. An audio-only padding clip may sit at the end so that the timeline reaches
 * the end of the latest background track. Most edits pause the player, change trims, delays or
 * list positions, and renumber through UpdateClipIndexes or UpdateTrackIndexes. Unless
 * skipResetStreamSource is set, they then rebuild the preview through ResetStreamSource, so
 * callers can chain several edits and rebuild only once. Exceptions are passed to RaiseError, and
 * the method returns a fallback value instead of throwing.
 */
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Storage;
using Windows.UI.Xaml.Controls;
using VideoEffects;
using LorenzRoxSoftware.Audio.MovieMaker;
using Ralrevia;
using Ralrevia.Base;
using Windows.UI.Xaml;
using YouTubeEngine;

namespace MovieMaker
{

    public partial class MovieMakerEngine : Ralrevia.Base
    {
        /// <summary>
        /// Finds the track that starts latest among those starting strictly before the given one. A
        /// track with the same start time is never returned. Returns null when there is no such
        /// track or the query throws.
        /// </summary>
        private BackgroundAudioTrack GetPrevTrack(BackgroundAudioTrack track)
        {
            try
            {
                // After sorting by start time, LastOrDefault over the earlier tracks yields the
                // nearest one before the given track.
                return (from x in m_composition.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition()) where x.StartTimeInComposition() < track.StartTimeInComposition() select x).LastOrDefault();
            }
            catch (Exception excp)
            {
                RaiseError(excp, "GetPrevTrack", SeverityType.Sev_Critical);
                return null;
            }
        }

        /// <summary>
        /// Mirror of GetPrevTrack: finds the track that starts soonest among those starting
        /// strictly after the given one, or returns null.
        /// </summary>
        private BackgroundAudioTrack GetNextTrack(BackgroundAudioTrack track)
        {
            List<BackgroundAudioTrack> orderedTrackList;
            try
            {
                orderedTrackList = (from x in m_composition.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition()) select x).ToList();
                return (from x in orderedTrackList where x.StartTimeInComposition() > track.StartTimeInComposition() select x).FirstOrDefault();
            }
            catch (Exception excp)
            {
                RaiseError(excp, "GetNextTrack", SeverityType.Sev_Critical);
                return null;
            }
        }

        /// <summary>
        /// Scans the live list for the very same clip by == and returns its position. The exception
        /// for a missing clip reaches the caller's catch, which reports it through RaiseError.
        /// </summary>
        private int GetRealIndexInClipsArray(MediaClip clip)
        {
            for (int i = 0; i < m_composition.Clips.Count; i++)
            {
                if (m_composition.Clips[i] == clip) return i;
            }
            throw new Exception("not found");
        }

        /// <summary>
        /// Moves a clip one place in the list by removing it and inserting a clone. The returned
        /// clone is the object that is now in the composition, so callers should keep the returned
        /// reference. On error the original clip is returned.
        /// </summary>
        public MediaClip MoveClip(MediaClip clip, MoveDirectionEnum direction, bool skipResetStreamSource = false)
        {
            try
            {
                if (!m_composition.Clips.Contains(clip)) return null;
                if (MediaPlayer != null) MediaPlayer.Pause();
                // A move past either end of the list leaves the clip in place and returns the
                // original clip. The silent filler clip at the end does not count as a clip to pass.
                if (m_composition.Clips.SkipWhile(x => x != clip).Skip(1).All(x => x.IsAudioClip()) && direction == MoveDirectionEnum.right) return clip;
                if (clip == m_composition.Clips.ElementAt(0) && direction == MoveDirectionEnum.left) return clip;
                int clipIndex = GetRealIndexInClipsArray(clip);
                MediaClip newClip = clip.Clone();
                if (direction == MoveDirectionEnum.right)
                {
                    // Removal shifts the right-hand neighbour down into clipIndex, so inserting at
                    // clipIndex + 1 puts the clone after it: [A,B,C] with B moved right gives
                    // [A,C] and then [A,C,B'].
                    m_composition.Clips.RemoveAt(clipIndex);
                    m_composition.Clips.Insert(clipIndex + 1, newClip);
                }
                else
                {
                    // Moving left: [A,B,C] with B gives [A,C] after removal, and inserting at
                    // index 0 gives [B',A,C].
                    m_composition.Clips.RemoveAt(clipIndex);
                    m_composition.Clips.Insert(clipIndex - 1, newClip);
                }
                UpdateClipIndexes();
                if (!skipResetStreamSource) ResetStreamSource();
                return newClip;
            }
            catch (Exception excp)
            {
                RaiseError(excp, "MoveClip", SeverityType.Sev_Critical);
                return clip;
            }
        }

        /// <summary>
        /// Trims add to the clip's existing trim values instead of replacing them; a clip already
        /// trimmed 1 s from its start and trimmed again with 2 s ends up 3 s shorter at the start.
        /// </summary>
        public void TrimClip(MediaClip clip, TimeSpan fromStart, TimeSpan fromEnd, bool skipResetStreamSource = false)
        {
            try
            {
                if (!m_composition.Clips.Contains(clip)) return;
                if (MediaPlayer != null) MediaPlayer.Pause();
                clip.TrimTimeFromStart += fromStart;
                clip.TrimTimeFromEnd += fromEnd;
                if (!skipResetStreamSource) ResetStreamSource();
            }
            catch (Exception excp)
            {
                RaiseError(excp, "Trim", SeverityType.Sev_Critical);
            }
        }


        /// <summary>
        /// Removes a clip, then rebuilds the audio-only padding. The timeline is now shorter, so
        /// more padding may be needed to reach the end of the last background track.
        /// </summary>
        public async Task RemoveClip(MediaClip clip, bool skipResetStreamSource = false)
        {
            MediaClip prevClip = null;
            MediaClip nextClip = null;
            try
            {
                if (!m_composition.Clips.Contains(clip)) return;
                if (MediaPlayer != null) MediaPlayer.Pause();
                UpdateClipIndexes();
                if (GetRealIndexInClipsArray(clip) > 0)
                    prevClip = m_composition.Clips.ElementAt(GetRealIndexInClipsArray(clip) - 1);
                if (GetRealIndexInClipsArray(clip) < m_composition.Clips.Count - 1)
                    nextClip = m_composition.Clips.ElementAt(GetRealIndexInClipsArray(clip) + 1);
                m_composition.Clips.Remove(clip);
                // Both branches pass the caller's flag on to AddOrUpdateAudioOnlyClip, which
                // performs the preview rebuild itself when the flag is false.
                if (skipResetStreamSource)
                {
                    await AddOrUpdateAudioOnlyClip(skipResetStreamSource: true);
                }
                else
                {
                    await AddOrUpdateAudioOnlyClip(skipResetStreamSource: false);
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "RemoveClip", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Rebuilds the preview: it pauses the player, drops its effects and source, and attaches a
        /// fresh stream source generated for the player's current size. With no clips or a zero
        /// duration, the player is left without a source.
        /// </summary>
        public void ResetStreamSource()
        {
            if (MediaPlayer == null) return;
            lock (myLock)
            {
                try
                {
                    // Monitor locks are reentrant for the owning thread, so the busy flag is what
                    // stops a nested call made while a rebuild is running.
                    if (busy) return;
                    busy = true;
                    MediaPlayer.Pause();
                    MediaPlayer.RemoveAllEffects();
                    if (MediaPlayer.Source != null) MediaPlayer.Source = null;
                    if (m_composition.Clips.Count > 0)
                    {
                        if (m_composition.Duration.TotalMilliseconds > 0)
                        {
                            int width = (int)MediaPlayer.ActualWidth;
                            int height = (int)MediaPlayer.ActualHeight;
                            // Before layout the player reports a size of 0, so a fixed 400×235
                            // preview size is used instead.
                            if (width == 0 || height == 0)
                            {
                                width = 400;
                                height = 235;
                            }
                            var mso = GeneratePreviewMediaStreamSource(width, height);    
                            MediaPlayer.SetMediaStreamSource(mso);    
                        }
                    }
                }
                catch (Exception excp)
                {
                    RaiseError(excp, "ResetStreamSource", SeverityType.Sev_Critical);
                }
                finally
                {
                    busy = false;
                }
            }    
        }

        /// <summary>
        /// Rebuilds the padding clip from scratch: every audio-only clip is removed first, so
        /// Duration afterwards covers only real clips. Unlike the public edit methods, this one
        /// skips the preview rebuild by default.
        /// </summary>
        private async Task AddOrUpdateAudioOnlyClip(bool skipResetStreamSource = true)
        {
            MediaClip currentAudioOnlyClip = null;
            TimeSpan audioEndTime = TimeSpan.Zero;
            try
            {
                foreach (var clip in m_composition.Clips.Where(x => x.IsAudioClip()).ToList())
                {
                    m_composition.Clips.Remove(clip);
                }
                foreach (var track in m_composition.BackgroundAudioTracks)
                {
                    // The padding target is the largest track end; with no tracks it stays zero
                    // and no padding is created.
                    if (track.EndTimeInComposition() > audioEndTime) audioEndTime = track.EndTimeInComposition();
                }
                if (audioEndTime > m_composition.Duration)
                {
                    // Padding covers exactly the gap; for example, clips lasting 10 s and a track
                    // ending at 14 s give a 4 s audio-only clip. If creation returns null, the
                    // timeline is left unpadded.
                    currentAudioOnlyClip = await CreateFooAudioOnlyClip(audioEndTime - m_composition.Duration);
                    if (currentAudioOnlyClip != null)
                    {
                        currentAudioOnlyClip.AddOrUpdateType(MediaTypeEnum.Audio);
                        m_composition.Clips.Add(currentAudioOnlyClip);
                    }
                }
                UpdateClipIndexes();
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "AddOrUpdateAudioOnlyClip", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Snaps a timeline position to a nearby edit point within maxDelta_ms. The order of checks
        /// is: the start of the timeline, then its end, then the first clip boundary in list order.
        /// With the default 250 ms, 200 ms becomes zero, and 9.8 s in a 10 s composition becomes 10
        /// s.
        /// </summary>
        public TimeSpan AdjustClipPosition(TimeSpan position, int maxDelta_ms = 250)
        {
            TimeSpan endTimeInComposition;
            try
            {
                if (position.TotalMilliseconds <= maxDelta_ms)
                {
                    position = TimeSpan.Zero;
                }
                else if (position >= m_composition.Duration || Math.Abs(position.TotalMilliseconds - m_composition.Duration.TotalMilliseconds) <= maxDelta_ms)
                {
                    position = m_composition.Duration;
                }
                else
                {
                    // For each clip its start is tested before its end; with a clip spanning 2–5
                    // s, a position of 5.1 s snaps to 5 s. If no boundary is close enough, the
                    // position comes back unchanged.
                    foreach (var clip in m_composition.Clips)
                    {
                        if (Math.Abs((position - clip.StartTimeInComposition).TotalMilliseconds) <= maxDelta_ms)
                        {
                            position = clip.StartTimeInComposition;
                            break;
                        }
                        endTimeInComposition = clip.EndTimeInComposition;
                        if (Math.Abs((position - endTimeInComposition).TotalMilliseconds) <= maxDelta_ms)
                        {
                            position = endTimeInComposition;
                            break;
                        }
                    }
                }
                return position;
            }
            catch (Exception excp)
            {
                RaiseError(excp, "AdjustClipPosition", SeverityType.Sev_Critical);
                return position;
            }
        }

        #region Clips
        /// <summary>
        /// Inserts a clip at a timeline position and splits any clip that the position falls
        /// inside. Non-image clips shorter than 100 ms are ignored; images have no such minimum.
        /// </summary>
        public void AddClip(MediaClip clip, TimeSpan position, MediaTypeEnum type, bool skipResetStreamSource = false, int adjustClipPosition_ms = 100)
        {
            MediaClip selectedClip;
            try
            {
                if (clip == null || ((type != MediaTypeEnum.Image) && (clip.TrimmedDuration.TotalMilliseconds < 100))) return;

                if (MediaPlayer != null) MediaPlayer.Pause();

                // Padding clips are dropped before positioning so that snapping and the split
                // search only see real clips; the padding is put back at the end.
                var paddingClips = m_composition.Clips.Where(x => x.IsAudioClip()).ToList();
                foreach (var audioClip in paddingClips)
                {
                    m_composition.Clips.Remove(audioClip);
                }

                // The snap window never drops below 33 ms, whatever the caller passes.
                if (adjustClipPosition_ms < 33) adjustClipPosition_ms = 33;
                position = AdjustClipPosition(position, adjustClipPosition_ms);

                clip.AddOrUpdateType(type);
                if (type == MediaTypeEnum.Image)
                {
                    // Image clips are muted, so they add no sound to the mix.
                    clip.Volume = 0.0;
                }

                // A position at or past the end of the timeline, or an empty list, appends the
                // clip.
                if (m_composition.Clips.Count == 0 || position >= m_composition.Duration)
                {
                    m_composition.Clips.Add(clip);
                }
                else
                {
                    if (position > m_composition.Duration) position = m_composition.Duration;

                    // This looks for a clip that strictly contains the position. For a clip
                    // spanning 4–10 s and a position of 6 s, the clip is split 2 s into its
                    // trimmed length into 4–6 s and 6–10 s. The new clip is then inserted right
                    // after the left part. The split skips its own preview rebuild, which is done
                    // once at the end.
                    selectedClip = m_composition.Clips.FirstOrDefault(x => x.StartTimeInComposition < position && x.EndTimeInComposition > position);
                    if (selectedClip != null)
                    {
                        SplitClip(selectedClip, position - selectedClip.StartTimeInComposition, true);
                        m_composition.Clips.Insert(selectedClip.IndexInComposition() + 1, clip);
                    }
                    else
                    {
                        // No clip contains the position, so it sits on a boundary, and the clip
                        // goes before the first clip starting at or after it.
                        selectedClip = m_composition.Clips.First(x => x.StartTimeInComposition >= position);
                        m_composition.Clips.Insert(selectedClip.IndexInComposition(), clip);
                    }
                }
                // The added clip lengthens the timeline, so the padding still needed to reach the
                // latest background track end is shorter, or none.
                var padding = paddingClips.FirstOrDefault();
                // DefaultIfEmpty keeps Max from throwing when there are no background tracks.
                var audioEndTime = m_composition.BackgroundAudioTracks.Select(x => x.EndTimeInComposition()).DefaultIfEmpty().Max();
                if (padding != null && audioEndTime > m_composition.Duration)
                {
                    // Only the first saved padding clip is reused, trimmed down to the remaining
                    // gap. With 4 s of padding and an added clip of 3 s, 1 s is still needed, so
                    // the end trim grows by 4 − 1 = 3 s. If the new clip already reaches the track
                    // end, the padding is dropped.
                    padding.TrimTimeFromEnd += padding.TrimmedDuration - (audioEndTime - m_composition.Duration);
                    m_composition.Clips.Add(padding);
                }
                UpdateClipIndexes();
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "AddClip", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Splits a clip at an offset measured from its trimmed start, keeping both parts as
        /// neighbours in the list. A zero offset, or one at or past the trimmed length, does
        /// nothing.
        /// </summary>
        public void SplitClip(MediaClip clip, TimeSpan fromStart, bool skipResetStreamSource = false)
        {
            try
            {
                if (fromStart == TimeSpan.Zero || fromStart >= clip.TrimmedDuration) return;
                if (MediaPlayer != null) MediaPlayer.Pause();
                // The clone becomes the right part: for a 6 s clip split at 2 s, it skips 2 more
                // seconds at its start and keeps the last 4 s.
                var cloneWithSplit = clip.Clone();
                cloneWithSplit.UniqueKey(true);
                cloneWithSplit.TrimTimeFromStart += fromStart;
                m_composition.Clips.Insert(clip.IndexInComposition() + 1, cloneWithSplit);
                // The trimmed length is read before the end trim changes: 6 − 2 = 4 s is cut from
                // the end, leaving the original as the first 2 s.
                clip.TrimTimeFromEnd += clip.TrimmedDuration - fromStart;
                UpdateClipIndexes();
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "Split", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Cuts the span from frmStart to frmStart + duration out of a clip. Spans under 33 ms are
        /// ignored, and a span past the source's original length throws, which the catch reports.
        /// </summary>
        public void CropClip(MediaClip clip, TimeSpan frmStart, TimeSpan duration, bool skipResetStreamSource = false)
        {
            try
            {
                if (duration.TotalMilliseconds < 33) return;
                if (frmStart + duration > clip.OriginalDuration)
                {
                    throw new Exception("Crop over limits");
                }
                if (MediaPlayer != null) MediaPlayer.Pause();
                if (duration == TimeSpan.Zero) { SplitClip(clip, frmStart); return; }

                // A crop over the whole clip removes it, from whichever offset.
                if (clip.TrimmedDuration == duration)
                {
                    m_composition.Clips.Remove(clip);
                }
                else if (frmStart == TimeSpan.Zero)
                {
                    clip.TrimTimeFromStart += duration;
                }
                else if (frmStart + duration == clip.TrimmedDuration)
                {
                    clip.TrimTimeFromEnd += duration;
                }
                else
                {
                    // A span in the middle needs two parts. The clone keeps the tail after the
                    // span and the original keeps the head before it. For a 10 s clip cropped by 3
                    // s at 4 s, the clone drops its first 7 s and keeps 3 s. The original's end
                    // trim grows by 10 − 4 = 6 s, so it keeps 4 s, and 7 s remain in total.
                    int count = m_composition.Clips.Count;
                    var cloneWithTrimAtTheEnd = clip.Clone();
                    cloneWithTrimAtTheEnd.TrimTimeFromStart += ((frmStart + duration));
                    m_composition.Clips.Insert(clip.IndexInComposition() + 1, cloneWithTrimAtTheEnd);
                    clip.TrimTimeFromEnd += clip.TrimmedDuration - frmStart;
                    // Exactly one clip must have been inserted; any other count is raised as an
                    // error.
                    if (m_composition.Clips.Count != count + 1)
                        throw new Exception("Unexpected currentTrack count");
                    UpdateClipIndexes();
                }
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "Crop", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Numbers clips by their start time in the composition, starting at 0 for the earliest,
        /// whatever their order in the list.
        /// </summary>
        public void UpdateClipIndexes()
        {
            int index = 0;
            foreach (var clip in m_composition.Clips.OrderBy(x => x.StartTimeInComposition))
            {
                clip.AddOrUpdateIndex(index);
                index++;
            }

            for (int i = 0; i < m_composition.Clips.Count; i++)
            {
                m_composition.Clips[i].IndexInComposition();
            }
        }
        #endregion
        #region Tracks
        /// <summary>
        /// Swaps a track with its neighbour in time by rewriting both Delay values, and returns the
        /// same track, or null on error. There is no move left from the first track or right from
        /// the last.
        /// </summary>
        public async Task<BackgroundAudioTrack> MoveTrack(BackgroundAudioTrack track, MoveDirectionEnum direction, bool skipResetStreamSource = false)
        {
            try
            {
                var prevTrack = GetPrevTrack(track);
                var nextTrack = GetNextTrack(track);
                if (direction == MoveDirectionEnum.left)
                {
                    if (prevTrack == null) return track;
                    // The moving track takes over the earlier track's Delay, and the earlier track
                    // follows it. For example, with prevTrack at delay 0 and a 3 s track, the
                    // track gets delay 0 and prevTrack gets 3 s.
                    TimeSpan newStart = prevTrack.Delay;
                    prevTrack.Delay = newStart + track.TrimmedDuration;
                    track.Delay = newStart;
                }
                else
                {
                    if (nextTrack == null) return track;
                    // The later track takes over this track's Delay, and this track is placed
                    // after it by the later track's trimmed length.
                    TimeSpan newStart = track.Delay;
                    nextTrack.Delay = newStart;
                    track.Delay = newStart + nextTrack.TrimmedDuration;
                }
                UpdateTrackIndexes();
                // When the caller skips the preview reset, the padding clip is not rebuilt either.
                if (!skipResetStreamSource) await AddOrUpdateAudioOnlyClip(skipResetStreamSource: false);
                return track;
            }
            catch (Exception excp)
            {
                RaiseError(excp, "MoveTrack", SeverityType.Sev_Critical);
                return null;
            }
        }

        /// <summary>
        /// Shifts a track later by delta and pushes later tracks only as far as needed to avoid
        /// overlap. The following track is the first one in list order starting at or after this
        /// track's end.
        /// </summary>
        private void SwiftTrackRecursive(BackgroundAudioTrack track, TimeSpan delta)
        {
            try
            {
                var nextTrack = m_composition.BackgroundAudioTracks.FirstOrDefault(x => x.StartTimeInComposition() >= track.EndTimeInComposition());
                if (nextTrack == null)
                {
                    track.Delay = track.Delay + delta;
                    return;
                }
                var nextTrackDelay = nextTrack.StartTimeInComposition() - track.EndTimeInComposition();

                // A gap wider than delta absorbs the whole shift, so only this track moves.
                if (nextTrackDelay > delta)
                {
                    track.Delay = track.Delay + delta;
                }
                else if (nextTrackDelay == TimeSpan.Zero)
                {
                    SwiftTrackRecursive(nextTrack, delta);
                    track.Delay = track.Delay + delta;
                }
                else
                {
                    // The gap absorbs part of the shift; with delta 3 s and a 1 s gap, the next
                    // track is pushed 2 s. A gap equal to delta recurses with a zero shift.
                    SwiftTrackRecursive(nextTrack, delta - nextTrackDelay);
                    track.Delay = track.Delay + delta;
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "SwiftTrackRecursive", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Splits a background track at an offset from its trimmed start and returns the new second
        /// part. The input track is returned when the offset is zero or past the end, and null when
        /// an exception occurs.
        /// </summary>
        public BackgroundAudioTrack SplitTrack(BackgroundAudioTrack track, TimeSpan fromStart, bool skipResetStreamSource = false)
        {
            try
            {
                if (fromStart == TimeSpan.Zero || fromStart >= track.TrimmedDuration) return track;
                if (fromStart < track.StartTimeInComposition() - track.Delay) throw new Exception("Cannot split delay");
                if (MediaPlayer != null) MediaPlayer.Pause();
                var cloneWithSplit = track.Clone();
                cloneWithSplit.UniqueKey(true);
                // The second part starts where the first ends and skips the same amount of source.
                // An 8 s track at delay 2 s split at 3 s gives a clone at delay 5 s lasting 5 s,
                // and the original keeps 3 s.
                cloneWithSplit.Delay = cloneWithSplit.Delay + fromStart;
                cloneWithSplit.TrimTimeFromStart += fromStart;
                m_composition.BackgroundAudioTracks.Insert(track.IndexInComposition() + 1, cloneWithSplit);
                track.TrimTimeFromEnd = track.TrimTimeFromEnd + (track.TrimmedDuration - fromStart);
                UpdateTrackIndexes();
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
                return cloneWithSplit;
            }
            catch (Exception excp)
            {
                RaiseError(excp, "SplitTrack", SeverityType.Sev_Critical);
                return null;
            }
        }

        /// <summary>
        /// Numbers tracks in start-time order and removes overlaps. A track that starts before the
        /// previous one ends has its Delay set to that end. For example, with A spanning 0–5 s and
        /// B starting at 4 s, B gets delay 5 s.
        /// </summary>
        public void UpdateTrackIndexes()
        {
            int index = 0;
            TimeSpan prevEndTime = TimeSpan.Zero;
            // OrderBy sorts all tracks when the loop begins, so Delay changes made inside the loop
            // do not change the iteration order.
            foreach (var audioTrack in m_composition.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition()))
            {
                if (index > 0 && prevEndTime > audioTrack.StartTimeInComposition())
                    audioTrack.Delay = prevEndTime;
                audioTrack.AddOrUpdateIndex(index);
                // The previous end is read after any push, so a chain of overlaps cascades down
                // the list.
                prevEndTime = audioTrack.EndTimeInComposition();
                index++;
            }
        }
        #endregion

        #region Silence
        public void AddSilence(BackgroundAudioTrack track, TimeSpan frmStart, TimeSpan duration)
        {

        }
        #endregion
        #region Effects
        /// <summary>
        /// Maps a toolbar item to an audio effect class id and defers to the overload that takes
        /// that id. Only the fade item is recognized; every other item gives false.
        /// </summary>
        public bool ContainsAudioEffect(BackgroundAudioTrack track, ToolBarItemEnum effect, string property = "", string value = "")
        {
            try
            {
                switch (effect)
                {
                    case ToolBarItemEnum.AudioFade_TR:
                        return ContainsAudioEffect(track, AudioEffectClassIds.FadeEffect.ToClassId(), property, value);
                    default:
                        return false;
                }
            }
            catch (Exception excp)
            {
                RaiseError(excp, "ContainsAudioEffect", SeverityType.Sev_Critical);
                return false;
            }
        }
        #endregion
    }
}
