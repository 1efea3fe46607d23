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
        bool busyAddingndo;

        public event EventHandler<Ralrevia.ValueEventArgs<double>> OnProgress;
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

        private async void Init(bool setTemporaryFolderUnderVideo = false)
        {
            StorageFolder temp_fld = ApplicationData.Current.TemporaryFolder;
            
            if (setTemporaryFolderUnderVideo)
            {
                try
                {
                    StorageFolder movies_fld = Windows.Storage.KnownFolders.VideosLibrary;
                    temp_fld = await movies_fld.CreateFolderIfNoExist("WindowsMovieMaker");
                }
                catch (Exception ex)
                {
                    temp_fld = ApplicationData.Current.TemporaryFolder;
                } // use phone or TemporaryFolder
            }

            TemporaryFolder = temp_fld;

            undoFld = await TemporaryFolder.CreateFolderIfNoExist(undoFolderName);
            maxUndoLevel = (await undoFld.GetFilesAsync()).Count();
            currentUndoLevel = maxUndoLevel - 1;
        }


        public MediaEncodingProfile GetPreviewEncoder(int width=400, int height=225, int fps=25)
        {
            try
            {
                MediaEncodingProfile profile = m_composition.CreateDefaultEncodingProfile();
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

        public async Task SaveProject(StorageFile file)
        {
#if DEBUG
            Debug.WriteLine("SaveProject");
#endif
            try
            {
                string output = await m_composition.GetStateForPersistence();

                await file.WriteAllText(output);
                return;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "SaveProject", SeverityType.Sev_Critical);
                return;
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

        public async Task OpenProject(StorageFile file, bool skipResetStreamSource = false, bool cleanAllUndos = true)
        {
#if DEBUG
            Debug.WriteLine("OpenProject");
#endif
            try
            {
                if (file != null)
                {
                    m_composition = await MediaComposition.LoadAsync(file);

                    if (!skipResetStreamSource)
                        ResetStreamSource();
                }

                return;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "OpenProject", SeverityType.Sev_Critical);
                return;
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


        public async Task<ImageStream> ExtractFirstClipFrame(MediaClip clip, int maxWidth = 0, int maxHeight = 0)
        {
#if DEBUG
            Debug.WriteLine("ExtractClipAsPreview clip:{0}, width:{1}, height:{2}", clip, maxWidth, maxHeight);
#endif
            try
            {
                if (clip == null)
                {
                    return null;
                }

                BitmapBounds? bounds = null;
                double ratioX;
                double ratioY;
                int newX;
                int newY;

                clip.GetThumbnailAsync((int)(clip.OriginalWidth), (int)(clip.OriginalHeight), new TimeSpan(1), VideoFramePrecision.NearestFrame);

                if (maxWidth > 0 && maxHeight > 0)
                {
                    ratioX = (double)maxWidth / (double)clip.OriginalWidth;
                    ratioY = (double)maxHeight / (double)clip.OriginalHeight;
                    newX = (int)(clip.OriginalWidth * ratioY);
                    newY = (int)(clip.OriginalHeight * ratioY);

                    if (newX <= maxWidth)
                    {
                        bounds =new BitmapBounds()
                        {
                            X = (uint)((maxWidth - newX) / (2 * ratioY)),
                            Y = (uint)0,
                            Width = (uint)(maxWidth / ratioY),
                            Height = (uint)(maxHeight / ratioY)
                        };
                        
                        ImageStream frame= await clip.GetThumbnailAsync(
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                        return frame;
                    }

                    bounds = new BitmapBounds()
                    {
                        X = 0,
                        Y = (uint)((maxHeight - newY) / (2 * ratioX)),
                        Width = (uint)(maxWidth / ratioX),
                        Height = (uint)(maxHeight / ratioX)
                    };

                    ImageStream frame2= await clip.GetThumbnailAsync(
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                    return frame2;
                }

                MediaEncodingProfile profile = m_composition.CreateDefaultEncodingProfile();
                TimeSpan duration = TimeSpan.FromSeconds((double)profile.Video.FrameRate.Denominator / (double)profile.Video.FrameRate.Numerator);
                TimeSpan position = clip.StartTimeInComposition;
                if (position + duration > clip.EndTimeInComposition) position = clip.EndTimeInComposition; // for the last run
                TimeSpan start = clip.StartTrimTime;
                TimeSpan end = start + (position - clip.StartTimeInComposition);
                TimeSpan startTimeInClip = end;

                ImageStream image =  await clip.GetThumbnailAsync(
                                startTimeInClip
                                );
                return image;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "ExtractClipAsPreview", SeverityType.Sev_Critical);
                return null;
            }
        }

        public async Task<ImageStream> ExtractLastClipFrame(MediaClip clip, int maxWidth = 0, int maxHeight = 0)
        {
#if DEBUG
            Debug.WriteLine("ExtractClipAsPreview clip:{0}, width:{1}, height:{2}", clip, maxWidth, maxHeight);
#endif
            try
            {
                if (clip == null)
                {
                    return null;
                }

                BitmapBounds? bounds = null;
                double ratioX;
                double ratioY;
                int newX;
                int newY;

                clip.GetThumbnailAsync((int)(clip.OriginalWidth), (int)(clip.OriginalHeight), new TimeSpan(1), VideoFramePrecision.NearestFrame);

                if (maxWidth > 0 && maxHeight > 0)
                {
                    ratioX = (double)maxWidth / (double)clip.OriginalWidth;
                    ratioY = (double)maxHeight / (double)clip.OriginalHeight;
                    newX = (int)(clip.OriginalWidth * ratioY);
                    newY = (int)(clip.OriginalHeight * ratioY);

                    if (newX <= maxWidth)
                    {
                        bounds = new BitmapBounds()
                        {
                            X = (uint)((maxWidth - newX) / (2 * ratioY)),
                            Y = (uint)0,
                            Width = (uint)(maxWidth / ratioY),
                            Height = (uint)(maxHeight / ratioY)
                        };

                        ImageStream frame = await clip.GetThumbnailAsync(
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                        return frame;
                    }

                    bounds = new BitmapBounds()
                    {
                        X = 0,
                        Y = (uint)((maxHeight - newY) / (2 * ratioX)),
                        Width = (uint)(maxWidth / ratioX),
                        Height = (uint)(maxHeight / ratioX)
                    };

                    ImageStream frame2 = await clip.GetThumbnailAsync(
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                    return frame2;
                }


                ImageStream image = await clip.GetThumbnailAsync(clip.GetClipDuration());
                image.Seek(0);

                return image;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "ExtractClipAsPreview", SeverityType.Sev_Critical);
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

        public async Task ChangeAllImageDuration(TimeSpan duration)
        {
#if DEBUG
            Debug.WriteLine("ChangeAllImageDuration");
#endif
            try
            {
                MediaClip firstClip = m_composition.Clips.FirstOrDefault(x => !x.IsAudioClip());
                if (firstClip == null)
                {
                    return;
                }

                var clips = (from x in m_composition.Clips
                            where x.IsImage()
                            select x).ToList();

                
                foreach (MediaClip targetClip in clips)
                {
                    // change duration
                    
                    StorageFile file = await targetClip.OriginalFileReference.ToStorageFile();

                    if (file != null)
                    {
                        MediaClip newClip = await MediaClip.CreateFromImageFileAsync(
                            file,
                            duration
                            );
                        int index = targetClip.IndexInComposition();
                        TimeSpan position = targetClip.StartTimeInComposition;
                        m_composition.Clips.Remove(targetClip);
                        newClip.IndexInComposition(index);
                        m_composition.Clips.Insert(newClip.IndexInComposition(), newClip);
                    }
                }

                ResetStreamSource();
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "ChangeAllImageDuration", SeverityType.Sev_Critical);
            }
        }

        
        public async Task<ImageStream> ExtractSingleClipFrame(TimeSpan position, int maxWidth = 0, int maxHeight = 0)
        {
#if DEBUG
            Debug.WriteLine("ExtractFrames");
#endif
            try
            {
                BitmapBounds? bounds = null;
                double ratioX;
                double ratioY;
                int newX;
                int newY;

                m_composition.Clips[0].GetThumbnailAsync((int)(m_composition.Clips[0].OriginalWidth), (int)(m_composition.Clips[0].OriginalHeight), new TimeSpan(1), VideoFramePrecision.NearestFrame);

                if (maxWidth > 0 && maxHeight > 0)
                {
                    ratioX = (double)maxWidth / (double)m_composition.Clips[0].OriginalWidth;
                    ratioY = (double)maxHeight / (double)m_composition.Clips[0].OriginalHeight;
                    newX = (int)(m_composition.Clips[0].OriginalWidth * ratioY);
                    newY = (int)(m_composition.Clips[0].OriginalHeight * ratioY);

                    if (newX <= maxWidth)
                    {
                        bounds = new BitmapBounds()
                        {
                            X = (uint)((maxWidth - newX) / (2 * ratioY)),
                            Y = (uint)0,
                            Width = (uint)(maxWidth / ratioY),
                            Height = (uint)(maxHeight / ratioY)
                        };


                        ImageStream frame = await m_composition.Clips[0].GetThumbnailAsync(
                            position,
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                        return frame;
                    }

                    bounds = new BitmapBounds()
                    {
                        X = 0,
                        Y = (uint)((maxHeight - newY) / (2 * ratioX)),
                        Width = (uint)(maxWidth / ratioX),
                        Height = (uint)(maxHeight / ratioX)
                    };

                    ImageStream frame2 = await m_composition.Clips[0].GetThumbnailAsync(
                            position,
                            0,
                            0,
                            VideoFramePrecision.NearestFrame,
                            bounds);
                    return frame2;
                }


                ImageStream image = await m_composition.Clips[0].GetThumbnailAsync(position);

                return image;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex, "ExtractSingleClipFrame", SeverityType.Sev_Critical);
                return null;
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
                TimeSpan position = clip.StartTimeInComposition;
                TimeSpan frameDuration = TimeSpan.FromSeconds (1/(double)fps);

                while (position < clip.StartTimeInComposition.Add(duration) && position<clip.EndTimeInComposition)
                {
                    ImageStream image = await GetThumbnailAsync(clip, position);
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

                if (Clips.Count <= IndexInComposition(clip))
                {
                    return null;
                }

                AddRotation(Clips[IndexInComposition(clip)], VideoRotation.Clockwise90Degrees);

                return null;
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
