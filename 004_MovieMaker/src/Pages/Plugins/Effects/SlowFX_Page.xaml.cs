/*
 * Previews one clip with a slow-motion video effect and, on accept, re-encodes that clip's file
 * with the effect and swaps the result into the project. Navigation loads a clone of
 * App.currentClip into the private composition that feeds mediaPlayer. Releasing the slider
 * rebuilds the effect at the rounded rate and regenerates the preview. Accept checks a purchase
 * and then runs EncodeVideoEffect, which transcodes the file and replaces App.currentClip in
 * App.movieMaker.Clips. The hardware back button and the Cancel button share one handler that
 * cancels running work before it leaves the page.
 */
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Media.Transcoding;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker.Pages.Plugins.Effects
{
    public sealed partial class SlowEffectPage : Page
    {
        #region Variables       
        StatusBar statusBar;
        /// <summary>
        /// Preview-only composition that LoadMedia fills with clones; the slider handler edits
        /// Clips[0], so the first clone added is the one whose effects are replaced.
        /// </summary>
        MediaComposition comp = new MediaComposition();
        /// <summary>
        /// One definition reused for both preview and encoding, so the rate the user previewed is
        /// the rate that gets transcoded.
        /// </summary>
        SlowMotionEffectDefinition currentSlowEffect = new SlowMotionEffectDefinition();
        /// <summary>
        /// While true, ValueChanged returns at once without pausing the player or updating the
        /// label.
        /// </summary>
        bool skipSliderStretchRate_ValueChanged = false;
        IAsyncOperationWithProgress<TranscodeFailureReason, double> renderOperation;
        IAsyncActionWithProgress<double> transcodeOperation;
        #endregion

        public SlowEffectPage()
        {
            this.InitializeComponent();

            // Registered with handledEventsToo set to true so this runs even when the slider marks
            // the pointer event handled; capture is lost when the thumb is released, so the effect
            // is rebuilt once per drag rather than on every value step.
            SliderSlowRate.AddHandler(UIElement.PointerCaptureLostEvent, new PointerEventHandler(SliderStretchRate_PointerCaptureLost), true);                       
        }

        #region Override Methods

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            HardwareButtons.BackPressed += HardwareButtons_BackPressed;
            LoadMedia(App.currentClip);
            if (statusBar == null)
            {
                statusBar = StatusBar.GetForCurrentView();
            }
        }

        /// <summary>
        /// Stops playback, optionally strips player effects, appends a clone of the clip to comp
        /// and builds a 400x235 preview stream from it; the clone keeps preview effects off the
        /// project clip. Failures are shown to the user and reported as false.
        /// </summary>
        bool LoadMedia(MediaClip clip, bool removeAllEffects = false)
        {
            try
            {
                mediaPlayer.Stop();
                if (removeAllEffects)
                {
                    mediaPlayer.RemoveAllEffects();
                }
                comp.Clips.Add(clip.Clone());
                mediaPlayer.SetMediaStreamSource(comp.GeneratePreviewMediaStreamSource(400, 235));
                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "LoadMedia");
                return false;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            base.OnNavigatedFrom(e); 
        }

        #endregion     

        #region Events

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // e is null when the Cancel button calls this handler, so there is no event to
                    // mark handled.
                    e.Handled = true;
                }
                mediaPlayer.Pause();
                if (renderOperation != null && renderOperation.Status == AsyncStatus.Started)
                {
                    renderOperation.Cancel();
                    return;
                }
                // A press during an encode only cancels it; awaiting the cancelled operation in
                // EncodeVideoEffect throws, which sends it through its catch and finally blocks,
                // and a second press then navigates back.
                if (transcodeOperation != null && transcodeOperation.Status == AsyncStatus.Started)
                {
                    transcodeOperation.Cancel();
                    return;
                }
                Frame.GoBack();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        private void SliderStretchRate_ValueChanged(object sender, Windows.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            try
            {
                // Only the label changes while dragging; the effect itself is applied in the
                // pointer-capture-lost handler.
                if (skipSliderStretchRate_ValueChanged || mediaPlayer == null)
                {
                    return;
                }
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    mediaPlayer.Pause();
                }
                // Math.Round uses round-half-to-even, so a slider value of 1.25 shows as "X 1.2".
                this.TextBlockVolume.Text = "X " + Math.Round(SliderSlowRate.Value, 1).ToString();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderStretchRate_ValueChanged");
            }
        }

        private void SliderStretchRate_PointerCaptureLost(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    mediaPlayer.Pause();
                }
                this.TextBlockVolume.Text = "X " + Math.Round(SliderSlowRate.Value, 1).ToString();
                double stretchRate = SliderSlowRate.Value;

                // Calculate the new stretch rate, and update the effect definition.
                stretchRate = Math.Round(stretchRate, 1);
                if (currentSlowEffect.TimeStretchRate != stretchRate)
                {
                    currentSlowEffect.TimeStretchRate = stretchRate;
                }

                // Remove the previous effect on the composition, add the new one, and refresh the preview.
                comp.Clips[0].VideoEffectDefinitions.Clear();
                comp.Clips[0].VideoEffectDefinitions.Add(currentSlowEffect);
                // The preview stream is regenerated because a stream built earlier does not
                // reflect the changed effect list.
                mediaPlayer.SetMediaStreamSource(comp.GeneratePreviewMediaStreamSource(400, 235));
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SliderStretchRate_PointerCaptureLost");
            }
        }

        private void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HardwareButtons_BackPressed(sender, null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonCancel_Click");
            }
        }

        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mediaPlayer.Pause();

                // When the purchase check fails, nothing else happens and the page stays open.
                if (await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.FxTrBasePack))
                {
                    await EncodeVideoEffect(currentSlowEffect.ActivatableClassId, currentSlowEffect.Properties as PropertySet);
                }                
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonAccept_Click");
            }
        }
        #endregion

        #region Methods

        public async Task<bool> EncodeVideoEffect(string activatableClassId, PropertySet configuration)
        {
            StorageFile sourceFile = null;
            StorageFile destinationFile = null;            

            try
            {
                // If the chosen rate equals the rate already stored on the clip, there is nothing
                // to encode, so the page just returns to the effects page.
                double stretchRate = App.currentClip.SlowMotionStretchRate(false);

                if (currentSlowEffect.TimeStretchRate == stretchRate)
                {
                    await App.SecureNavigate(typeof(EffectsPage), ToolBarItemEnum.Effects_Category);
                    return true;
                }

                #region Set Screen

                // Playback controls, the accept button and the player panel are locked during the
                // encode; the finally block undoes each of these changes on every exit path.
                mediaPlayer.AreTransportControlsEnabled = false;

                // Show status bar
                if (statusBar == null)
                {
                    statusBar = StatusBar.GetForCurrentView();
                }
                statusBar.ProgressIndicator.Text = "encoding... ";
                statusBar.ProgressIndicator.ProgressValue = 0d;
                await statusBar.ProgressIndicator.ShowAsync();
                await statusBar.ShowAsync();
                // Update UI controls
                AppBarButtonAccept.IsEnabled = false;
                PanelMovieplayer.Opacity = 0.3d;
                PanelMovieplayer.IsHitTestVisible = false;

                #endregion

                sourceFile = await StorageFile.GetFileFromPathAsync(App.currentClip.FilePath());
                if (sourceFile == null)
                {
                    // Returning here still runs the finally block, so the screen is restored.
                    return false;
                }

                // Create destination file
                destinationFile = await App.movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4", CreationCollisionOption.GenerateUniqueName);
                // Create the MediaTranscoder
                var transcoder = new MediaTranscoder();
                // If the source file is a video, set the trimming accordingly.                
                if (App.currentClip.MediaType() == MediaTypeEnum.Video)
                {
                    // Set trimming preferences
                    transcoder.TrimStartTime = App.currentClip.TrimTimeFromStart;
                    // Only the trimmed window is encoded, e.g. a trim start of 2 s with a trimmed
                    // duration of 5 s gives a stop time of 7 s; images are not trimmed.
                    transcoder.TrimStopTime = App.currentClip.TrimTimeFromStart + App.currentClip.TrimmedDuration;
                }

                // Set media transcoding profile                 
                transcoder.AlwaysReencode = true;
                transcoder.VideoProcessingAlgorithm = MediaVideoProcessingAlgorithm.Default;
                transcoder.AddVideoEffect(activatableClassId, true, configuration);

                // The profile is read from the source, so the output keeps the source's encoding
                // settings while the effect is applied.
                MediaEncodingProfile profile = await MediaEncodingProfile.CreateFromFileAsync(sourceFile);
                PrepareTranscodeResult prepareTranscodeResult = await transcoder.PrepareFileTranscodeAsync(sourceFile, destinationFile, profile);

                // If it can be transcoded, enqueue the operation
                if (prepareTranscodeResult.CanTranscode)
                {
                    transcodeOperation = prepareTranscodeResult.TranscodeAsync();
                    // Enabling Cancel during the encode lets the shared back handler cancel this
                    // operation.
                    AppBarButtonCancel.IsEnabled = true;
                    transcodeOperation.Progress = new AsyncActionProgressHandler<double>(TranscodeOperation_Progress);
                    await transcodeOperation;

                    // End editing if completed successfully
                    if (transcodeOperation.Status == AsyncStatus.Completed)
                    {
                        // AddUndo runs once before the clip swap and once after it.
                        await App.movieMaker.AddUndo();

                        var newClip = await MediaClip.CreateFromFileAsync(destinationFile);
                        newClip.AddOrUpdateFilePath(destinationFile.Path);
                        newClip.AddOrUpdateOriginalFilePath(App.currentClip.FilePath());
                        newClip.AddOrUpdateSlowMotionStretchRate(currentSlowEffect.TimeStretchRate);
                        if (App.currentClip.MediaType() == MediaTypeEnum.Image)
                        {
                            newClip.Volume = 0d;
                        }
                        // The new clip is inserted at the old clip's end time before the old clip
                        // is removed; App.currentClip still refers to the old clip until it is
                        // reassigned below.
                        App.movieMaker.AddClip(newClip, App.currentClip.EndTimeInComposition, MediaTypeEnum.Video);

                        App.movieMaker.Clips.Remove(App.currentClip);
                        await App.movieMaker.AddUndo();
                        App.currentClip = newClip;

                        await App.SecureNavigate(typeof(EffectsPage), ToolBarItemEnum.Effects_Category);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "EncodeVideoEffect");
            }
            finally
            {
                #region Reset screen
                App.HideStatusBar();
                mediaPlayer.AreTransportControlsEnabled = true;
                AppBarButtonAccept.IsEnabled = true;
                AppBarButtonCancel.IsEnabled = true;
                // Update UI controls
                PanelMovieplayer.Opacity = 1d;
                PanelMovieplayer.IsHitTestVisible = true;
                #endregion
            }

            // Reached when the transcode cannot be prepared, ends without completing, or throws.
            return false;
        }

        private async void TranscodeOperation_Progress(IAsyncActionWithProgress<double> operation, double progress)
        {            
            try
            {
                // A cancelled encode can still deliver progress callbacks, so these are ignored to
                // keep the status bar from changing after cancellation.
                if (transcodeOperation.Status == AsyncStatus.Canceled)
                {
                    return;
                }
                // Progress may arrive off the UI thread, so the status bar update is marshalled to
                // the dispatcher.
                await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, delegate
                 {
                     // progress runs from 0 to 100, e.g. 42.7 shows "encoding... 42%" and sets
                     // ProgressValue to 0.427.
                     statusBar.ProgressIndicator.Text = "encoding... " + ((int)progress).ToString() + "%";
                     statusBar.ProgressIndicator.ProgressValue = progress / 100d;
                 });
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "progress");
            }

        }
        #endregion
    }
}
