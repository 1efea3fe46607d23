namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
        /// <summary>
        /// Replaces the inclusive index range with a single clip made from the file. Removal runs
        /// from high to low so that removing an item never shifts an index still to be removed.
        /// </summary>
        public async Task<MediaClip> MergeClips(int fromIndexIncluded, int toIndexIncluded, StorageFile file, bool skipResetStreamSource = false)
        {
            MediaClip mergedClip = await MediaClip.CreateFromFileAsync(file);
            for (int i = toIndexIncluded; i >= fromIndexIncluded; i--)
            {
                m_composition.Clips.RemoveAt(i);
            }
            // The merged clip goes where the first removed clip was.
            m_composition.Clips.Insert(fromIndexIncluded, mergedClip);
            UpdateClipIndexes();
            if (!skipResetStreamSource)
            {
                ResetStreamSource();
            }
            return mergedClip;
        }

        /// <summary>
        /// Trims the track and then rebuilds the padding, because the latest track end may have
        /// moved.
        /// </summary>
        public async Task TrimTrack(BackgroundAudioTrack Track, TimeSpan fromStart, TimeSpan fromEnd, bool skipResetStreamSource = false)
        {
            BackgroundAudioTrack prevTrack = null;
            BackgroundAudioTrack nextTrack = null;
            try
            {
                if (!m_composition.BackgroundAudioTracks.Contains(Track)) return;
                if (MediaPlayer != null) MediaPlayer.Pause();
                prevTrack = GetPrevTrack(Track);
                nextTrack = GetNextTrack(Track);
                Track.TrimTimeFromStart += fromStart;
                Track.TrimTimeFromEnd += fromEnd;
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
                RaiseError(excp, "TrimTrack", Ralrevia.SeverityType.Sev_Critical);
            }
        }

        /// <summary>
        /// Removing a track may shorten the padding or remove it.
        /// </summary>
        public async Task RemoveTrack(BackgroundAudioTrack track, bool skipResetStreamSource = false)
        {
            BackgroundAudioTrack prevTrack = null;
            BackgroundAudioTrack nextTrack = null;
            try
            {
                if (!m_composition.BackgroundAudioTracks.Contains(track)) return;
                prevTrack = GetPrevTrack(track);
                nextTrack = GetNextTrack(track);
                m_composition.BackgroundAudioTracks.Remove(track);
                if (skipResetStreamSource)
                {
                    await AddOrUpdateAudioOnlyClip(skipResetStreamSource: true);
                }
                else
                {
                    await AddOrUpdateAudioOnlyClip(skipResetStreamSource: false);
                }
            } 
            catch(Exception excp)
            {
                RaiseError(excp, "RemoveTrack", Ralrevia.SeverityType.Sev_Critical);
            }
        }

        public async Task<MediaClip> CreateFooAudioOnlyClip(TimeSpan duration)
        {
            FlashAlertControlHelper.EntryPoint(l().T("It may take a while depending on the audio duration."));
            try
            {
                // The padding file always has the same name and replaces the previous one, so only
                // one padding clip file exists in the temp folder at a time.
                StorageFile studTempStorageFile = await Launcher.MMTempFolder.CreateFileAsync("stud.wav", CreationCollisionOption.ReplaceExisting);
                // The sample count is 44100 per second times the padding length; for a 2.5 second
                // gap that is 44100 * 2.5 = 110250 samples.
                WavGenerator.Generate(studTempStorageFile.Path, WavGenerator.ToByteArray((float)(44100 * ((double)duration.TotalMilliseconds / 1000))));
                MediaClip retVal = await MediaClip.CreateFromFileAsync(studTempStorageFile);
                return retVal;
            }
            catch (Exception excp)
            {
                // Failures are reported and turned into a null clip, so callers such as the audio
                // padding step must treat null as "no padding clip was made".
                RaiseError(excp, "CreateFooAudioOnlyClip", Ralrevia.SeverityType.Sev_Critical);
                return null;
            }
        }

        /// <summary>
        /// Places a track at the snapped position and shifts later tracks right by its length so
        /// they do not overlap. The player is not refreshed here, and skipSetMediaSource is not
        /// used.
        /// </summary>
        public async Task AddTrack(BackgroundAudioTrack track, TimeSpan position, bool skipSetMediaSource = false, int adjustClipPosition_ms = 100)
        {
            try
            {
                if (MediaPlayer != null) MediaPlayer.Pause();
                position = AdjustClipPosition(position, adjustClipPosition_ms);
                if (position > m_composition.Duration) position = m_composition.Duration;
                BackgroundAudioTrack nextTrack = m_composition.BackgroundAudioTracks.FirstOrDefault(x => x.StartTimeInComposition() >= position);
                track.Delay = position;
                // Tracks after the position are pushed before the new track is added, so the new
                // track is not picked up in that chain.
                if (nextTrack != null) this.SwiftTrackRecursive(nextTrack, track.TrimmedDuration);
                m_composition.BackgroundAudioTracks.Add(track);
                // The index is the list position of nextTrack, or the track count after the new
                // track was added when there is no next track.
                int index = 0;
                foreach (var backgdTrack in m_composition.BackgroundAudioTracks)
                {
                    if ((nextTrack != null && backgdTrack == nextTrack))
                    {
                        break;
                    }
                    index++;
                }
                track.AddOrUpdateIndex(index);
                await Task.FromResult(0);
            }
            catch (Exception excp)
            {
                RaiseError(excp, "AddTrack", Ralrevia.SeverityType.Sev_Critical);
            }
        }

        public async Task CropTrack(BackgroundAudioTrack track, TimeSpan frmStart, TimeSpan duration, bool skipResetStreamSource = false)
        {
            try
            {
                if (duration.TotalMilliseconds < 33) return;
                if (frmStart + duration > track.OriginalDuration)
                {
                    throw new Exception("Crop over limits");
                }
                if (MediaPlayer != null) MediaPlayer.Pause();

                if (frmStart == TimeSpan.Zero)
                {
                    track.TrimTimeFromStart += duration;
                }
                else if (frmStart + duration == track.TrimmedDuration)
                {
                    track.TrimTimeFromEnd += duration;
                }
                else if (track.TrimmedDuration == duration)
                {
                    m_composition.BackgroundAudioTracks.Remove(track);
                }
                else
                {
                    int count = m_composition.BackgroundAudioTracks.Count;
                    var cloneWithTrimAtTheEnd = track.Clone();
                    // For a middle cut, the clone's Delay is not shifted, so it starts at the
                    // original start until UpdateTrackIndexes moves overlapping tracks after their
                    // predecessors.
                    cloneWithTrimAtTheEnd.TrimTimeFromStart += ((frmStart + duration));
                    m_composition.BackgroundAudioTracks.Insert(track.IndexInComposition() + 1, cloneWithTrimAtTheEnd);
                    track.TrimTimeFromEnd = track.TrimTimeFromEnd + (track.TrimmedDuration - frmStart);
                    if (m_composition.BackgroundAudioTracks.Count != count + 1)
                        throw new Exception("Unexpected currentTrack count");
                    UpdateTrackIndexes();
                }
                if (!skipResetStreamSource)
                {
                    ResetStreamSource();
                }
                await Task.FromResult(0);
            }
            catch (Exception excp)
            {
                RaiseError(excp, "CropTrack", Ralrevia.SeverityType.Sev_Critical);
            }
        }
    }
}
