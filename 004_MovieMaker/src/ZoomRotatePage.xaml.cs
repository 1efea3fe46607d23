/*
 * Lets the user turn two still frames into a rotate-and-zoom transition clip and insert it into
 * the movie being edited. The page receives the frames as its navigation parameter and previews
 * the effect with PreviewSampler, using the rotation, duration and background chosen on screen. On
 * Accept it asks Sampler to render the frames into image files; Sampler_OnProgress fills the first
 * half of the status-bar progress and Sampler_Completed fills the second. In Sampler_Completed the
 * images become one clip each in a scratch composition, which is encoded to a temporary MP4
 * without audio, placed in App.movieMaker next to its source clip and recorded as an undo step.
 * The isElaborating flag links Accept, the back button and completion, so that back cancels
 * rendering instead of leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Editing;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;

namespace MovieMaker
{
    public sealed partial class ZoomRotatePage : Windows.UI.Xaml.Controls.Page
    {
        private MovieMaker.Common.ObservableDictionary defaultViewModel = new MovieMaker.Common.ObservableDictionary();
        /// <summary>
        /// Taken for the current view when the page is built, and used by Accept, both progress
        /// handlers and ExitElaboration.
        /// </summary>
        private Windows.UI.ViewManagement.StatusBar statusBar = Windows.UI.ViewManagement.StatusBar.GetForCurrentView();
        
        /// <summary>
        /// True from Accept until Sampler_Completed runs. While it is set, the back button and
        /// Cancel abort the sampler instead of leaving the page.
        /// </summary>
        private bool isElaborating = false;

        private enum PreviewStatesEnum
        {
            ControlsVisibleState,
            PreviewVisibleState
        }

        /// <summary>
        /// Set from the navigation parameter in OnNavigatedTo, which runs before Loaded. Loaded and
        /// Accept read Frames[0] and Frames[1], so the list needs at least two entries.
        /// </summary>
        private List<ImageStream> Frames;

        private int samplerFps = 20;
        private int kenBurnsFps = 30;
        private MediaClip transitionClip1;
        private MediaClip transitionClip2;
        /// <summary>
        /// Chooses both the frame rate used to turn images into clips and where the finished clip
        /// is inserted in Sampler_Completed.
        /// </summary>
        Sampler.SampleTypes lastSampleType;
        private int duration_ms;
        private List<ImageStream> clip1Frames;
        private List<ImageStream> clip2Frames;
        private ImageStream clip1StaticFrame;
        private ImageStream clip2StaticFrame;
        /// <summary>
        /// Stays null until a color swatch is picked. It is passed as is to both the preview and
        /// the final render.
        /// </summary>
        public Brush SamplerBackground = null;
        /// <summary>
        /// Scratch composition used only to join the rendered frames. It is cleared before and
        /// after each render so that clips from an earlier run never leak into the next.
        /// </summary>
        Windows.Media.Editing.MediaComposition TRCompositor = new Windows.Media.Editing.MediaComposition();

        public ZoomRotatePage()
        {
            try
            {
                this.InitializeComponent();
                ButtonPlay.Visibility = Visibility.Visible;
                
                // Low-RAM devices render at 12 fps and the rest at 20. Both rates are set here,
                // which overrides the field initializers, so kenBurnsFps never keeps its initial
                // 30.
                if (Utils.IsLowRamDevice())
                {
                    samplerFps = 12;
                    kenBurnsFps = 12;
                }
                else
                {
                    samplerFps = 20;
                    kenBurnsFps = 20;
                }
            }
            catch (Exception ex)
            {
                DisplayMessage(ex, "ZoomRotatePage Ctor");
            }
        }

        /// <summary>
        /// Hides Accept while a render runs so it cannot be started twice. ExitElaboration shows it
        /// again.
        /// </summary>
        private void ShowCancelAppBar()
        {
            AppBarButtonAccept.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Undoes every UI change made by Accept: it re-enables input, restores opacity, shows
        /// Accept and hides the status bar. It runs after an abort, after success and after a
        /// failure.
        /// </summary>
        private async Task ExitElaboration()
        {
            try
            {
                isElaborating = false;
                this.MainPanel.IsHitTestVisible = true;
                this.Opacity = 1;
                AppBarButtonAccept.Visibility = Visibility.Visible;
                await App.HideStatusBar();
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void ZoomRotate_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the two source frames in the preview at the page's current width and a
                // fixed height of 240.
                PreviewSampler.SetPreviewFrames(Frames[0], Frames[1], (int)LayoutRoot.ActualWidth, 240);
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void HardwareButtons_BackPressed(object sender, Windows.Phone.UI.Input.BackPressedEventArgs e)
        {
            try
            {
                // Cancel calls this method with null args, hence the check. Marking a real press
                // as handled stops the system's default back action.
                if (e != null) e.Handled = true;
                if (isElaborating)
                {
                    // Only sets the flag. Sampler_Completed checks it and calls ExitElaboration
                    // instead of building the clip.
                    Sampler.Aborted = true;
                }
                else
                {
                    Frame.GoBack();
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        private void ButtonBackground_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                ButtonBackground.Flyout.ShowAt(this);
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void ColorPicker_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // Each swatch in the flyout is a Rectangle, and its Fill becomes the background
                // for both preview and output. A sender of any other type makes the cast throw
                // into the catch.
                Rectangle p = (Rectangle)sender;
                this.SamplerBackground = p.Fill;
                RectangleBackground.Fill = this.SamplerBackground;
                ButtonBackground.Flyout.Hide();
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the purchase check fails the method returns before touching the UI, so the
                // page stays usable.
                if (!await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.ZoomTR, 0, 7))
                    return;

                this.MainPanel.IsHitTestVisible = false;
                this.Opacity = 0.3;
                // The status bar and its progress indicator are shown and reset to 0 before
                // sampling starts, because Sampler_OnProgress writes into them.
                await this.statusBar.ShowAsync();
                this.statusBar.ProgressIndicator.ProgressValue = 0;
                await this.statusBar.ProgressIndicator.ShowAsync();
                ShowCancelAppBar();

                isElaborating = true;
                Sampler.SetRotationZoomValue((int)SliderRotation.Value);
                // Starts rendering. The slider gives seconds, so 1.5 becomes 1500 ms. The results
                // come back through Sampler_Completed, which reads Sampler.Frames.
                Sampler.Transition_Static(MovieMaker.Sampler.TransitionsStatic.RotateZoom, Frames[0], Frames[1], (int)(SliderDuration.Value * 1000), samplerFps, SamplerBackground);
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the back-button logic: it aborts a running render or navigates back.
                HardwareButtons_BackPressed(sender, null);
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void ButtonPlay_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // The button stays hidden while the preview plays, and PreviewSampler_Completed
                // shows it again.
                ButtonPlay.Visibility = Visibility.Collapsed;
                PreviewSampler.Preview_RotateZoom((int)SliderRotation.Value, SamplerBackground, (int)(SliderDuration.Value * 1000));
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        private void PreviewSampler_Completed(object sender, EventArgs e)
        {
            try
            {
                ButtonPlay.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }
        }

        public MovieMaker.Common.ObservableDictionary DefaultViewModel { get { return this.defaultViewModel; } }

        /// <summary>
        /// Invocato quando la pagina sta per essere visualizzata in un frame.
        /// </summary>
        /// <param name="e">Dati dell'evento ddove verrà specificato il parametro   
        /// utilizzato per configurare la pagina.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                //Start listening for back events
                Windows.Phone.UI.Input.HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                // The cast throws if the parameter is not a List<ImageStream>, and the catch then
                // reports it.
                Frames = (List<ImageStream>)e.Parameter;
            }
            catch (Exception ex)
            {
                DisplayMessage(ex, "Zoom.OnNavigatedTo");
            }
        }

        /// <summary>
        /// Unsubscribing here pairs with the subscription in OnNavigatedTo, so back presses on
        /// other pages no longer reach this handler.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            //Stop listening for back events
            Windows.Phone.UI.Input.HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
        }

        private async void DisplayMessage(string message, string title = "")
        {
            // Runs on the dispatcher so it can be called from any thread. Failures while showing
            // the dialog are swallowed.
            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
            {
                try
                {
                    MessageDialog md = new MessageDialog(message, title);
                    await md.ShowAsync();
                }
                catch (Exception ex)
                {

                }
            });
        }

        private void DisplayMessage(Exception ex, [System.Runtime.CompilerServices.CallerMemberName] string function = "", bool force=false)
        {
            // Exceptions are shown only while a debugger is attached and force is false. Otherwise
            // the call does nothing.
            if (System.Diagnostics.Debugger.IsAttached && !force)
            {
                DisplayMessage(ex.Message, function);
            }
        }

        private async Task<ContentDialogResult> OkCancelDialog(string message, string title = "", string okCaption = "Ok", string cancelCaption = "Cancel")
        {

            try
            {
                ContentDialog messageDialog = new ContentDialog();

                TextBlock textBlock = new TextBlock();
                textBlock.Text = message;
                textBlock.TextWrapping = TextWrapping.Wrap;
                messageDialog.Content = textBlock;
                messageDialog.Title = title;

                messageDialog.PrimaryButtonText = okCaption;
                messageDialog.SecondaryButtonText = cancelCaption;

                var d = await messageDialog.ShowAsync(); ;
                return d;
            }
            catch (Exception ex)
            {
                DisplayMessage(ex, "YesNoDialog");
                // If the dialog cannot be shown, the result counts as a cancel.
                return ContentDialogResult.Secondary;
            }
        }

        private async Task<ContentDialogResult> DisaplayOkCancelMessage(string message, string PrimaryButtonText = "Ok", string SecondaryButtonText = "Cancel")
        {
            try
            {
                var messageDialog = new ContentDialog();
                // Shows a fixed export-complete message with Play and Cancel buttons, and returns
                // None if showing fails.
                messageDialog.Content = "Export complete.";
                messageDialog.PrimaryButtonText = "Play";
                messageDialog.SecondaryButtonText = "Cancel";
                return await messageDialog.ShowAsync();
            }
            catch (Exception)
            {
                return ContentDialogResult.None;
            }
        }


        private string GetHresultFromErrorMessage(ExceptionRoutedEventArgs e)
        {
            String hresult = String.Empty;
            String token = "HRESULT - ";
            const int c_HresultLength = 10;

            // Finds the text after the token and takes the next ten characters, e.g. "HRESULT -
            // 0x80070002" gives "0x80070002". Without the token it returns an empty string, and
            // Substring throws if fewer than ten characters follow.
            int tokenPos = e.ErrorMessage.IndexOf(token, StringComparison.Ordinal);
            if (tokenPos != -1)
            {
                hresult = e.ErrorMessage.Substring(tokenPos + token.Length, c_HresultLength);
            }
            return hresult;
        }

        private async void Sampler_Completed(object sender, EventArgs e)
        {
            try
            {
                // An aborted run skips encoding entirely and only restores the page.
                if (Sampler.Aborted)
                {
                    await ExitElaboration();
                    return;
                }

                isElaborating = false;

                ///Tutti i frames
                List<Windows.Storage.StorageFile> frames = Sampler.Frames;
                if (frames.Count == 0) return;

                ///Indice della clip corrente
                int currentIndex = App.currentClip.IndexInComposition();
                // Each image is shown for 1000 / fps ms, so at 20 fps a frame lasts 50 ms and at
                // 12 fps about 83.3 ms. Both rates are set to the same value in the constructor.
                int fps = lastSampleType == MovieMaker.Sampler.SampleTypes.KenBurns ? kenBurnsFps : samplerFps;
                TRCompositor.Clips.Clear();
                TRCompositor.BackgroundAudioTracks.Clear();

                for (int i = 0; i < frames.Count; i++)
                {
                    StorageFile f = frames[i];
                    MediaClip nextClip = await MediaClip.CreateFromImageFileAsync(f, TimeSpan.FromMilliseconds(1000.0 / fps));
                    TRCompositor.Clips.Insert(i, nextClip);
                }

                /// Transizioni
                ///Salva transizione in file temporneo                    
                var destFolder = App.movieMaker.TemporaryFolder;
                // A GUID name makes each transition file unique in the project's temporary folder.
                var destFile = await destFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4", CreationCollisionOption.ReplaceExisting);
                // The encoding profile is taken from the main composition so the transition
                // matches the project's output. Setting Audio to null makes the file video-only.
                var profile = App.movieMaker.GetComposition().CreateDefaultEncodingProfile();
                profile.Audio = null;
                var saveOperation = TRCompositor.RenderToFileAsync(destFile, Windows.Media.Editing.MediaTrimmingPreference.Precise, profile);
                saveOperation.Progress = async (operation, progress) =>
                {
                    try
                    {
                        // The throw is caught just below, so an error status only skips this
                        // update. The render failure itself surfaces through ThrowIfRenderFailed.
                        if (operation.Status == AsyncStatus.Error)
                        {
                            throw new Exception("Encoding error");
                        }
                        await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                        {
                            // Encoding fills the second half of the bar. At 50% encoded the value
                            // is 0.5 + 50 / 200 = 0.75 and the text reads 50 + 25 = "75%".
                            this.statusBar.ProgressIndicator.ProgressValue = 0.5 + progress / 200;
                            this.statusBar.ProgressIndicator.Text = (50 + (int)progress / 2).ToString() + "%";
                        });
                    }
                    catch (Exception)
                    {
                    }
                };
                TranscodeFailureReason renderResult = await saveOperation;

                // The frame image files are deleted before the render result is checked, so they
                // are removed whether encoding succeeded or failed.
                for (int i = 0; i < frames.Count; i++)
                {
                    StorageFile f = frames[i];
                    await f.DeleteAsync();
                }
                Sampler.Frames.Clear();
                frames.Clear();
                TRCompositor.Clips.Clear();
                TRCompositor.BackgroundAudioTracks.Clear();
                renderResult.ThrowIfRenderFailed();
                // The clip's index is read again after the render, before App.currentClip is
                // replaced by the new clip.
                currentIndex = App.currentClip.IndexInComposition();

                App.currentClip = await MediaClip.CreateFromFileAsync(destFile);
                App.currentClip.AddOrUpdateFilePath(destFile.Path);
                App.currentClip.AddOrUpdateSubType(MediaTypeEnum.ClipTransition);
                // The transition is marked with its file path and its subtype, and it is muted,
                // because it carries no audio.
                App.currentClip.Volume = 0;

                if (lastSampleType == MovieMaker.Sampler.SampleTypes.SingleClipStart)
                {
                    // The clip the frames came from; the new clip is not in the composition yet.
                    transitionClip1 = App.movieMaker.Clips[currentIndex];
                    App.movieMaker.AddClip(App.currentClip, transitionClip1.StartTimeInComposition, MediaTypeEnum.Video, true, 100);
                }
                else if (lastSampleType == MovieMaker.Sampler.SampleTypes.SingleClipEnd)
                {
                    transitionClip1 = App.movieMaker.Clips[currentIndex];
                    App.movieMaker.AddClip(App.currentClip, transitionClip1.EndTimeInComposition, MediaTypeEnum.Video, true, 100);
                }
                else
                {
                    // The frames are the last of the clip under the playhead and the first of the
                    // next (MainPage.PrepareForStaticTransition), so the new clip goes at the end
                    // of the clip under the playhead, found as MainPage found it.
                    TimeSpan position = App.movieMaker.AdjustClipPosition(App.currentPosition, 250);
                    // If no clip covers the position, this yields null and the next line throws
                    // into the catch below.
                    transitionClip1 = App.movieMaker.Clips.OrderBy(x => x.StartTimeInComposition).LastOrDefault(x => position >= x.StartTimeInComposition && position < x.EndTimeInComposition);
                    App.movieMaker.AddClip(App.currentClip, transitionClip1.EndTimeInComposition, MediaTypeEnum.Video, true, 100);
                }
                // Moving the playhead to the new clip's start puts the user on the transition on
                // their return. The undo step is recorded after the clip is in place.
                App.currentPosition = App.currentClip.StartTimeInComposition;
                await App.movieMaker.AddUndo();

                ///Esci
                await ExitElaboration();

                // The string tells MainPage which page it is returning from.
                await App.SecureNavigate(typeof(MainPage), "ZoomRotatePage");
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
                // The page is restored even after a failure, so the user can retry or leave.
                ExitElaboration();
            }
        }

        private void Sampler_OnProgress(object sender, ValueEventArgs<double> e)
        {
            try
            {
                // Sampling fills the first half of the bar. A sampler value of 60 gives 60 / 2 /
                // 100 = 0.3 and the text "30%". The text truncates before halving, so 45.7 shows
                // as 22%.
                this.statusBar.ProgressIndicator.ProgressValue = e.Value / 2 / 100;
                this.statusBar.ProgressIndicator.Text = ((int)e.Value/2).ToString() + "%";
            }
            catch (Exception ex)
            {
                DisplayMessage(ex);
            }

        }
    }
}
