/*
 * Hosts the effects picker for the current clip. On arrival the page puts a copy of the clip into
 * a private composition for preview and fills the toolbox with one of two effect lists, chosen by
 * the navigation parameter. Tapping an item shows a live preview with that single effect and
 * remembers its class id and configuration. Accept checks the matching in-app purchase, then
 * encodes the effect into a new temporary MP4 and swaps that clip into the project in place of the
 * original. The hardware back button and Cancel first stop any render or transcode that is
 * running, and only leave the page when nothing is running.
 */
using MovieMaker.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Ralrevia.IAPTools;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// Pour en savoir plus sur le modèle d'élément Page de navigation pleine page, consultez la page http://go.microsoft.com/fwlink/?LinkID=390556

namespace MovieMaker.Pages.Plugins.Effects
{
    /// <summary>
    /// Une page vide peut être utilisée seule ou constituer une page de destination au sein d'un frame.
    /// </summary>
    public sealed partial class EffectsPage : Page
    {
        /// <summary>
        /// Cached status bar for the current view, used to show encoding progress; it is fetched
        /// lazily both here on navigation and before encoding.
        /// </summary>
        private StatusBar statusBar;
        /// <summary>
        /// Kept in a field so the back handler can cancel the image-to-video render while it is
        /// running.
        /// </summary>
        private IAsyncOperationWithProgress<TranscodeFailureReason, double> renderOperation;
        /// <summary>
        /// Kept in a field so the back handler can cancel the transcode, and so the progress
        /// handler can check whether it was cancelled.
        /// </summary>
        private IAsyncActionWithProgress<double> transcodeOperation;
        /// <summary>
        /// Class id of the last effect previewed, handed to EncodeVideoEffect when the user
        /// accepts.
        /// </summary>
        private string currentActivableClassId = null;
        /// <summary>
        /// Configuration that went with the previewed effect; stays null for effects that take no
        /// settings.
        /// </summary>
        private Windows.Foundation.Collections.PropertySet currentConfiguration = null;

        /// <summary>
        /// Items bound to the toolbox; replaced with the selected category's list in OnNavigatedTo.
        /// </summary>
        private ObservableCollection<ListBoxToolItem> dataSourceToolbarItems = new ObservableCollection<ListBoxToolItem>();

        /// <summary>
        /// Reference time for the tap debounce in ListboxToolBox_Tapped: taps less than 500 ms
        /// after this instant are ignored.
        /// </summary>
        DateTime lastMoviePositionChange = DateTime.Now;

        /// <summary>
        /// Preview-only composition; LoadMedia adds a copy of the clip, so preview effects never
        /// touch the project's own clip.
        /// </summary>
        MediaComposition comp = new MediaComposition();

        public EffectsPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Appelé lorsque cette page est sur le point d'être affichée dans un frame.
        /// </summary>
        /// <param name="e">Données d'événement décrivant la manière dont l'utilisateur a accédé à cette page.
        /// Ce paramètre est généralement utilisé pour configurer la page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // Accept stays disabled until PreviewVideoEffect has stored an effect to encode.
                AppBarButtonAccept.IsEnabled = false;

                // *** Event *** //
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                // Loads the preview before the toolbox is filled; removeAllEffects is left false
                // here, because that path reads ListboxToolBox.ItemsSource.
                LoadMedia(App.currentClip);

                // Reuses an existing status bar reference on later navigations.
                if (statusBar == null)
                {
                    statusBar = StatusBar.GetForCurrentView();
                }

                // With no parameter the first category is shown; otherwise the parameter must be a
                // ToolBarItemEnum, or the cast throws and the catch below reports it.
                ToolBarItemEnum categoryType = ToolBarItemEnum.Effects_Category;
                if (e != null && e.Parameter != null)
                {
                    categoryType = (ToolBarItemEnum)e.Parameter;
                }

                // First category: the basic pack effects plus the slow-motion entry, which opens
                // its own page instead of previewing.
                if (categoryType == ToolBarItemEnum.Effects_Category)
                {
                    dataSourceToolbarItems = new ObservableCollection<ListBoxToolItem>()
                    {
                        new ListBoxToolItem(ToolBarItemEnum.Gray_FX),
                         new ListBoxToolItem(ToolBarItemEnum.Invert_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Fisheye_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Pinch_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Warp_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Slow_FX),
                    };
                }
                else if (categoryType == ToolBarItemEnum.Effects2_Category)
                {
                    // Second category of effects; App.IAP.IsFxTxBaseBack2 decides at Accept time
                    // which purchase covers them.
                    dataSourceToolbarItems = new ObservableCollection<ListBoxToolItem>()
                    {
                        new ListBoxToolItem(ToolBarItemEnum.Sepia_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Toon_FX),
                        new ListBoxToolItem(ToolBarItemEnum.LeftShadow_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Bright_FX),
                        new ListBoxToolItem(ToolBarItemEnum.BlueContrast_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Twirl_FX),
                        new ListBoxToolItem(ToolBarItemEnum.Edge_FX)
                    };
                }
                else
                {
                    // Any other category is reported through the catch below, and the toolbox is
                    // left unbound.
                    throw new Exception("Unexpected ToolBarItemEnum");
                }

