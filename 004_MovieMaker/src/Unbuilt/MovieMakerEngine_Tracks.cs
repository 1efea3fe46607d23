namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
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
    }
}
