namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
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
    }
}