                // Binding happens last, so the toolbox only shows a fully built list.
                ListboxToolBox.ItemsSource = dataSourceToolbarItems;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "Effect.OnNavigateTo");
            }
        }

        /// <summary>
        /// Appelé lorsque vous ouvrez un frame dans une autre page.
        /// </summary>
        /// <param name="e">Données d'événement décrivant la manière dont l'utilisateur a accédé à cette page.
        /// Ce paramètre est généralement utilisé pour configurer la page.</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Unsubscribes so the handler does not keep cancelling operations or calling GoBack
            // after this page is gone.
            HardwareButtons.BackPressed -= HardwareButtons_BackPressed;

            base.OnNavigatedFrom(e);
        }

        private void HardwareButtons_BackPressed(object sender, Windows.Phone.UI.Input.BackPressedEventArgs e)
        {
            try
            {
                // Null when called from AppBarButtonCancel_Click, which passes no event args.
                if (e != null)
                {
                    // Marking the event handled stops the system's default back behaviour; the
                    // page decides for itself whether to navigate.
                    e.Handled = true;
                }

                // Cancelling takes priority over leaving: one press stops the render, and a later
                // press is needed to go back.
                if (renderOperation != null && renderOperation.Status == AsyncStatus.Started)
                {
                    renderOperation.Cancel();
                    return;
                }

                // The render and the transcode do not run at the same time, so at most one of
                // these branches applies.
                if (transcodeOperation != null && transcodeOperation.Status == AsyncStatus.Started)
                {
                    transcodeOperation.Cancel();
                    return;
                }

                // Reached only when neither operation is in the Started state.
                this.Frame.GoBack();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        /// <summary>
        /// Marks as selected each basic-pack toolbox item whose effect the current clip already
        /// has, according to App.movieMaker.ContainsVideoEffect, and clears the others.
        /// </summary>
        private void UpdateToolbar()
        {
            try
            {
                ObservableCollection<ListBoxToolItem> dataSource = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;
                // Only items accepted by IsFxTxBaseBack are synced; the others keep whatever
                // selection they had.
                foreach (ListBoxToolItem item in dataSource.Where(x => IsFxTxBaseBack(x.Type)))
                {
                    if (App.movieMaker.ContainsVideoEffect(App.currentClip, item.Type))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateToolbar");
            }
        }

        /// <summary>
        /// True for the Gray, Fisheye, Pinch and Warp items only, which are the ones UpdateToolbar
        /// checks against the clip.
        /// </summary>
        private bool IsFxTxBaseBack(ToolBarItemEnum type)
        {
            if (type == ToolBarItemEnum.Gray_FX ||
                type == ToolBarItemEnum.Fisheye_FX ||
                type == ToolBarItemEnum.Pinch_FX ||
                type == ToolBarItemEnum.Warp_FX)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private async void ListboxToolBox_Tapped(object sender, TappedRoutedEventArgs e)
        {
            double tickMilliseconds;
            TimeSpan ts;

            try
            {
                // Paused before a new effect is applied; PreviewVideoEffect then stops the player
                // completely.
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    mediaPlayer.Pause();
                }

                if (ListboxToolBox.SelectedItem != null)
                {
                    ListBoxToolItem selectedItem = (ListBoxToolItem)ListboxToolBox.SelectedItem;

                    // The toolbox is disabled at once so that further taps are blocked; the
                    // finally block re-enables it on every exit path, including the debounce
                    // return.
                    ListboxToolBox.IsEnabled = false;

                    DateTime now = DateTime.Now;
                    ts = now.Subtract(lastMoviePositionChange);
                    tickMilliseconds = ts.TotalMilliseconds;

                    // Debounce, for example a tap 300 ms after lastMoviePositionChange returns
                    // here with no effect applied.
                    if (tickMilliseconds < 500)
                    {
                        return;
                    }

                    ListboxToolBox.IsEnabled = false;
                    ListboxToolBox.IsTapEnabled = false;

                    // Stays null for effects without settings; PreviewVideoEffect stores it as it
                    // is for later encoding.
                    PropertySet configuration = null;

                    switch (selectedItem.Type)
                    {
                        case ToolBarItemEnum.Gray_FX:

                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.GreyEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Fisheye_FX:

                            // Fisheye, Pinch and Warp share the polar effect class and differ only
                            // in the "effect" value passed in the property set.
                            configuration = new Windows.Foundation.Collections.PropertySet { { "effect", "Fisheye" } };
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.PolarEffect.ToClassId(), configuration);

                            break;

                        case ToolBarItemEnum.Pinch_FX:

                            configuration = new Windows.Foundation.Collections.PropertySet { { "effect", "Pinch" } };
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.PolarEffect.ToClassId(), configuration);

                            break;

                        case ToolBarItemEnum.Warp_FX:

                            configuration = new Windows.Foundation.Collections.PropertySet { { "effect", "Warp" } };
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.PolarEffect.ToClassId(), configuration);

                            break;

                        case ToolBarItemEnum.Invert_FX:

                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.InvertEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Sepia_FX:

                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.SepiaEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Bright_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.BrightEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.LeftShadow_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.LeftShadowEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.BlueContrast_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.BlueContrastEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Edge_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.EdgeEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Toon_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.ToonEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Twirl_FX:
                            PreviewVideoEffect(App.currentClip, VideoEffectClassIds.TwirlEffect.ToClassId(), null);

                            break;

                        case ToolBarItemEnum.Slow_FX:
                            // Slow motion has no preview here and goes to its own page instead.
                            await App.SecureNavigate(typeof(SlowEffectPage));
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ListboxToolBox_Tapped");
            }
            finally
            {
                ListboxToolBox.IsEnabled = true;
                ListboxToolBox.IsTapEnabled = true;
            }
        }

        /// <summary>
        /// Previews the twirl effect for the current clip, the same way the Twirl_FX toolbox case
        /// does.
        /// </summary>
        private void AddTwirlEffect()
        {
            try
            {
                PreviewVideoEffect(App.currentClip, VideoEffectClassIds.TwirlEffect.ToClassId(), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AddTwirlEffect");
            }
        }

        /// <summary>
        /// Replaces whatever preview effect was active with this one, regenerates the preview
        /// stream at 400 by 235, and stores the id and configuration for Accept. Returns false on a
        /// failure, or when the id is "Unknown".
        /// </summary>
        public bool PreviewVideoEffect(MediaClip clip, string activatableClassId, Windows.Foundation.Collections.PropertySet configuration, bool removeIfPresent = true)
        {
            try
            {
                if (activatableClassId == "Unknown")
                {
                    return false;
                }

                // The player is stopped before effects change, and the stream source is set again
                // after the change so the new effect is used.
                mediaPlayer.Stop();

                // Read before deselecting, so this item can be re-marked as the only selected one
                // after the effect is added.
                var selectedItem = (ListBoxToolItem)ListboxToolBox.SelectedItem;

                // Only one effect is previewed at a time: the earlier effect and its toolbox
                // highlight are both cleared first.
                mediaPlayer.RemoveAllEffects();
                DeselectAllToolboxItems();

                mediaPlayer.AddVideoEffect(activatableClassId, true, configuration);

                selectedItem.IsSelected = true;

                // A fresh preview stream from the composition restarts playback from the copied
                // clip, now with the new effect.
                mediaPlayer.SetMediaStreamSource(comp.GeneratePreviewMediaStreamSource(400, 235));

                currentActivableClassId = activatableClassId;
                currentConfiguration = configuration;
                // Accept is enabled only after an effect has been applied successfully; the catch
                // path leaves it as it was.
                AppBarButtonAccept.IsEnabled = true;

                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PreviewVideoEffect");
                return false;
            }
        }

        private void DeselectAllToolboxItems()
        {
            try
            {
                ObservableCollection<ListBoxToolItem> dataSource = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;
                foreach (var item in dataSource)
                {
                    item.IsSelected = false;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "DeselectAllToolboxItems");
            }
        }

        /// <summary>
        /// Adds a copy of the clip to the preview composition and points the player at a 400 by 235
        /// preview of it. It optionally clears existing effects and toolbox selections first, and
        /// returns false after reporting any exception.
        /// </summary>
        private bool LoadMedia(MediaClip clip, bool removeAllEffects = false)
        {
            try
            {
                mediaPlayer.Stop();

                if (removeAllEffects)
                {
                    mediaPlayer.RemoveAllEffects();

                    // This path needs the toolbox ItemsSource to be set already.
                    ObservableCollection<ListBoxToolItem> dataSource = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;
                    foreach (var item in dataSource)
                    {
                        item.IsSelected = false;
                    }
                }

                // Each call appends another clip to comp; OnNavigatedTo calls this once per
                // navigation.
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

        /// <summary>
        /// Bakes the effect into a new MP4 in the temporary folder and replaces App.currentClip in
        /// the project with it. Image clips are first rendered to video. Returns true only when the
        /// transcode completes and the swap is done; returns false on cancellation, a missing path,
        /// a render failure or an impossible transcode.
        /// </summary>
        public async Task<bool> EncodeVideoEffect(string activatableClassId, Windows.Foundation.Collections.PropertySet configuration)
        {
            bool result = false;

            try
            {
                // we want to show full progress for two operations - first rendering, then transcoding.
                // so, we will keep track how far we are and report progress accordingly.
                Boolean twoStepEncoding = false;
                // Transcode progress handler: while twoStepEncoding is set, 0 to 100 is mapped
                // onto 50 to 100%. For example, transcode progress 40 shows as 50 + 40/2 = 70%.
                var progressHandler = new AsyncActionProgressHandler<double>(async (ok, progress) =>
                {
                    if (this.transcodeOperation.Status == AsyncStatus.Canceled)
                    {
                        return;
                    }

                    // Progress arrives off the UI thread, so the status bar is updated through the
                    // dispatcher.
                    await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        double percentage = progress;
                        if (twoStepEncoding)
                        {
                            percentage = 50 + percentage / 2;
                        }

                        this.statusBar.ProgressIndicator.Text = "encoding... " + ((int)percentage) + "%";
                        this.statusBar.ProgressIndicator.ProgressValue = percentage / 100;
                    });
                });

                // Transport controls, Accept and the player panel are locked during encoding; the
                // finally block restores all of them.
                mediaPlayer.AreTransportControlsEnabled = false;

                if (this.statusBar == null)
                {
                    this.statusBar = StatusBar.GetForCurrentView();
                }
                this.statusBar.ProgressIndicator.Text = "encoding... ";
                this.statusBar.ProgressIndicator.ProgressValue = 0;
                await this.statusBar.ProgressIndicator.ShowAsync();

                await this.statusBar.ShowAsync();

                AppBarButtonAccept.IsEnabled = false;

                PanelMovieplayer.Opacity = 0.3;
                PanelMovieplayer.IsHitTestVisible = false;

                StorageFile startFile = null;

                // An image cannot be transcoded directly, so the composition is first rendered to
                // a temporary MP4 that becomes the transcode input.
                if (App.currentClip.MediaType() == MediaTypeEnum.Image)
                {
                    startFile = await App.movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4");

                    renderOperation = comp.RenderToFileAsync(startFile);
                    // The render fills the first half of the bar: render progress 60 shows as 30%.
                    renderOperation.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>(async (ok, progress) =>
                    {
                        if (renderOperation.Status == AsyncStatus.Canceled ||
                        ok.Status == AsyncStatus.Canceled)
                        {
                            return;
                        }

                        await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                        {
                            this.statusBar.ProgressIndicator.Text = "encoding... " + ((int)(progress / 2)) + "%";
                            this.statusBar.ProgressIndicator.ProgressValue = (progress / 2) / 100;
                        });
                    });

                    TranscodeFailureReason renderResult = await renderOperation;

                    // Only a completed render with no failure reason moves on to the transcode,
                    // and the progress handler then reports the second half.
                    if (renderOperation.Status == AsyncStatus.Completed && renderResult == TranscodeFailureReason.None)
                    {
                        twoStepEncoding = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Non-image clips are transcoded from their source file; with no path there is
                    // nothing to read.
                    string filePath = App.currentClip.FilePath();

                    if (string.IsNullOrEmpty(filePath))
                    {
                        return false;
                    }

                    startFile = await StorageFile.GetFileFromPathAsync(filePath);
                }

                if (startFile == null)
                {
                    return false;
                }
                StorageFile destinationFile = await App.movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4");

                MediaTranscoder transcoder = new MediaTranscoder();

                // For video, the transcode keeps only the trimmed range; for example, a 2 s start
                // trim with 5 s trimmed duration keeps 2 s to 7 s.
                if (App.currentClip.MediaType() == MediaTypeEnum.Video)
                {
                    transcoder.TrimStartTime = App.currentClip.TrimTimeFromStart;
                    transcoder.TrimStopTime = App.currentClip.TrimTimeFromStart + App.currentClip.TrimmedDuration;
                }
                transcoder.AlwaysReencode = true; // Reencode ignore any encoding settings and just reencode so it matches the output container
                transcoder.VideoProcessingAlgorithm = MediaVideoProcessingAlgorithm.Default;
                // The same class id and configuration used for the preview are applied to the real
                // encode.
                transcoder.AddVideoEffect(activatableClassId, true, configuration);

                MediaEncodingProfile encoding = null;
                // The output profile copies the source's properties, except on low-RAM devices,
                // which use a fixed WVGA MP4 profile.
                if (Utils.IsLowRamDevice() == false)
                {
                    encoding = await MediaEncodingProfile.CreateFromFileAsync(startFile);
                }
                else
                {
                    encoding = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Wvga);
                }

                PrepareTranscodeResult prepared = await transcoder.PrepareFileTranscodeAsync(startFile, destinationFile, encoding);

                // Returning here still runs the finally block, so the UI is restored.
                if (!prepared.CanTranscode)
                    return false;

                this.transcodeOperation = prepared.TranscodeAsync();
                AppBarButtonCancel.IsEnabled = true;
                // Progress is attached after the transcode has started; the handler returns early
                // once that operation is cancelled.
                this.transcodeOperation.Progress = new AsyncActionProgressHandler<double>(progressHandler);

                try
                {
                    // Cancellation from the back button surfaces here as
                    // OperationCanceledException, which is swallowed; the status check below turns
                    // it into false.
                    await this.transcodeOperation;
                }
                catch (OperationCanceledException)
                {
                }

                if (this.transcodeOperation.Status != AsyncStatus.Completed)
                {
                    return false;
                }

                // An undo point is saved before the project is changed, and another after the
                // swap.
                await App.movieMaker.AddUndo();

                MediaClip clip = await MediaClip.CreateFromFileAsync(destinationFile);

                // Add or update the ClipInfoExtraFilePathKey to keep track of the original File path
                clip.AddOrUpdateFilePath(destinationFile.Path);
                // Keeps both the new encoded path and the path of the clip it was made from.
                clip.AddOrUpdateOriginalFilePath(App.currentClip.FilePath());

                if (App.currentClip.MediaType() == MediaTypeEnum.Image)
                {
                    // Video rendered from an image is muted.
                    clip.Volume = 0;
                }

                // The new clip is added at the old clip's end time, then the old clip is removed,
                // so the new clip takes its place.
                App.movieMaker.AddClip(clip, App.currentClip.EndTimeInComposition, MediaTypeEnum.Video, true);
                App.movieMaker.Clips.Remove(App.currentClip);

                await App.movieMaker.AddUndo();

                // Later edits on other pages work on the encoded clip.
                App.currentClip = clip;

                result = true;

                return result;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "EncodeVideoEffect");

                return false;
            }
            finally
            {
                // Runs on every exit path, success, failure or cancellation, so the page never
                // stays locked.
                App.HideStatusBar();

                mediaPlayer.AreTransportControlsEnabled = true;
                AppBarButtonAccept.IsEnabled = true;
                AppBarButtonCancel.IsEnabled = true;
                PanelMovieplayer.Opacity = 1;
                PanelMovieplayer.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Cancel goes through the back handler: it stops a running render or transcode first, and
        /// otherwise leaves the page.
        /// </summary>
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

        /// <summary>
        /// The purchase check runs before encoding. Items that IsFxTxBaseBack2 accepts need the
        /// second pack, and all others need the base pack.
        /// </summary>
        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IAPHelper.ProductId productId = IAPHelper.ProductId.FxTrBasePack;
                ListBoxToolItem selectedItem = (ListBoxToolItem)ListboxToolBox.SelectedItem;
                if (App.IAP.IsFxTxBaseBack2(selectedItem.Type))
                {
                    productId = IAPHelper.ProductId.FxTrBasePack2;
                }

                // If the purchase check fails, nothing is encoded and the page stays open.
                if (!await App.IAP.CanUseIAP(productId))
                {
                    return;
                }
                else
                {
                    // Encodes the effect last stored by PreviewVideoEffect; the page is left only
                    // when encoding succeeds.
                    if (await EncodeVideoEffect(this.currentActivableClassId, this.currentConfiguration))
                    {
                        this.Frame.GoBack();
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonAccept_Click");
            }
        }
    }
}
