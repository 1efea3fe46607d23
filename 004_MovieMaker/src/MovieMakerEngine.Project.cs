/*
 * Loads, saves and edits the media-composition project held in m_composition, and captures preview
 * frames from it. Init prepares an undo folder, a working folder and a placeholder image for
 * audio-only clips. SaveProject and OpenProject write and read m_composition, and each calls
 * CheckIndexes before any other work. Exceptions are passed to RaiseError as critical rather than
 * rethrown, so callers' tasks complete even on failure. Init is async void and cannot be awaited,
 * so undoFld, TemporaryFolder and audioOnlyClipFile may still be unset just after it returns.
 */
using System;
using System.Linq;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media;
using Windows.Media.Editing;
using Windows.UI.Xaml.Controls;
using Windows.UI;
using System.Xml.Serialization;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.Media.Core;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;
using Windows.Media;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.Media.Effects;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Security.Authentication.OnlineId;
using Windows.System.UserProfile;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Core;
using Ralrevia.Base;

namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {              
        /// <summary>
        /// With OpenIfExists, repeated calls reuse existing folders, and undoFld is only looked up
        /// while it is still null.
        /// </summary>
        public async void Init(bool setTemporaryFolderUnderVideo=false)
        {
            try
            {
                if (undoFld == null)
                {      
                    undoFld = await Windows.Storage.ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos",
                          Windows.Storage.CreationCollisionOption.OpenIfExists); 
                }            

                // False puts the working folder under the app's local data; true puts it in the
                // user's Videos library.
                if(!setTemporaryFolderUnderVideo)
                    TemporaryFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);
                else
                    TemporaryFolder = await Windows.Storage.KnownFolders.VideosLibrary.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);

                audioOnlyClipFile = await StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///Assets/images/audioonly.png"));
            }
            catch (Exception ex)
            {
                RaiseError(ex, "Init", SeverityType.Sev_Critical);
            }
        }
        /// <summary>
        /// The returned task does not fault on a failed save, because the error is reported through
        /// RaiseError instead.
        /// </summary>
        public async Task SaveProject(Windows.Storage.StorageFile file)
        {
            try
            {
                CheckIndexes();
                await m_composition.SaveAsync(file);
            }
            catch (Exception ex)
            {
                RaiseError(ex, "SaveProject", SeverityType.Sev_Critical);
            }            
        }   
        public async Task OpenProject(Windows.Storage.StorageFile file, bool skipResetStreamSource=false, bool cleanAllUndos=false)
        {
            try
            {
                MediaPlayer.Source = null;

                m_composition = await MediaComposition.LoadAsync(file);
                
                CheckIndexes();

                // An opened project becomes the first snapshot, so an export that edits it in
                // place can reopen it.
                if (cleanAllUndos)
                {
                    await CleanUndos();
                    await AddUndo();
                }

                await Task.Delay(10);

                // A 400 by 235 preview stream is attached only when the loaded project has clips
                // and the caller has not asked to skip it.
                if (m_composition.Clips.Count > 0 && !skipResetStreamSource)
                    MediaPlayer.SetMediaStreamSource(GeneratePreviewMediaStreamSource(400, 235));

            }
            catch (Exception)
            {
                // Any failure, including a failure in the undo calls, is reported with this fixed
                // message about missing sources, and the original exception is discarded.
                RaiseError(new Exception("Project destFile not valid: it seems you deleted/removed some clips/images/tracks the movie was composed by."), "OpenProject failed",
                    SeverityType.Sev_Critical);
            }
        }
        public async Task<ImageStream> ExtractFirstClipFrame(MediaClip clip, int maxWidth, int maxHeight)
        {
            return await ExtractSingleClipFrame(clip.StartTimeInComposition, maxWidth, maxHeight);
        }
        public async Task<ImageStream> ExtractLastClipFrame(MediaClip clip, int maxWidth, int maxHeight)
        {
            // Sampling 10 ms before the end keeps the sample inside the clip: a clip ending at
            // 5.000 s is sampled at 4.990 s.
            return await ExtractSingleClipFrame(clip.EndTimeInComposition - TimeSpan.FromMilliseconds(10),
                                                maxWidth, maxHeight);
        }
        public async Task ChangeAllImageDuration(TimeSpan duration)
        {
            // This becomes true once any image clip is found, even if its file cannot be loaded.
            bool resetStreamSource=false;
            try
            {
                // fetch images
                var images = m_composition.Clips.Where(x => x.MediaType() == MediaTypeEnum.Image).ToList();
                foreach (var image in images)
                {
                    resetStreamSource = true;

                    // create new image with new duration, fetching image (file) from the old one
                    var filepath = image.FilePath();
                    var file = await StorageFile.GetFileFromPathAsync(filepath);                    
                    if (file != null)
                    {                        
                        // The replacement is rebuilt from the same file with the new duration, and
                        // the stored path is copied so later passes can find the file again.
                        var newimage = await MediaClip.CreateFromImageFileAsync(file, duration);
                        newimage.AddOrUpdateFilePath(image.FilePath());

                        // skipResetStreamSource defers the preview reset, so the stream is rebuilt
                        // once after the loop rather than once for each image.
                        AddClip(newimage, image.StartTimeInComposition,
                                MediaTypeEnum.Image, skipResetStreamSource: true,
                                adjustClipPosition_ms: 100);

                        // remove old image
                        await RemoveClip(image, true);
                    }
                }
                if(resetStreamSource)
                    ResetStreamSource();
            }
            catch (Exception ex)
            {
                RaiseError(ex, "ChangeAllImageDuration", SeverityType.Sev_Critical);
            }      
        }        
    }
}
