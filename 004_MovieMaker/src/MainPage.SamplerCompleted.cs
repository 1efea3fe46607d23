/*
 * Turns the still frames collected by Sampler into a silent rendered video and puts that video
 * into the movie being edited. Sampler_Completed builds a temporary composition in TRCompositor
 * with one short image clip per frame and renders it to an MP4 in the temporary folder. It then
 * deletes the frame files and empties TRCompositor again. The rendered file becomes the new
 * currentClip. For Ken Burns samples it replaces or joins an image clip, and for single-clip
 * samples it is placed at the start or end of transitionClip1. An undo step is then recorded, and
 * exitSamplerElaboration runs on every way out of the handler.
 */
namespace MovieMaker {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Windows.Data.Json;
    using Windows.Foundation.Metadata;
    using Windows.Media.Editing;
    using Windows.Media.Effects;
    using Windows.Media.MediaProperties;
    using Windows.System;
    using Windows.UI.Core;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Media;
    using Windows.Graphics.Display;
    using Windows.Phone.UI.Input;
    using Windows.Storage.Streams;
    using Windows.UI.ViewManagement;
    using Windows.UI.Xaml.Navigation;
    using Windows.Storage;
    using Windows.Media.Playback;
    using Windows.Media.Transcoding;
    using Windows.Media.Capture;
    using Windows.Graphics.Imaging;
    using VideoEffects;
    using Windows.Foundation;
    using MovieMaker.Models;
    using Windows.ApplicationModel.Activation;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI;

    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable {
        public enum GUIEditorStates {
            DefaultState,
            ImageEditState,
            VoiceRecorderState,
            TrimCropState,
            VolumeState,
            TitleState,
            TransitionState
        }

        public enum GUISliderBarStates {
            ExternalBarShown,
            ExternalBarHidden
        }

        public enum GUIPlayerControlsStates {
            PlayerControlsShown,
            PlayerControlsHidden
        }

        public enum GUISliderTransitionStates {
            SliderInTransition,
            SliderNotInTransition
        }

        public enum GUIOverlayControlStates {
            NoOverlayState,
            OverlayPrimaryState,
            OverlaySecondaryState
        }

        private enum AddTitleColorPickerType {
            Foreground,
            Background
        }

        /// <summary>
        /// Because this handler is async void, every error is caught here and shown with
        /// App.DisplayMessage instead of reaching the caller.
        /// </summary>
        private async void Sampler_Completed(object sender, EventArgs e) {
            try {
                if (Sampler.Aborted) {
                    exitSamplerElaboration();
                    return;
                }
                noChangeFlag = false;
                List<StorageFile> imageFiles = Sampler.Frames;
                if (imageFiles.Count == 0)
                    return;
                var currentClipIndex = currentClip == null ? -1 : currentClip.IndexInComposition();
                var fps = lastSampleType == Sampler.SampleTypes.KenBurns ? kenBurnsFps : samplerFps;
                MediaClip imageClip = null;

                this.TRCompositor.Clips.Clear(); // Clear for avoiding onMainMediaComposition_NaturalDurationChanged.
                this.TRCompositor.BackgroundAudioTracks.Clear(); // Removes AudioTrack
                
                for (int i = 0; i < imageFiles.Count; i++) {
                    var file = imageFiles[i];
                    // Each frame lasts 1000 / fps milliseconds, so with an fps of 25 every image
                    // clip is 40 ms long and 50 frames give two seconds of video.
                    imageClip = await MediaClip.CreateFromImageFileAsync(file, TimeSpan.FromMilliseconds(1000d / fps));
                    TRCompositor.Clips.Insert(i, imageClip);
                }

                // The GUID name gives each render its own file, and GenerateUniqueName adds a
                // suffix if a name still collides.
                var renderedFile = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4", CreationCollisionOption.GenerateUniqueName);

                // The profile starts from the main composition's default. It drops to VGA on
                // low-RAM devices and is capped at 1080p when the default is taller than 1080
                // lines, and audio is removed from it.
                var profile = movieMaker.GetComposition().CreateDefaultEncodingProfile();
                if (Utils.IsLowRamDevice()) {
                    profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Vga);
                } else if (profile.Video.Height > 1080) {
                    profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD1080p);
                }
                profile.Audio = null;
                IAsyncOperationWithProgress<TranscodeFailureReason, double> operation = TRCompositor.RenderToFileAsync(renderedFile, MediaTrimmingPreference.Precise, profile);
                // Progress values from the render are handed on to TranscodeProgress.
                operation.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>((asyncInfo, progressInfo) => {
                    TranscodeProgress(asyncInfo, progressInfo);
                });
                TranscodeFailureReason renderResult = await operation;
                // Frame files are deleted and both compositor lists are emptied before the render
                // result is checked, so this cleanup also happens when rendering failed and
                // ThrowIfRenderFailed throws.
                for (int i = 0; i < imageFiles.Count; i++) {
                    var file3 = imageFiles[i];
                    await file3.DeleteAsync();
                }
                Sampler.Frames.Clear();
                imageFiles.Clear();
                TRCompositor.Clips.Clear(); // Clear for avoiding onMainMediaComposition_NaturalDurationChanged.
                TRCompositor.BackgroundAudioTracks.Clear(); // Removes AudioTrack
                renderResult.ThrowIfRenderFailed();

                // The copy is taken before currentClip is replaced on the next line, because the
                // Ken Burns branch later reads the old clip's type and index.
                var oldClip = currentClip == null ? null : currentClip.Clone(); // Saves old clip for creating a TransitionVideoEffect.
                currentClip = await MediaClip.CreateFromFileAsync(renderedFile);
                currentClip.AddOrUpdateFilePath(renderedFile.Path);
                currentClip.AddOrUpdateSubType(MediaTypeEnum.ClipTransition); // Flag to use for removal onMainMediaComposition_LoadCompleted etc.
                currentClip.Volume = 0;
                if (lastSampleType == Sampler.SampleTypes.KenBurns) {
                    currentClip.AddOrUpdateType(MediaTypeEnum.Image); // For adding new KenBurns AudioTrack.
                    currentClip.AddOrUpdateFilePath(currentImageFile.Path);
                    currentClip.AddOrUpdateImageFilter("KenBurns");
                    
                    // When the old clip was an image, the new clip takes its place. Inserting at
                    // the old index pushes the old clip to index + 1, where it is removed: with
                    // the old image at 3, the new clip ends at 3 and the old one is gone.
                    // Otherwise the clip is added at the player's current position.
                    if (movieMaker.Clips.Count > 0 && oldClip != null && oldClip.MediaType() == MediaTypeEnum.Image) {
                        movieMaker.Clips.Insert(oldClip.IndexInComposition(), currentClip);
                        movieMaker.Clips.RemoveAt(oldClip.IndexInComposition() + 1);
                    }
                    else
                        movieMaker.AddClip(currentClip, mediaPlayer.Position, MediaTypeEnum.Image, true);
                    
                    // The list was edited directly above, so indexes are renumbered and the stream
                    // source is reset afterwards.
                    movieMaker.UpdateClipIndexes();
                    movieMaker.ResetStreamSource();
                } else if (lastSampleType == Sampler.SampleTypes.SingleClipStart) {
                    movieMaker.AddClip(currentClip, transitionClip1.StartTimeInComposition, MediaTypeEnum.Video, false);
                } else { // SingleClipEnd
                    movieMaker.AddClip(currentClip, transitionClip1.EndTimeInComposition, MediaTypeEnum.Video, false);
                }

                mediaPlayer.Position = currentClip.StartTimeInComposition;
                await AddUndo();
                // For the still frame, image edit and image add tools, the toolbox goes back to
                // its default list and the current tool is cleared.
                if (currentToolboxItem == Models.ToolBarItemEnum.Still_Frame ||
                        currentToolboxItem == Models.ToolBarItemEnum.Image_Edit ||
                        currentToolboxItem == Models.ToolBarItemEnum._ImageAdd) {
                    ToolBoxcategoryOpened = false;
                    ListboxToolBox.ItemsSource = this.dataSourceToolbarItems;
                    ShowDefaultToolbars(true, false);
                    currentToolboxItem = Models.ToolBarItemEnum._Undefined; // The editor is closed, as after OK.
                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "Sampler_Completed");
            }
            finally {
                // The finally block also runs after the early returns and after a caught error, so
                // exitSamplerElaboration is reached on every path.
                exitSamplerElaboration();
            }
        }
    }
}
