using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using System.Diagnostics;
using Windows.UI.Xaml.Controls;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Media.Core;
using Windows.Media.Effects;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Ralrevia;
using Ralrevia.Base;
using Lumia.Imaging;

namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
        MediaComposition m_composition = new MediaComposition();
        LumiaFilter filterEngine = new LumiaFilter();

        MediaEncodingProfile currentMediaEncodingProfile;
        bool busy;
        StorageFile audioOnlyClipFile;
        StorageFolder undoFld;
        int currentUndoLevel;
        int maxUndoLevel;
        bool busyAddingUndo;

        public event EventHandler<ValueEventArgs<double>> OnProgress;
        public event EventHandler<ValueEventArgs<double>> OnChapter;
        // the listener of the renders this engine runs (AddRotation, MergeClips)
        EventHandler<ValueEventArgs<double>> m_parentHandler { get { return OnProgress; } }
        public MediaElement MediaPlayer { get; set; }

        public TimeSpan Duration { get { return m_composition.Duration; } }
        public StorageFolder TemporaryFolder { get; private set; }
        public bool IsEmpty { get{ return MediaPlayer == null || (m_composition.Clips.Count + m_composition.BackgroundAudioTracks.Count)==0; } }
        public IList<MediaClip> Clips { get { return m_composition.Clips; } }
        public IList<BackgroundAudioTrack> BackgroundAudioTracks { get { return m_composition.BackgroundAudioTracks; } }
        public bool IsAudioOnly
        {
            get
            {
                if (!IsEmpty)
                {
                    MediaClip clipWithVideo = Clips.FirstOrDefault(x => !x.IsAudioClip());
                    return clipWithVideo == null;
                }
                else
                    return false;
            }
        }

        object myLock = new object();

        public MovieMakerEngine(MediaElement mediaElement, bool setTemporaryFolderUnderVideo = false)
        {
            MediaPlayer = mediaElement;
            Init(setTemporaryFolderUnderVideo);
        }


        public MediaEncodingProfile GetPreviewEncoder(int width=400, int height=225, int fps=25)
        {
            try
            {
                MediaEncodingProfile profile = m_composition.CreateDefaultEncodingProfile();
                profile.Video.Width = (uint)width;
                profile.Video.Height = (uint)height;
                profile.Video.FrameRate.Denominator = 1;
                profile.Video.FrameRate.Numerator = (uint)fps;

                currentMediaEncodingProfile = profile;

                return profile;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "GetPreviewEncoder", SeverityType.Sev_Critical);
                App.DisplayMessage(ex, "GetPreviewEncoder");
                return null;
            }
        }
        
        public TimeSpan GetFrameDuration(TimeSpan position)
        {
            try
            {
                MediaEncodingProfile profile = m_composition.CreateDefaultEncodingProfile();
                TimeSpan output = TimeSpan.FromSeconds((double)profile.Video.FrameRate.Denominator / (double)profile.Video.FrameRate.Numerator);
                return output;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "GetFrameDuration", SeverityType.Sev_Critical);
                return TimeSpan.FromMilliseconds(33); // 30 fps presumed
            }
        }


        public void CheckIndexes()
        {
            try
            {
                if (m_composition.Clips.Count > 0)
                {
                    int maxIndex = m_composition.Clips.Max(x => x.IndexInComposition());
                    if (maxIndex != m_composition.Clips.Count - 1)
                    {
                        UpdateClipIndexes();
                    }
                }

                if (m_composition.BackgroundAudioTracks.Count > 0)
                {
                    int maxIndex = m_composition.BackgroundAudioTracks.Max(x => x.IndexInComposition());
                    if (maxIndex != m_composition.BackgroundAudioTracks.Count - 1)
                    {
                        UpdateTrackIndexes();
                    }
                }


            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "CheckIndexes", SeverityType.Sev_Critical);
            }
        }

        public void PostPoneAllTracks(TimeSpan duration)
        {
            try
            {
                foreach (BackgroundAudioTrack track in m_composition.BackgroundAudioTracks)
                {
                    track.Delay = track.Delay + duration;
                }

            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "PostPoneAllTracks", SeverityType.Sev_Critical);
                
            }
        }

        public MediaEncodingProfile GetNativeResolution()
        {
#if DEBUG
            Debug.WriteLine("GetNativeResolution");
#endif
            try
            {
                MediaEncodingProfile profile = m_composition.CreateDefaultEncodingProfile();

                return profile;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "GetNativeResolution", SeverityType.Sev_Critical);
                return null;
            }
        }

        public IAsyncOperationWithProgress<TranscodeFailureReason, double> RenderToMP4Async(StorageFile destination, VideoEncodingQuality videoEncodingQuality = VideoEncodingQuality.Auto, MediaTrimmingPreference mediaTrimmingPreference = MediaTrimmingPreference.Precise, bool muted = false)
        {
#if DEBUG
            Debug.WriteLine("RenderToMP4Async file:{0}", destination);
#endif
            try
            {
                if (MediaPlayer != null)
                {
                    MediaPlayer.Pause();
                }

                MediaEncodingProfile profile;
                if (muted)
                {
                    profile = m_composition.CreateDefaultEncodingProfile();
                    profile.Audio = null;
                    return m_composition.RenderToFileAsync(destination, mediaTrimmingPreference, profile);
                }

                if (videoEncodingQuality == VideoEncodingQuality.Auto)
                {
                    return m_composition.RenderToFileAsync(destination);
                }
                else
                {
                    profile = MediaEncodingProfile.CreateMp4(videoEncodingQuality);
                    return m_composition.RenderToFileAsync(destination, mediaTrimmingPreference, profile);
                }
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "RenderToMP4Async", SeverityType.Sev_Critical);
                return null;
            }
        }

        public IAsyncOperationWithProgress<TranscodeFailureReason, double> RenderToMP4Async(StorageFile destination, MediaEncodingProfile encoder, MediaTrimmingPreference mediaTrimmingPreference = MediaTrimmingPreference.Precise)
        {
#if DEBUG
            Debug.WriteLine("RenderToMP4Async destination:{0}", destination);
#endif
            try
            {
                if (MediaPlayer != null)
                {
                    MediaPlayer.Pause();
                }

                try
                {
                    if (encoder == null)
                    {
                        return m_composition.RenderToFileAsync(destination);
                    }
                    else
                    {
                        return m_composition.RenderToFileAsync(destination, mediaTrimmingPreference, encoder);
                    }
                }
                catch (Exception ex)
                {
                    if (encoder == null)
                        throw ex;
                }
                return m_composition.RenderToFileAsync(destination); // try autoencoding
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "RenderToMP4Async", SeverityType.Sev_Critical);
                return null;
            }
        }

        public IAsyncOperationWithProgress<TranscodeFailureReason, double> RenderAsMp3Async(IStorageFile destination, AudioEncodingFormat format = AudioEncodingFormat.MP3, AudioEncodingQuality audioEncodingQuality= AudioEncodingQuality.Auto, MediaTrimmingPreference mediaTrimmingPreference = MediaTrimmingPreference.Precise)
        {
#if DEBUG
            Debug.WriteLine("RenderAsMp3Async fileClient:{0}", destination);
#endif
            try
            {
                if (MediaPlayer != null)
                {
                    MediaPlayer.Pause();
                }

                if (audioEncodingQuality == AudioEncodingQuality.Auto)
                    audioEncodingQuality = AudioEncodingQuality.High;


                MediaEncodingProfile profile = null;

                profile = MediaEncodingProfile.CreateM4a(audioEncodingQuality);

                var ret= m_composition.RenderToFileAsync(destination, mediaTrimmingPreference, profile);

                return ret;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "RenderAsMp3Async", SeverityType.Sev_Critical);
                return null;
            }
        }



        public void MuteAllClips()
        {
#if DEBUG
            Debug.WriteLine("MuteAllClips");
#endif
            try
            {
                foreach (var clip in m_composition.Clips)
                {
                    // mute clip
                    clip.Volume = 0.0;
                }

                ResetStreamSource();
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "MuteAllClips", SeverityType.Sev_Critical);
            }
        }


        public async Task<List<ImageStream>> ExtractClipFrames(MediaClip clip, TimeSpan positionFromStart, TimeSpan duration, int width = 0, int height = 0, int fps=30)
        {
#if DEBUG
            Debug.WriteLine("ExtractFrames");
#endif
            try
            {
                List<ImageStream> images = new List<ImageStream>();
                TimeSpan position = clip.StartTimeInComposition + positionFromStart;
                TimeSpan frameDuration = TimeSpan.FromSeconds (1/(double)fps);

                while (position < clip.StartTimeInComposition.Add(positionFromStart + duration) && position<clip.EndTimeInComposition)
                {
                    ImageStream image = await m_composition.GetThumbnailAsync(position, width, height, VideoFramePrecision.NearestFrame);
                    images.Add(image);
                    position = position.Add(frameDuration);
                }

                return images;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "ExtractSingleClipFrame", SeverityType.Sev_Critical);
                return null;
            }
        }



        public MediaStreamSource GeneratePreviewMediaStreamSource(int width= 400, int height= 235)
        {
#if DEBUG
            Debug.WriteLine("GeneratePreviewMediaStreamSource");
#endif
            if (m_composition.Clips.Count == 0 && m_composition.BackgroundAudioTracks.Count == 0)
            {
                throw new Exception("no added MediaPlayer");
            }

            if (width == 0) width = 400;
            if (height == 0) height = 235;

            MediaStreamSource mediaStreamSource = m_composition.GeneratePreviewMediaStreamSource(width, height);
            return mediaStreamSource;
        }

        /// <summary>
        /// Progress of a render, passed on to OnProgress.
        /// </summary>
        void OnProgressHandler(IAsyncOperationWithProgress<TranscodeFailureReason, double> asyncInfo, double progress)
        {
            if (m_parentHandler != null)
                m_parentHandler(this, new ValueEventArgs<double>(progress));
        }

        public MediaComposition GetComposition()
        {
            return m_composition;
        }

        public void AddRotation(MediaClip clip, Windows.Media.Capture.VideoRotation rotation)
        {
#if DEBUG
            Debug.WriteLine("AddRotation");
#endif
            try
            {
                Guid effect = new Guid("C380465D-2271-428C-9B83-ECEA3B4A85C1");
                int rotationMF = ConvertVideoRotationToMFRotation(rotation);

                PropertySet configuration = new PropertySet();
                configuration.Add("rotation", PropertyValue.CreateInt32(rotationMF));
                VideoEffectDefinition effectDef = new VideoEffectDefinition(effect.ToString(), configuration);
                clip.VideoEffectDefinitions.Add(effectDef);
                
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "AddRotation", SeverityType.Sev_Critical);
            }
        }

        public async Task<MediaClip> RotateClip(MediaClip clip, StorageFile file, bool skipResetStreamSource=false)
        {
#if DEBUG
            Debug.WriteLine("RotateClip");
#endif
            try
            {
                if (clip == null)
                {
                    return null;
                }

                if (Clips.Count <= clip.IndexInComposition())
                {
                    return null;
                }

                return await AddRotation(Clips[clip.IndexInComposition()], file, skipResetStreamSource);
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "RotateClip", SeverityType.Sev_Critical);
                return null;
            }
        }

        private MediaClip GetNextClip(MediaClip clip)
        {
#if DEBUG
            Debug.WriteLine("GetNextClip");
#endif
            try
            {
                return m_composition.Clips.OrderBy(x => x.StartTimeInComposition).FirstOrDefault(x => x.StartTimeInComposition > clip.StartTimeInComposition);
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "GetNextClip", SeverityType.Sev_Critical);
                return null;
            }
        }

        private BackgroundAudioTrack GetTrack(TimeSpan position, int timelineIndex)
        {
#if DEBUG
            Debug.WriteLine("GetTrack");
#endif
            try
            {
                BackgroundAudioTrack result;

                TimeSpan position2 = position + TimeSpan.FromMilliseconds(1);
                result = m_composition.BackgroundAudioTracks.Where(x => x.IndexInComposition() == timelineIndex)
                    .OrderBy(x => x.StartTimeInComposition())
                    .FirstOrDefault(x => x.StartTimeInComposition() <= position2 && x.EndTimeInComposition() >= position2);

                if (result == null)
                {
                    result = m_composition.BackgroundAudioTracks.Where(x => x.IndexInComposition() == timelineIndex)
                        .OrderBy(x => x.StartTimeInComposition())
                        .FirstOrDefault(x => x.StartTimeInComposition() <= position && x.EndTimeInComposition() >= position);
                }
                return result;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "GetTrack", SeverityType.Sev_Critical);
                return null;
            }
        }

    }
}
