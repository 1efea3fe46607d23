using LorenzRoxSoftware.Audio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Ralrevia.Base;

namespace MovieMaker
{
    /// <summary>
    /// This is movie maker engine for Windows Phone 8.1
    /// </summary>
    public partial class MovieMakerEngine : Ralrevia.Base
    {
        #region Clips operations

        /// <summary>
        /// Add slow motion effect to the clip
        /// </summary>
        /// <param name="clip">Clip</param>
        /// <param name="timeStretchRate">Time rate</param>
        /// <param name="encodeOnFile">Encode current clip to a file (avoid effect after save crash)</param>
        /// <param name="skipResetStreamSource">Do not reset stream source</param>
        /// <returns>New generated clip (with slow motion effect)</returns>
        public async Task<MediaClip> AddSlowMotionEffect(MediaClip clip, double timeStretchRate, StorageFile encodeOnFile, bool skipResetStreamSource = false)
        {
            MediaClip newClip = clip;

            try
            {
                if (clip != null)
                {
                    if (MediaPlayer != null)
                    {
                        MediaPlayer.Pause();
                    }

                    // pokusime sa najst existujuci video efekt 
                    IVideoEffectDefinition def = clip.VideoEffectDefinitions.FirstOrDefault(x => x is SlowMotionEffectDefinition);

                    if (def != null)
                    {
                        SlowMotionEffectDefinition ef = def as SlowMotionEffectDefinition;

                        if (ef.TimeStretchRate != timeStretchRate)
                        {
                            ef.TimeStretchRate = timeStretchRate;
                        }
                    }
                    else
                    {
                        SlowMotionEffectDefinition ef = new SlowMotionEffectDefinition();
                        ef.TimeStretchRate = timeStretchRate;

                        clip.VideoEffectDefinitions.Add(ef);
                    }

                    // Only rates above 1 are rendered to a new file. For rates of 1 or below the
                    // effect stays on the original clip, and that clip is returned without a
                    // stream reset.
                    if (timeStretchRate > 1)
                    {
                        newClip = null;

                        if (encodeOnFile != null) // musime preenkodovat
                        {
                            MediaComposition renderedComposition;
                            {
                                renderedComposition = new MediaComposition();
                                // A clone is rendered in its own composition, so the clip in the
                                // main composition keeps its place and metadata while the file is
                                // written.
                                MediaClip _clip = clip.Clone();

                                renderedComposition.Clips.Add(_clip);
                            }

                            // vyrenderujem aktualnu situaciu do suboru

                            IAsyncOperationWithProgress<TranscodeFailureReason, double> renderOp = renderedComposition.RenderToFileAsync(encodeOnFile);
                            renderOp.Progress = (info, progress) => { };

                            TranscodeFailureReason renderResult = await renderOp;

                            renderResult.ThrowIfRenderFailed();

                            if (OnChapter != null)
                            {
                                OnChapter(this, new ValueEventArgs<double>(100));
                            }

                            // The index and source path are read before the swap, because the new
                            // clip has to take the old clip's slot and remember where the footage
                            // came from.
                            int index = Extensions.IndexInComposition(clip);
                            string filePath = Extensions.FilePath(clip);

                            newClip = await MediaClip.CreateFromFileAsync(encodeOnFile);

                            {
                                Extensions.AddOrUpdateType(newClip, MediaTypeEnum.Video);

                                Extensions.AddOrUpdateFilePath(newClip, encodeOnFile.Path);
                                Extensions.AddOrUpdateOriginalFilePath(newClip, filePath);
                                Extensions.AddOrUpdateSlowMotionStretchRate(newClip, timeStretchRate);
                            }

                            // Inserting before removing keeps the index valid. Removing first
                            // would shift the later clips and change what the index points at.
                            m_composition.Clips.Insert(index, newClip);
                            m_composition.Clips.Remove(clip);

                            UpdateClipIndexes();
                        }
                    }
                    else
                    {
                        return clip;
                    }
                }
                else
                {
                    return clip;
                }

                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "AddSlowMotionEffect", SeverityType.Sev_Critical);
                return clip;
            }

            // When no file was given for a stretch above 1, the original clip with its updated
            // effect is returned.
            if (newClip == null)
            {
                newClip = clip;
            }

            return await Task.FromResult(newClip);
        }

        #endregion

        #region Tracks operations

