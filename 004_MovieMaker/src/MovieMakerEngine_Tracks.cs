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
using Ralrevia.Base;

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
                        track.Delay = position + adjustPosition - dur;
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

        /// <summary>
        /// After the track's Delay was set, pushes right the following track it now overlaps (and,
        /// through SwiftTrackRecursive, the ones behind it), so no track is clipped.
        /// </summary>
        private Task AdjustTracks(BackgroundAudioTrack track)
        {
            var nextTrack = m_composition.BackgroundAudioTracks
                .Where(x => x != track && x.StartTimeInComposition() >= track.StartTimeInComposition())
                .OrderBy(x => x.StartTimeInComposition())
                .FirstOrDefault();
            if (nextTrack != null && nextTrack.StartTimeInComposition() < track.EndTimeInComposition())
                SwiftTrackRecursive(nextTrack, track.EndTimeInComposition() - nextTrack.StartTimeInComposition());
            return Task.FromResult(0);
        }
    }
}
