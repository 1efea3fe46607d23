using LorenzRoxSoftware.Audio.MovieMaker;

using Lumia.Imaging;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Compositing;
using Lumia.Imaging.Adjustments;

using MovieMaker.Common;
using MovieMaker.Gui.Controls;
using MovieMaker.Models;

using Ralrevia.BaseTools;
using Ralrevia.Controls;

using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Store;

using Windows.Storage;
using Windows.Storage.FileProperties;

using Windows.Graphics.Imaging;

using Windows.Storage.Streams;
using Windows.Storage.Pickers;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;

using Windows.UI;
using Windows.UI.ViewManagement;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Text;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.IO;

using System.Linq;
using System.Net.NetworkInformation;


using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;

using Windows.Phone.UI.Input;

using Windows.Foundation;
using Windows.Foundation.Collections;

using System.Diagnostics;
using Windows.Devices.Enumeration;
using Windows.Storage.Search;
using Windows.System.Display;
using Windows.System;
using Microsoft.WindowsAzure.MobileServices;
using Windows.UI.Core;
using Windows.Media.Core;
using Windows.Data.Xml.Dom;

using Windows.Data.Json;
#pragma warning disable CS0168

namespace MovieMaker;

public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
{
    async private void App_ContinuationEventArgsChanged(object sender, IContinuationActivatedEventArgs e)
    {
    }

    async private Task AddNewMedia(IReadOnlyList<StorageFile> files, TimeSpan position, MediaTypeEnum mediaSubType = MediaTypeEnum.Undefined)
    {
        // These early returns come before the try, so the toolbox reset in the finally block does
        // not run for an empty pick.
        if (files == null)
            return;

        if (files.Count < 1)
            return;

        try
        {
            if (files != null && files.Count > 0)
            {
                var compo = movieMaker.GetComposition();
                BackgroundAudioTrack backgroundTrack = null;

                // Only for an insert strictly inside the movie, not at its start or end, and only
                // when background tracks exist. In that case each track's index and start are
                // added to App.backgroundTrackRestoreInfo before the composition changes. The
                // first track is kept for the comparison after the insert.
                if (position > TimeSpan.Zero && position < movieMaker.Duration && compo.BackgroundAudioTracks.Count > 0)
                {
                    backgroundTrack = compo.BackgroundAudioTracks[0];
                    foreach (var track in compo.BackgroundAudioTracks)
                    {
                        App.backgroundTrackRestoreInfo.Add(new TrackRestoreInfo()
                        {
                            Index = track.IndexInComposition(),
                            Position = track.StartTimeInComposition()
                        });
                    }
                }

                for (int i = 0; i < files.Count; i++)
                {
                    var tempFile = files[i];

                    Debug.WriteLine("CopyAsync" + i.ToString());

                    // JPEG and PNG are always resized. BMP is resized only when mediaSubType is
                    // Image. Any other content type, such as GIF or TIFF from the image picker, is
                    // added exactly as picked.
                    if (tempFile.ContentType == "image/jpeg" || tempFile.ContentType == "image/jpg" || tempFile.ContentType == "image/png" ||
                        (mediaSubType == MediaTypeEnum.Image && (tempFile.ContentType == "image/y-bmp" || tempFile.ContentType == "image/bmp")))
                    {
                        Debug.WriteLine(tempFile.ContentType + ": Resizing Start..");

                        // ** Image Resizing
                        IBuffer resizedImage;
                        // The image is rendered as JPEG at the canvas size with its aspect ratio
                        // kept, so the result fits inside the canvas.
                        using (var content = new StorageFileImageSource(tempFile))
                        using (var renderer = new JpegRenderer(content))
                        {
                            renderer.Size = new Size(Current.CanvasSize.Width, Current.CanvasSize.Height);
                            renderer.OutputOption = OutputOption.PreserveAspectRatio;
                            resizedImage = await renderer.RenderAsync();
                        }

                        Debug.WriteLine(tempFile.ContentType + ": Resizing Finish.");

                        Debug.WriteLine(tempFile.ContentType + ": Save resized file to visualTemp");

                        // Written to the temporary folder with a .jpg extension.
                        // GenerateUniqueName keeps two picks with the same base name from
                        // overwriting each other; for example, a second "beach.png" is saved as
                        // "beach (2).jpg".
                        var newStorageFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(
                            Path.GetFileNameWithoutExtension(files[i].Name) + ".jpg", CreationCollisionOption.GenerateUniqueName);
                        await FileIO.WriteBufferAsync(newStorageFile, resizedImage);
                        // Every file in the batch is inserted at the same position.
                        await compo.AddFileAsync(newStorageFile, position);
                    }
                    else
                    {
                        await compo.AddFileAsync(tempFile, position);
                    }
                }
                // The edited composition is written back only after all files are added, and the
                // clip list is rebuilt from it.
                movieMaker.SetComposition(compo);
                UpdateMediaClipList(movieMaker.Clips);

                SliderRuler.Maximum = movieMaker.Duration.TotalMilliseconds;

                if (backgroundTrack != null)
                {
                    // Each track whose start equals that of the first track recorded before the
                    // insert is passed through ClipUpdate.
                    for (int j = 0; j < compo.BackgroundAudioTracks.Count; j++)
                    {
                        var backgroundAudioTrack = compo.BackgroundAudioTracks[j];
                        if (backgroundAudioTrack.StartTimeInComposition() == backgroundTrack.StartTimeInComposition())
                        {
                            await ClipUpdate(movieMaker.BackgroundAudioTracks, backgroundAudioTrack);
                        }
                    }
                }

                mediaPlayer.Position = position;

                // An existing selection is kept; a clip is selected at the insert point only when
                // none is current.
                if (currentClip == null)
                    await SelectCurrentClip(position, true);
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Import media failed");
        }
        finally
        {
            // Runs on success and on failure, so the toolbox never stays in the import tool after
            // an insert attempt.
            currentToolboxItem = ToolBarItemEnum.Undefined;
            ToolBoxcategoryOpened = false;
        }
    }

    async private Task ShowProgressAndDisableAll(string message = "", bool showOnlyCancelButton = true)
    {
        await Utils.Try(() =>
        {
            GridProgress.Visibility = Visibility.Collapsed;
            GridProgress.Opacity = 0.6;
            GridProgress.Visibility = Visibility.Visible;

            // Disable only Grid Tiles
            ButtonStretch37.IsEnabled = false;
            ButtonStretch54.IsEnabled = false;
            ButtonStretch169.IsEnabled = false;
            ButtonStretch916.IsEnabled = false;
            ButtonStretch32.IsEnabled = false;

            // Only null hides the message block. Any other string, including the default, is
            // shown.
            if (message != null)
            {
                TextBlockMessage.Text = message;
                TextBlockMessage.Visibility = Visibility.Visible;
            }
            else
                TextBlockMessage.Visibility = Visibility.Collapsed;

            if (showOnlyCancelButton)
            {
                ButtonCancelProgress.Visibility = Visibility.Visible;
            }
            else
            {
                ButtonCancelProgress.Visibility = Visibility.Collapsed;
            }

        });

    }

    /// <summary>
    /// With showDefaultAppbar true, the transport and edit buttons are re-enabled and the cancel
    /// button is left as it is. With false, the cancel button is hidden and the other buttons are
    /// left as they are.
    /// </summary>
    async private Task HideProgressAndEnableAll(bool showDefaultAppbar = true)
    {
        await Utils.Try(() =>
        {
            // Enable all buttons
            GridToolBar.IsHitTestVisible = true;

            // Enable only Grid Tiles
            ButtonStretch37.IsEnabled = true;
            ButtonStretch54.IsEnabled = true;
            ButtonStretch169.IsEnabled = true;
            ButtonStretch916.IsEnabled = true;
            ButtonStretch32.IsEnabled = true;

            // Change Progress Container to Invisible
            GridProgress.Visibility = Visibility.Collapsed;

            if (showDefaultAppbar)
            {
                ButtonRewind.IsEnabled = true;
                ButtonPlay.IsEnabled = true;
                ButtonStop.IsEnabled = true;
                ButtonFastForward.IsEnabled = true;
                ButtonUndo.IsEnabled = true;
                ButtonRemove.IsEnabled = true;
            }
            else
            {
                ButtonCancelProgress.Visibility = Visibility.Collapsed;
            }


        });

    }

    async private Task MergeAllVideoClips(StorageFile file)
    {
        WaitWindow = new TelerikDataBoundDialog();
        WaitWindow.IsBusyIndicatorShown = true;
        WaitWindow.CloseOnBackButtonPress = false;
        WaitWindow.Header = "Processing video";

        StackPanel panel = new StackPanel();
        panel.Orientation = Orientation.Horizontal;

        TextBlock renderingText = new TextBlock()
        {
            Text = "Rendering..."
        };
        panel.Children.Add(renderingText);

        ProgressBar progressBar = new ProgressBar();
        progressBar.IsIndeterminate = false;
        progressBar.Height = 60;
        progressBar.Width = 60;

        var binding = new Binding();
        binding.Source = movieMaker;
        binding.Path = new PropertyPath("RenderProgress");

        // The progress bar follows movieMaker.RenderProgress through this binding while the render
        // runs.
        BindingOperations.SetBinding(progressBar, RangeBase.ValueProperty, binding);
        panel.Children.Add(progressBar);

        ShowProgressAndDisableAll(null);

        // Rendering starts only after this dialog call completes.
        await ConfirmDialog.DisplayDialogAsync(null, panel, string.Empty, string.Empty);

        var prevBorderThickness = Border.BorderThickness;
        try
        {
            Border.BorderThickness = new Thickness(0d, 0d, 0d, 0d);
            // Output is HD720. The encoding profile is derived from the crop target's height.
            await movieMaker.RenderToFile(file, VideoSizes.HD720, MultimediaHelpers.ConvertDoubleToMediaEncodingProfile(mediaCropTarget.Height));
        }
        catch (TaskCanceledException)
        {
        }
        catch (Exception ex)
        {
            await MessageBox.ShowAsync(ex.Message, AppResources.Error);
        }
        finally
        {
            Border.BorderThickness = prevBorderThickness;
            await HideProgressAndEnableAll();
        }

    }

    private void ToolBarImageAdd_Tapped(object sender, TappedRoutedEventArgs e)
    {
        try
        {
            var open = new FileOpenPicker();
            open.ViewMode = PickerViewMode.Thumbnail;
            open.SuggestedStartLocation = PickerLocationId.PicturesLibrary;

            open.FileTypeFilter.Add(".jpg");
            open.FileTypeFilter.Add(".bmp");
            open.FileTypeFilter.Add(".png");
            open.FileTypeFilter.Add(".gif");
            open.FileTypeFilter.Add(".tiff");
            open.FileTypeFilter.Add(".exif");
            open.FileTypeFilter.Add(".ico");

            // PickMultipleFilesAndContinue does not return the files. The result arrives through
            // app activation continuation, and the Operation value lets that continuation tell
            // which request it answers.
            open.ContinuationData["Operation"] = "AddImage";
            open.PickMultipleFilesAndContinue();
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "ToolBarImageAdd_Tapped");
        }
    }

    async private void RunSlowly()
    {
        try
        {
            if (currentClip.Media == null)
            {
                await MessageBox.ShowAsync("Please select clip", AppResources.Warning);
                return;
            }

            // Media longer than one hour is refused before the user is asked.
            if (currentClip.Media.ActualDuration.TotalHours > 1)
            {
                await MessageBox.ShowAsync("Long media, over 1 hours.", AppResources.Warning);
                return;
            }

            // Only one animation job runs at a time.
            if (shouldProcessAnimation)
            {
                await MessageBox.ShowAsync(AppResources.ToolBoxMediaAnimationInProgress, AppResources.Warning);
                return;
            }

            var messageBoxResult = await MessageBox.ShowAsync(AppResources.ToolBoxMediaAnimationConfirmation,
                AppResources.ToolBoxMediaAnimationRunSlowly, MessageBoxButton.OKCancel);

            if (messageBoxResult == MessageBoxResult.OK)
            {
                currentClip.Media.NaturalVideoFrameRate = Constants.FrameRate;
                VideoEncodingProperties videoEncodingProperties;
                videoEncodingProperties = currentClip.Media.GetVideoEncodingProperties();
                VideoStreamDescriptor videoDescriptor;
                videoDescriptor = new VideoStreamDescriptor(videoEncodingProperties);
            }

        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "RunSlowly");
        }
    }

    async private Task AddFadeAudioTransition(double deltaMs = 250)
    {
        // Only between Image-to-Image or Video-to-Video
        try
        {
            if (currentClip.ClipType == MediaTypeEnum.Transition)
                return;

            if (currentClip.ClipType == MediaTypeEnum.ClipTransition)
                return;

            if (currentClip.Next == null)
                return;

            if (currentClip.Next.ClipType == MediaTypeEnum.Transition)
                return;

            if (currentClip.Next.ClipType == MediaTypeEnum.ClipTransition)
                return;

            var c1 = currentClip;
            var c2 = currentClip.Next;

            // If Slow Motion clip
            if (Convert.ToInt32(c1.Tag) == 2 || Convert.ToInt32(c2.Tag) == 2)
                return;

            // Clip count before any change, compared after the insert to tell whether exactly one
            // transition clip was added.
            var curClips = movieMaker.Clips.Count;
            ObservableCollection<PlaybackRateSection> playbackRates1 = null, playbackRates2 = null;

            // Playback rate sections come from the clip's Media when it has one, otherwise from
            // the clip. They are remembered so they can be reapplied after the transition is
            // inserted.
            if (c1.Media != null)
            {
                if (c1.Media.PlaybackRateSections.Count > 0)
                    playbackRates1 = c1.Media.PlaybackRateSections;
            }
            else
            {
                if (c1.PlaybackRateSections.Count > 0)
                    playbackRates1 = c1.PlaybackRateSections;
            }
            if (c2.Media != null)
            {
                if (c2.Media.PlaybackRateSections.Count > 0)
                    playbackRates2 = c2.Media.PlaybackRateSections;
            }
            else
            {
                if (c2.PlaybackRateSections.Count > 0)
                    playbackRates2 = c2.PlaybackRateSections;
            }
            var messageOptions = new MessageOptions()
            {
                ManualTransition = true,
                MessageBoxType = MessageBoxContent.TitleConfirmationCancel,
                TransitionDeltaChangeMs = deltaMs
            };
            var messageBoxResult = MessageBoxResult.No;

            // Only a pair that includes a video asks for confirmation. An image pair goes straight
            // on as if OK were chosen.
            bool clipIsVideo = c1.ClipType == MediaTypeEnum.Video | c2.ClipType == MediaTypeEnum.Video;
            if (clipIsVideo)
            {
                var title = AppResources.ToolBoxMediaSmartVideoTransitionConfirmation;
                // The "@0@" placeholder is replaced with twice TransitionDeltaSeconds; a value of
                // 1 would read "2 seconds".
                var displayText = title.Replace("@0@", (Constants.TransitionDeltaSeconds * 2).ToString() + " seconds");
                messageBoxResult = await MessageBox.ShowAsync(AppResources.ToolBoxMediaSmartVideoTransitionConfirmationTitle, displayText,
                    MessageBoxButton.OKCancel);
            }
            else
                messageBoxResult = MessageBoxResult.OK;

            if (messageBoxResult == MessageBoxResult.OK)
            {
                // A transition is inserted only when c1 ends exactly where c2 starts.
                if (c1.EndTimeInComposition == c2.StartTimeInComposition)
                {
                    var linearEffect = new LinearTransitionEffect();
                    linearEffect.Duration = TimeSpan.FromMilliseconds(deltaMs);

                    // The effect and its LinearDuration property are set only when a transition
                    // clip is returned.
                    TransitionClip transitionClip = movieMaker.GetTransitionClip(-1);

                    if (transitionClip != null)
                    {
                        transitionClip.Effect = linearEffect;
                        var property = transitionClip.Effect.Properties;
                        property["Effect.LinearDuration"] = linearEffect.Duration;
                    }

                    var index1 = c1.IndexInComposition();
                    var index2 = c2.IndexInComposition();

                    // Inserted at index1 + 1 so that it sits between c1 and c2.
                    await movieMaker.InsertClipTransitionAt(index1 + 1, transitionClip, AppResources.ToolBoxMediaLabelSmartTransition);
                    UpdateMediaClipList(movieMaker.Clips);
                    // App.MessageBoxResult is reset to None before the list reload.
                    App.MessageBoxResult = MessageBoxResult.None;
                    await ListMediaClips_Loaded(sender: null, routedEventArgs: null);

                    var item = ListViewMediaClips.Items[index1];
                    ListViewMediaClips.SelectedItem = item;

                    // A Tag of 1 on either clip moves the selection from c1 to the inserted
                    // transition.
                    if (Convert.ToInt32(c1.Tag) == 1 || Convert.ToInt32(c2.Tag) == 1)
                    {
                        item = ListViewMediaClips.Items[index1 + 1];
                        ListViewMediaClips.SelectedItem = item;
                    }
                }
                else
                {
                    await MessageBox.ShowAsync(AppResources.ToolBoxMediaSmartVideoTransitionError, AppResources.Error);
                }
                // Set from the user's answer, not from whether the clips were adjacent.
                messageOptions.IsTransitionAdded = true;
            }
            else
            {
                messageOptions.IsTransitionAdded = false;
            }

            if ((playbackRates1 != null) || (playbackRates2 != null))
            {
                var messageBoxResult2 = await MessageBox.ShowAsync(AppResources.ToolBoxMediaAnimationRestoreConfirmation,
                    AppResources.ToolBoxMediaAnimationRestore, MessageBoxButton.YesNo);

                if (messageBoxResult2 == MessageBoxResult.Yes)
                {
                    // The playback rates are reapplied only if exactly one clip was added since
                    // curClips was counted, so only when the transition insert took place.
                    if ((movieMaker.Clips.Count - curClips) == 1)
                    {
                        App.MessageBoxResult = MessageBoxResult.None;
                        await ListMediaClips_Loaded(sender: null, routedEventArgs: null);

                        var item1 = ListViewMediaClips.SelectedItem;
                        ListViewMediaClips.SelectedItem = item1;

                        if (playbackRates1 != null)
                        {
                            c1.Media.PlaybackRateSections = playbackRates1;
                            // 55,000,000 ticks is 5.5 seconds, and the clip length is that divided
                            // by the playback rate. At rate 2 the clip becomes 2.75 s; at rate 0.5
                            // it becomes 11 s.
                            var duration = TimeSpan.FromTicks(Convert.ToInt64(55000000 / c1.Media.PlaybackRate));
                            await movieMaker.UpdateClip(c1, duration);
                        }

                        ListViewMediaClips.SelectedItem = item1;

                        if (playbackRates2 != null)
                        {
                            c2.Media.PlaybackRateSections = playbackRates2;
                            var duration = TimeSpan.FromTicks(Convert.ToInt64(55000000 / c2.Media.PlaybackRate));
                            await movieMaker.UpdateClip(c2, duration);
                        }

                    }
                }

                // Cleared whenever either clip had playback rate sections, whatever the answer to
                // the restore prompt.
                movieMaker.OnHandles = false;
                movieMaker.DisplacementLock = false;

            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "AddFadeAudioTransition");
        }
    }

    async private Task<BitmapImage> LoadImage(string imageFileName)
    {
        try
        {
            // Any failure here, including a missing folder or file, returns null instead of
            // throwing.
            var folder = await ApplicationData.Current.LocalFolder.GetFolderAsync(Constants.RenderedImagesFolderName);
            var file = await folder.GetFileAsync(imageFileName);
            IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read);
            var bitmap = new BitmapImage();
            await bitmap.SetSourceAsync(stream);
            return bitmap;
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    private BitmapImage ImageStreamToBitmap(ImageStream img)
    {
        try
        {
            BitmapImage bmp = new BitmapImage();
            // The stream is rewound before decoding, since it may already have been read.
            img.Seek(0);
            bmp.SetSource(img);
            return bmp;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    async private void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The merge tool is checked by its selection state before currentToolboxItem, so it
            // wins over any other active tool.
            if (ToolboxItemClipMerge.IsSelected)
            {
                // Exit the visual stage
                ToolboxItemCategoryEdit_Action();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum._Add_Title)
            {
                Title_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.BackgroundStretch)
            {
                BackgroundStretch_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.MediaVoiceRecord)
            {
                VoiceRecord_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.Volume)
            {
                Volume_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.RotateVideo)
            {
                RotateVideo_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.LensCorrection)
            {
                LensCorrection_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.TransitionFade)
            {
                Transition_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.TimelineChange ||
                     currentToolboxItem == ToolBarItemEnum.ClipChange)
            {
                await UpdateAndPreview();
                ClipBar_DisplayOverlay(false);
            }
            else if (currentToolboxItem == ToolBarItemEnum.DraftUpdateSave)
            {
                ClipBar_DisplayOverlay(false);
            }
            else if (currentToolboxItem == ToolBarItemEnum.DraftUpdateOpen)
            {
                await TryOpenNewProject();
            }
            else if (currentToolboxItem == ToolBarItemEnum.RollCredits)
            {
                RollCredits_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.Save)
            {
                Save_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.PasswordEntry)
            {
                PasswordEntry_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenburnsImageTimeStretch)
            {
                KenburnsImageTimeStretch_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenburnsinAnimation)
            {
                KenburnsinAnimation_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.ChangeProjectFrameProportion)
            {
                await EndChangeProjectFrameProportion();
            }
            else if (currentToolboxItem == ToolBarItemEnum.EditImage)
            {
                await EndImageEdit();
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugOptions)
            {
                DebugAppBarAccept();
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugErrors)
            {
                DebugAppBarAccept();
            }
            else if (currentToolboxItem == ToolBarItemEnum.PromoCode)
            {
                PromoCodeUpgrade();
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugVoiceReverse)
            {
                DebugVoiceReverse_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.TextOverlay)
            {
                TextOverlay_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.ClipSpeedSlow)
            {
                var ok = await TimeStretch(currentClip);

                HideProgressAndEnableAll();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenrunsUpload)
            {
                await KenrunsUpload_End();
            }
            else if (currentToolboxItem == ToolBarItemEnum.VideoRecord)
            {
                VideoRecord_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.CameraFocus)
            {
                CameraFocus_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.Zoom)
            {
                ZoomIn_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.CameraExposureCompensation)
            {
                CameraExposureCompensation_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.CameraSelect)
            {
                CameraSelect_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.CameraFlash)
            {
                CameraFlash_End();
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.VideoRecordSettings)
            {
                VideoRecordSettings_End();
                DeselectAllToolboxItems();
            }
        }
        catch (Exception ex)
        {
            // The error message is shown between the progress overlay and its removal, so the
            // controls end up enabled after a failed accept.
            await ShowProgressAndDisableAll();
            App.DisplayMessage(ex, "App bar Accept" + currentToolboxItem.ToString());
            await HideProgressAndEnableAll();
        }
    }

    /// <summary>
    /// Any exception during cancel ends without a message.
    /// </summary>
    async private void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // A project in progress plus any tool in this list cancels to a brand-new project,
            // which resets the whole editor. Volume, LensCorrection, TransitionFade,
            // TimelineChange, DraftUpdateSave, DraftUpdateOpen, RollCredits, Save, PasswordEntry,
            // DebugErrors and DebugOptions also have their own cancel branches below. Those
            // branches run only when ProjectOngoing is false, because this test comes first.
            if (movieMaker.ProjectOngoing &&
                (currentToolboxItem == ToolBarItemEnum.Volume ||
                currentToolboxItem == ToolBarItemEnum.Rotate ||
                currentToolboxItem == ToolBarItemEnum.LensCorrection ||
                currentToolboxItem == ToolBarItemEnum.TransitionFade ||
                currentToolboxItem == ToolBarItemEnum.TimelineChange ||
                currentToolboxItem == ToolBarItemEnum.DraftUpdateSave ||
                currentToolboxItem == ToolBarItemEnum.DraftUpdateOpen ||
                currentToolboxItem == ToolBarItemEnum.RollCredits ||
                currentToolboxItem == ToolBarItemEnum.Save ||
                currentToolboxItem == ToolBarItemEnum.PasswordEntry ||
                currentToolboxItem == ToolBarItemEnum.DebugErrors ||
                currentToolboxItem == ToolBarItemEnum.DebugOptions ||
                currentToolboxItem == ToolBarItemEnum.ImportMedia ||
                currentToolboxItem == ToolBarItemEnum.Export ||
                currentToolboxItem == ToolBarItemEnum.TitleBackgroundImage))
            {
                await movieMaker.CreateNewProject();
                UpdateMovieMakerBackground();

                currentTrack = movieMaker.DefaultAudioTrack;

                // A fresh project starts with empty recording labels.
                AppResources.CameraRecording = "";
                AppResources.CameraRecordingLowMemory = "";
                AppResources.RecordingVoice = "";

                IsClipBarSelected = true;

                currentClip = movieMaker.DefaultClip as MediaClip;

                // When the draft tool is hidden, the project is marked as ended and the page
                // returns to its initial state.
                if ((ToolboxItemDraft.Visibility == Visibility.Collapsed))
                {
                    ProjectStartEnd(inProgress: false);
                    VisualStateManager.GoToState(this, GUIApplicationStates.ApplicationInitStartedState.ToString(), true);
                }

                // Cancelling an import does not bring back the player controls.
                if (currentToolboxItem != ToolBarItemEnum.ImportMedia)
                {
                    VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
                }

                currentToolboxItem = ToolBarItemEnum.Undefined;
                DeselectAllToolboxItems();

                CloseToolbox();
                DisplayToolbarHighlight(null, visibile: false);
                DisplayToolbarSplit(null, visibile: false);
            }
            else if (currentToolboxItem == ToolBarItemEnum._Add_Title)
            {
                await Title_End(cancel: true);
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.BackgroundStretch)
            {
                BackgroundStretch_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.MediaVoiceRecord)
            {
                VoiceRecord_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.Volume)
            {
                Volume_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.RotateVideo)
            {
                RotateVideo_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.LensCorrection)
            {
                LensCorrection_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.TransitionFade)
            {
                Transition_End(cancel: true);
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.TimelineChange ||
                     currentToolboxItem == ToolBarItemEnum.ClipChange)
            {
                ListBoxToolboxExpandCollapse();
                ClipBar_DisplayOverlay(false);
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenburnsinAnimation)
            {
                KenburnsinAnimation_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenburnsImageTimeStretch)
            {
                KenburnsImageTimeStretch_End(true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.VideoRecord)
            {
                VideoRecord_End(cancel: true);
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.RollCredits)
            {
                RollCredits_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.VoiceIsolatorOn ||
                      currentToolboxItem == ToolBarItemEnum.VoiceIsolatorOff)
            {
                VoiceIsolator_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.TextOverlay)
            {
                TextOverlay_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.PasswordEntry)
            {
                PasswordEntry_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.ChangeProjectFrameProportion)
            {
                await EndChangeProjectFrameProportion(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.MediaInfo)
            {
                EndDisplayMovieInformation();
            }
            else if (currentToolboxItem == ToolBarItemEnum.EditImage)
            {
                await EndImageEdit(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugOptions)
            {
                DebugOptions_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugErrors)
            {
                DebugErrors_End(cancel: true);
                DeselectAllToolboxItems();
            }
            else if (currentToolboxItem == ToolBarItemEnum.PromoCode)
            {
                PromoCodePromoUpgrade_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.ClipSplit)
            {
                DisplayToolbarSplit(null, visibile: false);
            }
            else if (currentToolboxItem == ToolBarItemEnum.DebugVoiceReverse)
            {
                DebugVoiceReverse_End(cancel: true);
            }
            else if (currentToolboxItem == ToolBarItemEnum.KenrunsUpload)
            {
                // Cancelling an upload clears temporary storage before the tool and the app bar
                // are reset.
                ClearTemporaryFileStorage();
                ToolboxItemKenrunsUpload_Deactivated();
                DisableAppBar(AppResourcesServer.Uploading);
                currentToolboxItem = ToolBarItemEnum.Undefined;
                DeselectAllToolboxItems();
                await HideProgressAndEnableAll();
            }
        }
        catch (Exception ex)
        {
        }
    }
}

// The first commit's bodies of ImageEdit, Delete, MoveRight and MoveLeft, written for another design (GridEdit,
// ConfirmDialog, ListViewMediaClips, MessageBox, UndoStack, MoveClipTo); the built members have new bodies.
public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
{
    async private Task ImageEdit()
    {
        GridEdit.Visibility = Visibility.Collapsed;
        ButtonStretch37.IsEnabled = false;
        ButtonStretch54.IsEnabled = false;
        ButtonStretch169.IsEnabled = false;
        ButtonStretch916.IsEnabled = false;
        ButtonStretch32.IsEnabled = false;

        await ShowProgressAndDisableAll(message: AppResources.ToolBoxMediaImageEditingInProgress);

        ToolboxItemEdit_Action();

        ConfirmDialog.DialogCancelled += (o, args) =>
        {
            DeselectAllToolboxItems();
        };

        Action action = () =>
        {
            ConfirmDialog.DialogHeader = AppResources.ToolBoxMediaEditImageTool;
            return;
        };

        await ConfirmDialog.DisplayDialogAsync(action);
    }

    async private void Delete()
    {
        try
        {
            if (movieMaker.IsEmpty)
            {
                return;
            }

            PauseMedia();

            ToolBoxcategoryOpened = false;
            // The clip list is reloaded before SelectedItems is read below.
            await ListMediaClips_Loaded(sender: null, routedEventArgs: null);

            bool ok = false;

            // A Cut with fewer than two selected items opens the edit action and deletes nothing.
            if (currentToolboxItem == ToolBarItemEnum.Cut &&
                ListViewMediaClips.SelectedItems.Count < 2)
            {
                ToolboxItemEdit_Action();
                return;
            }

            if (ListViewMediaClips.SelectedItems.Count < 2)
            {
                // The confirmation appears only while App.MessageBoxResult is None. Any other
                // value counts as already confirmed.
                if (App.MessageBoxResult == MessageBoxResult.None)
                {
                    var messageBoxResult = await MessageBox.ShowAsync(AppResources.ToolBoxMediaDeleteMediaConfirmation,
                         AppResources.ToolBoxMediaDeleteMedia, MessageBoxButton.OKCancel);

                    if (messageBoxResult == MessageBoxResult.OK)
                        ok = true;
                    else
                        ok = false;
                }
                else
                {
                    ok = true;
                }
            }
            else
            {
                string text = string.Format(AppResources.ToolBoxMediaDeleteSelectedItemsConfirmation,
                    ListViewMediaClips.SelectedItems.Count);

                if (App.MessageBoxResult == MessageBoxResult.None)
                {
                    var messageBoxResult = await MessageBox.ShowAsync(text, AppResources.ToolBoxMediaDeleteMedia,
                        MessageBoxButton.OKCancel);

                    if (messageBoxResult == MessageBoxResult.OK)
                        ok = true;
                    else
                        ok = false;
                }
                else
                {
                    ok = true;
                }

                if (ok)
                {
                    var clipCount = movieMaker.Clips.Count;
                    int x;

                    foreach (MediaClipModel item in ListViewMediaClips.SelectedItems)
                    {
                        // An index inside the clip count is removed where it is; any other index
                        // removes position 1.
                        if ((x = item.IndexInComposition()) < clipCount)
                            await movieMaker.RemoveClipAt(x);
                        else
                            await movieMaker.RemoveClipAt(1);
                    }
                }
            }

            if (ok)
            {
                UpdateMediaClipList(movieMaker.Clips);

                // The tag-to-index map is rebuilt after the deletion. Dictionary.Add throws on a
                // repeated tag, so background track tags must be unique.
                BackgroundTagsToIndex = new Dictionary<string, int>();
                var tracks = movieMaker.BackgroundAudioTracks;
                for (int i = 0; i < tracks.Count; i++)
                {
                    var item = tracks[i];
                    BackgroundTagsToIndex.Add(item.Tag, item.IndexInComposition());
                }

                CloseToolbox();
                DisplayToolbarHighlight(null, visibile: false);
                DisplayToolbarSplit(null, visibile: false);

                currentClip = null;

                // A new edit clears the redo history before RemoveClip is pushed for undo.
                RedoStack.Clear();
                UndoStack.Push(UndoRedoEnum.RemoveClip);

                ToolbarNeedSetup = true;
                CloseToolbox();
                await HideProgressAndEnableAll();
            }
            else
            {
                await HideProgressAndEnableAll();
                currentToolboxItem = ToolBarItemEnum.Undefined;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Delete clip failed");
            await HideProgressAndEnableAll();
        }
    }

    async private void MoveRight()
    {
        try
        {
            if (currentToolboxItem == ToolBarItemEnum.MoveClipToRight)
            {
                var currentTrackIndex = currentTrack.IndexInComposition();
                var currentClipIndex = currentClip.IndexInComposition();
                var tracksCount = movieMaker.BackgroundAudioTracks.Count;
                var clipsCount = movieMaker.Clips.Count;

                if (IsClipBarSelected)
                {
                    // Clips move two positions at a time and tracks one. At index clipsCount - 2 a
                    // clip counts as the last movable one, and the move-left action runs instead.
                    if (currentClipIndex == (clipsCount - 2))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentClipIndex < (clipsCount - 1))
                    {
                        if (await movieMaker.MoveClipTo(currentClipIndex, currentClipIndex + 2))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.Clips.Count; i++)
                            {
                                // Writing each element back to its own slot raises a replace
                                // notification for every item, so bound views refresh.
                                movieMaker.Clips[i] = movieMaker.Clips[i];
                            }

                            SelectCurrentClip(mediaPlayer.Position, retry: true);
                            currentClip.IsCursorOver = false;

                            UpdateMediaClipList(movieMaker.Clips);
                        }
                    }
                }
                else
                {
                    if (currentTrackIndex == (tracksCount - 1))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentTrackIndex < (tracksCount - 1))
                    {
                        if (await movieMaker.MoveTrackTo(currentTrackIndex, currentTrackIndex + 1))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.BackgroundAudioTracks.Count; i++)
                            {
                                movieMaker.BackgroundAudioTracks[i] = movieMaker.BackgroundAudioTracks[i];
                            }

                            SelectCurrentTrack(mediaPlayer.Position, retry: true);
                            currentTrack.IsCursorOverClip = false;

                            UpdateMediaClipList(movieMaker.BackgroundAudioTracks);
                        }
                    }
                }

                // After the ruler update, the 0.1 ms nudge changes its value so that its
                // ValueChanged handler runs.
                UpdateSliderRuler(TimeSpan.Zero);
                SliderRuler.Value += 0.1;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "MoveRight");
        }
    }
    async private void MoveLeft()
    {
        try
        {
            if (currentToolboxItem == ToolBarItemEnum.MoveClipToLeft)
            {
                var currentTrackIndex = currentTrack.IndexInComposition();
                var currentClipIndex = currentClip.IndexInComposition();

                if (IsClipBarSelected)
                {
                    // A clip below index 2 cannot move two places left, and a single clip has
                    // nowhere to go. In both cases the move-left action runs instead.
                    if ((currentClipIndex < 2) || ((currentClipIndex > 0) && (movieMaker.Clips.Count <= 1)))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentClipIndex > 0)
                    {
                        if (await movieMaker.MoveClipTo(currentClipIndex, currentClipIndex - 2))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.Clips.Count; i++)
                            {
                                movieMaker.Clips[i] = movieMaker.Clips[i];
                            }

                            UpdateMediaClipList(movieMaker.Clips);
                            SelectCurrentClip(mediaPlayer.Position, retry: true);
                            currentClip.IsCursorOver = false;
                        }
                    }
                }
                else
                {
                    // The first track cannot move left.
                    if (currentTrackIndex < 1)
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentTrackIndex > 0)
                    {
                        if (await movieMaker.MoveTrackTo(currentTrackIndex, currentTrackIndex - 1))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.BackgroundAudioTracks.Count; i++)
                            {
                                movieMaker.BackgroundAudioTracks[i] = movieMaker.BackgroundAudioTracks[i];
                            }

                            UpdateMediaClipList(movieMaker.BackgroundAudioTracks);
                            SelectCurrentTrack(mediaPlayer.Position, retry: true);
                            currentTrack.IsCursorOverClip = false;
                        }
                    }
                }

                UpdateSliderRuler(TimeSpan.Zero);
                SliderRuler.Value -= 0.1;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "MoveLeft");
        }
    }
}
