using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Storage;
using Windows.Storage.Streams;
using Ralrevia;

namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
        /// <summary>
        /// Remove a track from the composition
        /// </summary>
        public async Task RemoveTrack(BackgroundAudioTrack track, bool skipResetStreamSource = false)
        {
            try
            {
                var index = track.IndexInComposition();
                if (m_composition.BackgroundAudioTracks.Contains(track))
                {
                    // Playback is paused before the composition is changed, so the player never
                    // runs over a composition that is being edited.
                    if (MediaPlayer != null)
                        MediaPlayer.Pause();

                    m_composition.BackgroundAudioTracks.Remove(track);
                    UpdateTrackIndexes();

                    // The silent placeholder picture is resized to the remaining music, or removed
                    // when no music is left. This only has an effect when the project is audio
                    // only.
                    await AddOrUpdateAudioOnlyClip(true);
                    if (skipResetStreamSource == false)
                        ResetStreamSource();
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "RemoveTrack", SeverityType.Sev_Critical);
            }
        }


        /// <summary>
        /// Remove a clip from the composition
        /// </summary>
        public async Task RemoveClip(MediaClip clip, bool skipResetStreamSource = false)
        {
            try
            {
                if (m_composition.Clips.Contains(clip))
                {
                    if (MediaPlayer != null)
                        MediaPlayer.Pause();

                    m_composition.Clips.Remove(clip);
                    UpdateClipIndexes();

                    // A placeholder is only needed once no picture clips remain. While real clips
                    // exist, the music does not drive the project length.
                    if (Clips.Count == 0)
                        await AddOrUpdateAudioOnlyClip(true);

                    if (skipResetStreamSource == false)
                        ResetStreamSource();
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "RemoveClip", SeverityType.Sev_Critical);
            }
        }




        /// <summary>
        /// Add or update a black clip with custom audioTrack that is the size of the composition
        /// </summary>
        public async Task AddOrUpdateAudioOnlyClip(Boolean adjustClipPosition, Boolean skipResetStreamSource = false)
        {
            try
            {
                if (!IsAudioOnly)
                    return;

                // With no music left, the placeholder audio clips are dropped and nothing new is
                // built.
                if (m_composition.BackgroundAudioTracks.Count == 0)
                {
                    // remove all clips if where audio only
                    foreach (MediaClip clip in m_composition.Clips.Where(x => x.IsAudioClip()).ToList())
                        m_composition.Clips.Remove(clip);
                    return;
                }

                var resetStream = false;

                // make sure all tracks start at 0.0
                var minStart = m_composition.BackgroundAudioTracks.Min(x => x.Delay);
                // Tracks are shifted together so the earliest one starts at zero, keeping their
                // spacing. For example, delays of 2s and 5s become 0s and 3s.
                if (minStart.TotalMilliseconds > 0.0)
                {
                    foreach (var track in m_composition.BackgroundAudioTracks)
                        track.Delay -= minStart;
                    // The reset is held back so that AddClip does not reset. A single reset then
                    // happens after the new placeholder is added.
                    if (skipResetStreamSource == false)
                    {
                        resetStream = true;
                        skipResetStreamSource = true;
                    }
                }


                // get the duration 
                var maxEnd = m_composition.BackgroundAudioTracks.Max(x => x.EndTimeInComposition());
                // The length is the later of the furthest track end and the sum of trimmed
                // durations. For example, tracks at 0–4s and 2–5s give a maxEnd of 5s and a sum of
                // 7s, so the placeholder is 7s.
                var sumDur = TimeSpan.FromMilliseconds(m_composition.BackgroundAudioTracks.Sum(x => x.TrimmedDuration.TotalMilliseconds));
                if (sumDur > maxEnd)
                    maxEnd = sumDur;

                // if the clip is the same size as the composition, do nothing
                if (m_composition.Clips.Count > 0 && maxEnd == m_composition.Duration)
                    return;

                // Every clip is removed so that exactly one placeholder is left at position zero.
                m_composition.Clips.Clear();

                var clip = await CreateFooAudioOnlyClip(maxEnd);
                this.AddClip(clip, TimeSpan.Zero, MediaTypeEnum.Image, skipResetStreamSource, 100);
                if (resetStream)
                    this.ResetStreamSource();
            }
            catch (Exception ex)
            {
                RaiseError(ex, "AddOrUpdateAudioOnlyClip", SeverityType.Sev_Critical);
            }
        }

        private StorageFile audioOnlyClipFile;

        public async Task<MediaClip> CreateFooAudioOnlyClip(TimeSpan duration)
        {
            try
            {
                // The asset file is looked up once and reused for each new placeholder.
                if (this.audioOnlyClipFile == null)
                    this.audioOnlyClipFile = await Windows.Storage.StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///Assets/images/audioonly.png"));
                var clip = await MediaClip.CreateFromImageFileAsync(this.audioOnlyClipFile, duration);
                clip.AddOrUpdateFilePath(this.audioOnlyClipFile.Path);
                // Volume is zero so the placeholder adds no sound over the music.
                clip.Volume = 0.0;
                return clip;
            }
            catch (Exception ex)
            {
                RaiseError(ex, "CreateFooAudioOnlyClip", SeverityType.Sev_Critical);
            }
            // When creation fails, the error is raised and null is returned.
            return null;
        }



        /// <summary>
        /// Move the track one step in the given direction.
        /// The last track moved right goes to the end of the composition, the first track moved left goes to the start.
        /// If there is a gap to the neighbouring track, the track is moved up against it,
        /// otherwise the track swaps places with its neighbour.
        /// </summary>
        /// <param name="track">track to use</param>
        /// <param name="direction">direction to use</param>
        /// <param name="skipResetStreamSource">reset or not, usually use this on the last moves in a series of moves</param>
        /// <returns>track being moved, null if the track is not in the composition</returns>
        public async Task<BackgroundAudioTrack> Move(BackgroundAudioTrack track, MoveDirectionEnum direction, bool skipResetStreamSource)
        {
            try
            {
                if (m_composition.BackgroundAudioTracks.Contains(track))
                {
                    if (MediaPlayer != null)                    
                        MediaPlayer.Pause();                                       

                    var tracks = m_composition.BackgroundAudioTracks.OrderBy(x => x.StartTimeInComposition());

                    // special cases
                    if (track == tracks.ElementAt(tracks.Count() - 1) && direction == MoveDirectionEnum.right) // last clip, move it to the end
                    {
                        // The end of the last track is aligned with the end of the composition.
                        // For example, a 60s composition and a 10s track give a delay of 50s.
                        track.Delay = m_composition.Duration - track.TrimmedDuration;
                    }
                    else if (direction == MoveDirectionEnum.left && track == tracks.ElementAt(0)) // first clip, move it to the start
                    {
                        track.Delay = TimeSpan.Zero;
                    }
                    else if (direction == MoveDirectionEnum.right)
                    {
                        var nextTrack = GetNextTrack(track);
                        if (nextTrack == null)
                            return track; // do nothing as clip is already at the end

                        // When there is a gap, the track slides right until its end touches the
                        // next track's start.
                        if (nextTrack.StartTimeInComposition() > track.EndTimeInComposition())
                        {
                            // add to end
                            track.Delay = nextTrack.StartTimeInComposition() - track.TrimmedDuration;
                        }
                        else
                        {
                            // When the tracks touch or overlap, they swap places. The neighbour
                            // takes the track's old start, and the track starts where the
                            // neighbour now ends. For example, a track at 0–10s and a neighbour at
                            // 10–15s become a neighbour at 0–5s and a track at 5–15s.
                            nextTrack.Delay = track.Delay;
                            track.Delay = nextTrack.EndTimeInComposition();
                        }
                    }
                    else // MoveDirectionEnum.Left
                    {
                        var prevTrack = GetPrevTrack(track);
                        if (prevTrack == null)
                            return track; // do nothing as clip is already at the start

                        // When there is a gap, the track slides left until its start touches the
                        // previous track's end.
                        if (prevTrack.EndTimeInComposition() < track.StartTimeInComposition())
                        {
                            // add to start
                            track.Delay = prevTrack.EndTimeInComposition();
                        }
                        else
                        {
                            // The tracks swap places. The track takes the previous track's start,
                            // and the previous track follows right after the moved track.
                            track.Delay = prevTrack.Delay;
                            prevTrack.Delay = track.EndTimeInComposition();
                        }
                    }
                    UpdateTrackIndexes();


                    await AddOrUpdateAudioOnlyClip(true);
                    if (skipResetStreamSource == false)
                        ResetStreamSource();
                    return track;
                }
                // Null means the track is not in the composition. After an exception the track is
                // returned instead.
                return null;
            }
            catch (Exception ex)
            {
                RaiseError(ex, "MoveTrack", SeverityType.Sev_Critical);
            }
            return track;
        }

        /// <summary>
        /// Adjust an position of a track
        /// Used from slider, prohibits setting an position where it would clip another track
        /// used for dragging
        /// This function by design 
        /// * doesnt not reset the stream soruce without "asking"(skipSetMediaSource) and leaves that up to the caller, 
        /// * updates clips position
        /// </summary>
        public async Task SetPositionForTrack(
            BackgroundAudioTrack track,
            TimeSpan position,
            bool skipSetMediaSource,
            int adjustClipPosition_ms = 100)
        {
            try
            {
                // The margin is given in milliseconds, so the default of 100 becomes a 100ms
                // TimeSpan.
                TimeSpan dur = TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond * adjustClipPosition_ms);
                // When no track ends after the requested position, the track is shifted toward the
                // end of the composition, minus the margin. The method then returns without
                // reordering or resetting.
                if (!m_composition.BackgroundAudioTracks.Any(x => x.EndTimeInComposition() > position))
                {
                    var adjustPosition = m_composition.Duration - (position + track.TrimmedDuration);
                    if (adjustPosition.TotalMilliseconds != 0.0)
                    {
                        track.Delay += m_composition.Duration - (position + track.TrimmedDuration) - dur;
                    }
                    return;
                }

                // This exception is caught below and reported through RaiseError, so callers never
                // see it thrown.
                if (skipSetMediaSource == true)              
                    throw new Exception("SetPositionForClip cannot be used with skipSetMediaSource = true");
                

                track.Delay = position;
                // After the delay is set directly, the other tracks are adjusted around this
                // track.
                await this.AdjustTracks(track);

                UpdateTrackIndexes();
            }
            catch (Exception ex)
            {
                RaiseError(ex, "SetPositionForTrack", SeverityType.Sev_Critical);
            }
        }
    }
}