        /// <summary>
        /// Add new track
        /// </summary>
        /// <param name="track">New track</param>
        /// <param name="position">Absolute position in timeline</param>
        /// <param name="skipSetMediaSource">Show/hide a new image</param>
        public async Task AddTrack(BackgroundAudioTrack track, TimeSpan position, bool skipSetMediaSource = false, int adjustClipPosition_ms = 100)
        {
            try
            {
                // Tracks shorter than 100 ms after trimming are ignored silently, and so is a null
                // track.
                if (track == null || track.TrimmedDuration.TotalMilliseconds < 100) // too short - cannot be added
                {
                    return;
                }

                if (MediaPlayer != null)
                {
                    MediaPlayer.Pause(); // we are going to edit list collection - pause the preview if running
                }

                // The snap tolerance is never below 33 ms. Smaller or negative values would make
                // snapping to zero or to track edges almost impossible.
                if (adjustClipPosition_ms < 33)
                {
                    adjustClipPosition_ms = 33;
                }

                // A position within the tolerance of zero snaps to the start of the timeline.
                if (position.TotalMilliseconds <= adjustClipPosition_ms) // we start fom the very begining
                {
                    position = TimeSpan.Zero;
                } // autoset to 0
                else
                    if (position >= ( m_composition.Duration - TimeSpan.FromMilliseconds(adjustClipPosition_ms)))
                {
                    if (m_composition.BackgroundAudioTracks.Count == 0)
                    {
                        position = TimeSpan.Zero;
                    } // start on the beginning
                }
                else
                {
                    // Snaps to the first track start or end within the tolerance. Example: with a
                    // 100 ms tolerance, a position of 4.95 s next to a track ending at 5.0 s
                    // becomes 5.0 s.
                    foreach (var item in m_composition.BackgroundAudioTracks) // iterate in tracks list and look for adjustClipPosition offsets position
                    {
                        TimeSpan trackStart = item.StartTimeInComposition(); // absolute start position of the track

                        TimeSpan offsetFromStart = position - trackStart;

                        if (System.Math.Abs(offsetFromStart.TotalMilliseconds) <= adjustClipPosition_ms)
                        {
                            position = trackStart;
                            break;
                        }

                        TimeSpan trackEnd = item.EndTimeInComposition(); // absolute end position of the track

                        TimeSpan offsetFromEnd = position - trackEnd;

                        if (System.Math.Abs(offsetFromEnd.TotalMilliseconds) <= adjustClipPosition_ms)
                        {
                            position = trackEnd;
                            break;
                        }
                    }
                }

                track.AddOrUpdateType(MediaTypeEnum.Track);

                track.Delay = position; // set track delay

                TimeSpan maxTime = TimeSpan.Zero;

                if (m_composition.BackgroundAudioTracks.Count > 0) // we need to know the composition duration
                {
                    // The end of the timeline is the latest start plus trimmed length among
                    // existing tracks. A position at or past that end simply appends.
                    maxTime = m_composition.BackgroundAudioTracks.Max(x => x.StartTimeInComposition() + x.TrimmedDuration);
                }

                // new position is later or we do not hava a track
                if (m_composition.BackgroundAudioTracks.Count == 0 || position >= maxTime)
                {
                    m_composition.BackgroundAudioTracks.Add(track);
                }
                else
                {
                    // Looks for the track whose span [start, start + trimmed length] contains the
                    // position. Both ends are inclusive, so a position that snapped to an edge
                    // matches the earlier track first.
                    BackgroundAudioTrack ctrack = m_composition.BackgroundAudioTracks.FirstOrDefault(x => position >= x.StartTimeInComposition()
                                                                                                           && (position <= (x.StartTimeInComposition() + x.TrimmedDuration)));

                    if (ctrack == null) // we have not found any track (but maybe other track were skipped in place or before this)
                    {
                        m_composition.BackgroundAudioTracks.Add(track);
                    }
                    else // track
                    {
                        if (position >= ctrack.StartTimeInComposition()) // add into middle
                        {
                            // Splits the covering track at the insertion point, then pushes the
                            // split-off tail and every later track right by the new track's
                            // length, so the new track fits in at the next index without overlap.
                            BackgroundAudioTrack ntrack = SplitTrack(ctrack, position - ctrack.StartTimeInComposition(), true); // split adn got new track

                            if (ntrack == null)
                            {
                                return;
                            }

                            // move tracks +1 position
                            SwiftTrackRecursive(ntrack, track.TrimmedDuration);
                            // here we can add new track we know index is free
                            m_composition.BackgroundAudioTracks.Insert(ctrack.IndexInComposition() + 1, track);
                        }
                        else // position if before a track
                        {
                            // check if track duration overlap position in actual track
                            TimeSpan diffPosition = ctrack.StartTimeInComposition() - position;

                            if (diffPosition > track.TrimmedDuration)
                            {
                                m_composition.BackgroundAudioTracks.Insert(ctrack.IndexInComposition(), track);
                            }
                            else // need to crop the track
                            {
                                // Trims the new track so it ends exactly where the next track
                                // starts. Example: a 5 s track placed 2 s before the next track
                                // gets TrimTimeFromEnd increased by 3 s.
                                track.TrimTimeFromEnd += track.TrimmedDuration - diffPosition;
                                m_composition.BackgroundAudioTracks.Insert(ctrack.IndexInComposition(), track);
                            }
                        }
                    }
                }

                UpdateTrackIndexes();

                await AddOrUpdateAudioOnlyClip(true);

                if (!skipSetMediaSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "AddTrack", SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Adjust actual track range
        /// </summary>
        /// <param name="track">Track</param>
        /// <param name="frmStart">Start positoin form track begin</param>
        /// <param name="duration">Duration</param>
        /// <param name="skipResetStreamSource">Skip resource reset</param>
        public async Task CropTrack(BackgroundAudioTrack track, TimeSpan frmStart, TimeSpan duration, bool skipResetStreamSource = false)
        {
            try
            {
                if ((frmStart + duration) > track.TrimmedDuration)
                {
                    throw new Exception("Crop over limits");
                }

                if (MediaPlayer != null)
                {
                    MediaPlayer.Pause(); // we are going to de-sync media player (kind of)
                }

                // A zero duration is passed to SplitTrack with the flag off and returns early, so
                // the audio-only clip is not rebuilt and the stream source is not reset.
                if (duration == TimeSpan.Zero) // remove track
                {
                    SplitTrack(track, frmStart, false); // set duration to zero
                    return;
                }
                else
                {
                    // Cropping from the start moves TrimTimeFromStart forward by duration.
                    // Cropping so the range ends at the end moves TrimTimeFromEnd back by the same
                    // amount.
                    if (frmStart == TimeSpan.Zero) // start from begin
                    {
                        track.TrimTimeFromStart += duration;
                    }
                    else
                    {
                        if (((frmStart) + duration) == track.TrimmedDuration) // on the end
                        {
                            track.TrimTimeFromEnd += duration;
                        }
                        else // some begin
                        {
                            if (track.TrimmedDuration == duration)
                            {
                                m_composition.BackgroundAudioTracks.Remove(track);
                            }
                            else
                            {
                                // For a range in the middle, the track is split at the range's
                                // end, and then duration is trimmed from the end of the original
                                // part.
                                SplitTrack(track, frmStart + duration, true);

                                track.TrimTimeFromEnd += duration;
                            }
                        }
                    }
                }

                await AddOrUpdateAudioOnlyClip(true);

                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "CropTrack", SeverityType.Sev_Critical);
            }
        }
        #endregion
        
        #region Undo/redo

        /// <summary>
        /// Add new undo state based upon actual version of project
        /// </summary>
        public async Task AddUndo(int cont = 0)
        {
            // Reentrant calls are dropped rather than queued, so a snapshot requested while
            // another is being saved is lost.
            if (busyAddingUndo)
            {
                return;
            }

            try
            {
                busyAddingUndo = true;

                int undoLevel = currentUndoLevel + 1;

                // Snapshots at this level and above are deleted first, so any redo branch is
                // discarded once a new state is saved.
                await CleanUndos(undoLevel);
                
                // Snapshot files are named by level, for example level 3 becomes "3._mm".
                // ReplaceExisting overwrites any leftover file with that name.
                string filename = undoLevel + "._mm";

                StorageFile sfile = await undoFld.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

                await SaveProject(sfile); // save project

                // The level counters change only after the save succeeds. On failure, the current
                // level and max level keep their old values.
                currentUndoLevel = undoLevel;

                maxUndoLevel = currentUndoLevel; // new max undo level
            }
            catch (Exception ex)
            {
                RaiseError(ex, "AddUndo", SeverityType.Sev_Critical);
            }
            finally
            {
                busyAddingUndo = false;
            }
        }

        /// <summary>
        /// Revert project into a previous version
        /// </summary>
        /// <param name="deleteAllRedos">Delete all redos</param>
        public async Task Undo(bool deleteAllRedos = false)
        {
            try
            {
                // Undo stops at level 1, because level 0 stands for the empty project and has no
                // file. The level is lowered before the file is loaded, so if the load fails the
                // level is not restored.
                if (currentUndoLevel - 1 > 0) // zero is empty project
                {
                    currentUndoLevel = currentUndoLevel - 1; // set down level

                    StorageFile sfile = await undoFld.GetFileAsync(currentUndoLevel + "._mm");

                    if (sfile != null)
                    {
                        await OpenProject(sfile, false, false);

                        if (deleteAllRedos)
                        {
                            // Optionally removes every snapshot above the restored level so no
                            // redo remains.
                            await CleanUndos(currentUndoLevel + 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "Undo", SeverityType.Sev_Critical);
            }
        }
        #endregion
    }
}
