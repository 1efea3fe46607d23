using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.SpeechRecognition;
using Windows.Phone.UI.Input;
using Windows.System;
using Windows.System.Display;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using System.Runtime;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Artistic;
using MovieMaker.Models;
using VideoEffects;
using test;
using Surface_Server;
using EasyHttp.Http;
using dbUtils;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Popups;
using Windows.ApplicationModel.DataTransfer;
using Telerik.Windows.Core.Navigation;
using Windows.UI.Xaml.Media.Imaging;
using Lumia.Imaging.Compositing;
using System.Diagnostics;
using Windows.UI.Xaml.Shapes;
using Windows.Media.Transcoding;
using DayOfWeek = System.DayOfWeek;
using Lumia.Imaging.Transforms;

using MemoryInfoNative;


namespace MovieMaker
{
    public sealed partial class MainPage
    {
        private async void ListboxToolBox_Tapped(object sender, TappedRoutedEventArgs e) {

            // The tool is taken from the tapped element's Tag, which must hold the integer value
            // of a toolbar enum member; anything else makes the parse throw.
            ToolBarItemEnum key = (currentToolboxItem = (ToolBarItemEnum) int.Parse(((FrameworkElement) sender).Tag.ToString()));
            switch (key) {
                case ToolBarItemEnum._Wand:
                case ToolBarItemEnum._Rotation:
                    #region STANDARD EDITING
                    // The project is saved and pushed on the undo list before anything changes, so
                    // undo returns to the state before this edit.
                    await SaveProject();
                    UndoList.Add(dataToSaveForUndo);
                    SaveVisualStates();
                    HideAll();
                    ButtonPlayPause.Visibility = Visibility.Collapsed;
                    if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Image) {
                        // Image clips are written to a 1024 by 768 temporary file and shown
                        // through the ms-appdata path of the temp folder, so the file must be in
                        // that folder.
                        var muk = await movieMaker.SelectedClip.SaveToFile(await Utils.getTempFile("jpg"), 1024, 768);
                        var img = new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appdata:///local/temp/" + muk.Name));
                        image.Source = img;

                        if (key == ToolBarItemEnum._Rotation) {
                            await AddRotation();
                        } else {
                            OverlayLayer.Visibility = Visibility.Visible;
                            GUIOverlayLayer.Visibility = Visibility.Visible;
                            // The overlay opacity is the first key frame of the third animation in
                            // the OverlayClip storyboard; this index depends on the order of the
                            // children in the XAML.
                            OverlayOpacitorValue = ((DoubleAnimationUsingKeyFrames)((Storyboard)VisualStateGroup.FindName("OverlayClip")).Children[2]).KeyFrames[0];
                            OverlayOpacitorValue.DoublePropertyValue = 0.5;
                            OverlayOpacitorLayout.RenderingValue = OverlayOpacitorValue.DoublePropertyValue;
                            ListBoxFilters.Visibility = Visibility.Visible;
                            ListBoxFilters.ItemsSource = (from x in effectCollection select x.Name).ToArray();

                            ((ScrollBar)ListBoxFilters.FindName("VerticalScrollBar")).Visibility = Visibility.Visible;
                            SliderOpacitor.Visibility = Visibility.Visible;

                        }

                    } else if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Video) {
               
                        VideoFileToImageSource(movieMaker.SelectedClip.OriginalFile, 1024, 768);
                        VideoFileUnedited = movieMaker.SelectedClip.OriginalFile;

                        if (key == ToolBarItemEnum._Rotation) {
                            await AddRotation();
                        } else {
                            OverlayLayer.Visibility = Visibility.Visible;
                            GUIOverlayLayer.Visibility = Visibility.Visible;
                            OverlayOpacitorValue = ((DoubleAnimationUsingKeyFrames)((Storyboard)VisualStateGroup.FindName("OverlayClip")).Children[2]).KeyFrames[0];
                            OverlayOpacitorValue.DoublePropertyValue = 0.5;
                            OverlayOpacitorLayout.RenderingValue = OverlayOpacitorValue.DoublePropertyValue;
                            ListBoxFilters.Visibility = Visibility.Visible;
                            ListBoxFilters.ItemsSource = (from x in effectCollection select x.Name).ToArray();

                            ((ScrollBar)ListBoxFilters.FindName("VerticalScrollBar")).Visibility = Visibility.Visible;
                            SliderOpacitor.Visibility = Visibility.Visible;

                        }
                         // A near-zero playback rate keeps the video in place while the effect is
                         // previewed, without stopping the player.
                         mediaPlayer.PlaybackRate = 0.001;

                    }

                     
                    #endregion
                    break;
                case ToolBarItemEnum._Delete:
                    if (movieMaker.SelectedClip != null) {
                        if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Image) {
                            // The last clip is never deleted, so the movie always keeps at least
                            // one clip.
                            if (movieMaker.Clips.Count > 1) {
                                await SaveProject();
                                UndoList.Add(dataToSaveForUndo);
                                movieMaker.Clips.Remove(movieMaker.SelectedClip);
                                StateControlled = "ClipWasDeleted";
                                await LoadTimeLine();
                            }
                            SaveVisualStates();
                        }  else if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Video) {
                            if (movieMaker.Clips.Count > 1) {
                                await SaveProject();
                                UndoList.Add(dataToSaveForUndo);
                                movieMaker.Clips.Remove(movieMaker.SelectedClip);
                                StateControlled = "ClipWasDeleted";
                                await LoadTimeLine();
                            }
                        }
                    }
                    break;
                case ToolBarItemEnum._Cut:
                    if (movieMaker.SelectedClip != null) {
                        await SaveProject();
                        UndoList.Add(dataToSaveForUndo);
                        SaveVisualStates();
                        if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Image) {
                            // The index is taken before removal so the clip that moves into that
                            // slot can be selected next.
                            int oldClipIndex = movieMaker.Clips.IndexOf(movieMaker.SelectedClip);
                            movieMaker.Clips.Remove(movieMaker.SelectedClip);
                            await LoadTimeLine();
                            // After removal the movie is shorter; the player is moved to one
                            // millisecond before the new end so it does not sit past it.
                            if (mediaPlayer.Position.TotalMilliseconds > movieMaker.Clips.Duration().TotalMilliseconds)
                                mediaPlayer.Position = TimeSpan.FromMilliseconds(movieMaker.Clips.Duration().TotalMilliseconds - 1);
                            if (movieMaker.Clips.Count > 0) {
                                // When the removed clip was last, the new last clip is selected
                                // instead, so the index stays in range.
                                movieMaker.SelectedClip = movieMaker.Clips.ElementAt(oldClipIndex >= movieMaker.Clips.Count ? movieMaker.Clips.Count - 1 : oldClipIndex);
                                movieMaker.Clips.SelectionStartTime = movieMaker.SelectedClip.StartTimeInComposition;
                                movieMaker.Clips.SelectionDuration = movieMaker.SelectedClip.Duration;
                            }
                            DeleteClipSequence();
                        }
                        else if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Video) {
                            if (movieMaker.Clips.Count>1) {
                                await SaveProject();
                                UndoList.Add(dataToSaveForUndo);

                                int oldClipIndex = movieMaker.Clips.IndexOf(movieMaker.SelectedClip);
                                movieMaker.Clips.Remove(movieMaker.SelectedClip);
                                await LoadTimeLine();
                                if (mediaPlayer.Position.TotalMilliseconds > movieMaker.Clips.Duration().TotalMilliseconds)
                                    mediaPlayer.Position = TimeSpan.FromMilliseconds(movieMaker.Clips.Duration().TotalMilliseconds - 1);
                                if (movieMaker.Clips.Count > 0) {
                                    movieMaker.SelectedClip = movieMaker.Clips.ElementAt(oldClipIndex >= movieMaker.Clips.Count ? movieMaker.Clips.Count - 1 : oldClipIndex);
                                    movieMaker.Clips.SelectionStartTime = movieMaker.SelectedClip.StartTimeInComposition;
                                    movieMaker.Clips.SelectionDuration = movieMaker.SelectedClip.Duration;
                                }
                            }
                        }
                    }

                    break;
                case ToolBarItemEnum._ImageAdd:
                case ToolBarItemEnum._TitleAdd:
                    await SaveProject();
                    UndoList.Add(dataToSaveForUndo);
                    // Only an image clip with the title tool opens the editor; other cases only
                    // save an undo step.
                    if (movieMaker.SelectedClip.MediaType() == MediaTypeEnum.Image && key == ToolBarItemEnum._TitleAdd) {
                        TitleRecord TitleRecord = movieMaker.GetTitle(movieMaker.SelectedClip);
                        // With no saved title record the editor keeps the title values it already
                        // has.
                        if (TitleRecord != null) {
                            Title.TitleText= TitleRecord.Prompt;
                            Title.FontSize = TitleRecord.FontSize.Value;
                            Title.FontFamily = TitleRecord.FontFamily;
                            Title.Background = new SolidColorBrush(TitleRecord.Background);
                            Title.Foreground = new SolidColorBrush(TitleRecord.Foreground);
                            Title.hAlign = TitleRecord.hAlign;
                            Title.vAlign = TitleRecord.vAlign;
                        }
                        ShowImageEditor(await movieMaker.SelectedClip.OriginalFile.ToStorageFile(), movieMaker.SelectedClip.Duration.TotalSeconds, currentToolboxItem);
                    }
                    break;
                case ToolBarItemEnum._AudioClipAdd:
                    ShowVoiceRecorderPanel();
                    break;
                case ToolBarItemEnum._TransitionAdd:
                    SaveVisualStates();
                    Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIOverlayControlStates.TransitionState.ToString(), true);
                    break;
            }
           
        }

        private async Task AddRotation() {
            try {
                await AddUndo();
                HideAll();
                // Adding 270 and wrapping at 360 turns the clip a quarter turn counterclockwise
                // each time; a null angle counts as 0, so the steps run 0, 270, 180, 90, 0.
                movieMaker.SelectedClip.RotationAngle = (float?)((float?)((movieMaker.SelectedClip.RotationAngle == null ? 0f : movieMaker.SelectedClip.RotationAngle) + 270f) % 360f);
                UpdateSelectedClipInEditor();

            } catch (Exception ex) {
                App.DisplayMessage(ex, "RotationCounterclockwise");
            }
        }

        private async Task<InMemoryRandomAccessStream> Opacitize(IRandomAccessStream imageStream, int width, int height) {
            // The first pass darkens by 0.4 and adds 0.1 saturation; the later blur and blend work
            // on this result, not the original stream.
            var renderer = new WriteableBitmapRenderer(new ExposureSaturationAdjustment() { Exposure = -0.4, Saturation = +0.1 }, imageStream.CloneStream(), width, height);
            var output = await renderer.RenderAsync();

            // A blur of 20 gives the soft layer that is blended back over the darkened image.
            var blur = new BlurEffect(output) { BlurAmount = 20 };
            var blurRenderer = new WriteableBitmapRenderer(blur, output);
            var blurOutput = await blurRenderer.RenderAsync();

            var blend = new BlendEffect(new IImageProvider[] { output, blurOutput }) {
                Background = BlendFunction.Saturate,
                Foreground = BlendFunction.Color
            };

            var blendRenderer = new WriteableBitmapRenderer(blend, blurOutput);
            var blendOutput = await blendRenderer.RenderAsync();

            var jpegEffect = await EncodedImage.CreateJpegAsync(blendOutput);
            IRandomAccessStream jpegStream = new InMemoryRandomAccessStream();

            var jpegEffectRenderer = new JpegRenderer(jpegEffect);
            var jpegOutput = await jpegEffectRenderer.RenderAsync();

            // The JPEG bytes are copied into a fresh in-memory stream, which the caller owns. The
            // write wrapper buffers, so it is flushed before the stream is handed back.
            using (var _stream = jpegOutput.AsStream()) {
                var _target = jpegStream.AsStreamForWrite();
                await _stream.CopyToAsync(_target);
                await _target.FlushAsync();
            }

            return (InMemoryRandomAccessStream)jpegStream;
        }

        private async Task ExtractFrame() {
            try {
                // Extraction runs only while media is loaded and playing or paused; in any other
                // state nothing happens.
                if (mediaPlayer.CurrentState == MediaElementState.Playing || mediaPlayer.CurrentState == MediaElementState.Paused) {
                    TimeSpan time = mediaPlayer.Position;
                    FileInfo tempFile = await Utils.getTempFile("mp4");
                    await movieMaker.Extract(tempFile, time);
                    await (await tempFile.FullName.ToStorageFile()).MoveAsync(await Utils.GetCurrentVideoFolder());

                    string filenameToDisplay = tempFile.Name;

                    // The dialog returns the button number starting at 1, in the order of the
                    // labels given.
                    switch (await MessageDialogHelper.ShowDialog(filenameToDisplay, "YOUR FRAME!", new string[] { "Save to media", "Share", "Open" })) {
                        case 1:
                            await Launcher.LaunchFolderAsync(await Utils.GetCurrentVideoFolder());

                            break;
                        case 2:
                            // The share handler is added each time this option is chosen.
                            DataTransferManager.GetForCurrentView().DataRequested += MainPage_DataRequested;
                            DataTransferManager.ShowShareUI();
                            break;
                        case 3:
                            await Launcher.LaunchFileAsync(await (await Utils.GetCurrentVideoFolder()).GetFileAsync(filenameToDisplay));
                            break;
                    }

                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ExtractFrame");
            }
        }

        public async Task ShowImageEditor(StorageFile file, double duration = 1, ToolBarItemEnum editType = ToolBarItemEnum._ImageAdd) {
            try {
                this.currentVideoRuleTitle = null;
                // The flag is held while the fields are reset, so handlers that watch for edits do
                // not take the reset for a user change.
                noChangeFlag = true;

               
                // Clear all value
                this.TextBoxImageDuration.Text = duration.ToString(CultureInfo.InvariantCulture.NumberFormat);
                this.initImageFile = null;
                this.initImageFileBackup = null;


                if (file != null) {

                    if (currentToolboxItem == ToolBarItemEnum._TitleAdd) {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.SetSource(await file.OpenReadAsync());
                        SetImageSource(EditingImg, bitmap, file);
                        CreateThumbnailFileAsync(file);
                    } else {

                        // The file name is built from the current time down to ten-thousandths of
                        // a second, so two copies made in a row get different names.
                        string fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + file.FileType;
                        StorageFile destFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName);

                        using (IRandomAccessStream stream = await file.OpenReadAsync()) {
                            BitmapDecoder bitmapDecoder = await BitmapDecoder.CreateAsync(stream);

                            // Calculate desired width and height
                            int originalWidth = (int)bitmapDecoder.PixelWidth;
                            int originalHeight = (int)bitmapDecoder.PixelHeight;
                            // The ratio keeps the shape of the source image; for 4000 by 3000
                            // pixels it is 1.333, giving 1024 by 768.
                            double ratio = (double)originalWidth / (double)originalHeight;
                            int width = 1024;
                            int height = (int)(width / ratio);
                            // A very wide image would come out too short for the overlay buttons;
                            // 4000 by 200 gives height 51, which is raised to 100, and the width
                            // becomes 2000 to keep the ratio.
                            if (height < 100) // make sure to have same space for the bottons
                            {
                                height = 100;
                                width = (int)(height * ratio);
                            }

                            // Convert to WriteableBitmap
                            WriteableBitmap writeableBitmap = new WriteableBitmap(width, height);
                            // The decoded bitmap replaces the one sized above once the stream has
                            // been read.
                            WaitForCompletion((o, args) => writeableBitmap = (WriteableBitmap)o, await writeableBitmap.FromStream(stream));
                            SetImageSource(BkgImgInit, writeableBitmap, file);

                        }
                    }
                }

                // Only after loading is finished do later changes count as edits.
                noChangeFlag = false;

                Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIOverlayControlStates.edEditImage.ToString(), true);
                bool reset = false;
                // A new image starts with an empty, centred title; a title edit keeps the values
                // loaded from the clip's saved title record.
                if (editType == ToolBarItemEnum._ImageAdd) {
                    Title.TitleText = "";
                    Title.hAlign = TextAlignment.Center;
                    Title.vAlign = VerticalAlignment.Center;
                    reset = true;
                }

                ResetRatio(reset);
                SetOverlaysButtonsText(editType);
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ShowImageEditor");
            }

        }

        #region FILTER CODE

        private async void listBoxFilters_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Resetting the items clears the selection (index -1); there is no filter to apply.
            if (ListBoxFilters.SelectedIndex < 0)
                return;

            var path = EditingImg.Source as BitmapImage; ;

            if (path != null) {
                path.DecodePixelWidth = 1024;
            } else {
                // Without a bitmap source the image is rebuilt from the path stored in its Tag,
                // relative to the element's base URI.
                EditingImg.Source = new BitmapImage(new Uri(EditingImg.BaseUri, EditingImg.Tag.ToString()));

                path = EditingImg.Source as BitmapImage;
            }
           
           // The filter is chosen by its lower-cased name, so the names in the collection must
           // match these cases apart from letter case.
           string imgFilter = effectCollection[ListBoxFilters.SelectedIndex].Name.ToLower();
        
            switch (imgFilter) {
                case "normal":
                   
                    Face1.Text = "";
                    await LoadFilTerGruop1();
                    break;
                case "black and white":
                    await ApplyPrimitiveFilterToPathAsync(path.UriSource, OverlayOpacitorValue.DoublePropertyValue);

                    Face1.Text = "BLACK&&&WHITE ";
                    await LoadFilTerGruop3();
                    break;
                
            }

        }
        #endregion

        private async void AppBarButtonContinueLastProject_Click(object sender, RoutedEventArgs e) {
            if (await movieMaker.SelectedClip.SaveXmlStringAsync<string>(await Utils.getTempFile("xml")) != null) {
                HideAll();
                Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIEditorStates.NormalState.ToString(), true);
            }
        }

        private async Task ExtractMp3() {
            try {
                if (mediaPlayer.CurrentState == MediaElementState.Playing || mediaPlayer.CurrentState == MediaElementState.Paused) {
                    FileInfo extractedTempFile = await Utils.getTempFile("mp3");
                    FileInfo tempFile = await Utils.getTempFile("m4a");
                    await movieMaker.Extract(tempFile);
                    await (await tempFile.FullName.ToStorageFile()).MoveAsync(await Utils.GetCurrentVideoFolder());
                    // The name shown and opened is the moved m4a file.
                    extractedTempFile = tempFile;

                    string filenameToDisplay = extractedTempFile.Name;

                    switch (await MessageDialogHelper.ShowDialog(filenameToDisplay, "Audio track", new string[] { "Save to media", "Share", "Open" })) {
                        case 1:
                            await Launcher.LaunchFolderAsync(await Utils.GetCurrentVideoFolder());

                            break;
                        case 2:
                            DataTransferManager.GetForCurrentView().DataRequested += (s, ev) => {
                                DataRequest dataRequest = ev.Request;
                            };
                            DataTransferManager.ShowShareUI();
                            break;
                        case 3:
                            // The file is opened where it was moved to, the current video folder.
                            await Launcher.LaunchFileAsync(await (await Utils.GetCurrentVideoFolder()).GetFileAsync(filenameToDisplay));
                            break;
                    }

                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ExtractMp3");
            }
        }

        private async void AppBarRestart_Click(object sender, RoutedEventArgs e) {
            FileInfo file = await Utils.getTempFile("xml");
            // The recent project lives in a temp XML file; without it there is nothing to restore.
            if (file.Exists) {
                switch (await MessageDialogHelper.ShowDialog("Do you want to continue the recent project?", "Restore Recent Project", new string[] { "Yes", "No" })) {
                    case 1:
                        await movieMaker.OpenClipProject(await file.FullName.ToStorageFile());
                        break;

                    case 2:
                        await App.NotifyUserAsync("A new project is successfully loaded");
                        movieMaker.New();
                        break;
                }
            } else {
                await App.NotifyUserAsync("There is no recent project.");
            }
        }

        private async void AppBarCleanTemp_Click(object sender, RoutedEventArgs e) {
            try {
                if (await MessageDialogHelper.ShowDialog("Do you want to clear the cache?", "") == 1) {
                    await Utils.CleanTemp();
                    await App.NotifyUserAsync("Cache folder empty");
                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "AppBarCleanTemp_Click");
            }
        }

        private async Task RunConsole() {
            try {
                // The server is made once and kept, so the same button starts and stops it.
                if (server == null)
                    server = new Server();

                if (!server.IsRunning) {
                    // Handlers are added each time the server starts.
                    server.NewFileCreated += server_NewFile;
                    server.ClientConnected += server_Connected;
                    // The server listens on port 5100.
                    server.StartServer(5100);

                    await App.NotifyUserAsync("It's ON..HOLD your phone and copy the video files sent from the Friends as they connect to FotoType..so you can share further!!");
                } else {
                    server.StopServer();
                    await App.NotifyUserAsync("Stop Sharing ");
                }
            } catch (Exception e) {
                Debug.WriteLine(e.Message);
            }
            
        }

        private async void server_NewFile(object sender) {
            string filepath = ((Surface_Server.Models.UploadedFileInfo)sender).ServerFilePath;
        }

        private async void server_Connected(object sender) {
            await App.NotifyUserAsync("New Bro Connected");
        }

        private async Task<bool> PrepareUploadToYouTube() {
            bool prepared = false;
            if (ShareOnYouTube) {
                if (String.IsNullOrEmpty(Title.TitleText))
                    Title.TitleText = "Movie Maker On WP";
                // Line breaks are removed so the title is a single line.
                Title.TitleText = Title.TitleText.Replace("\n", "");
                Title.TitleText = Title.TitleText.Replace("\r", "");
                // Sharing is ready only with an access token; without one the user is only asked
                // and false is returned.
                if (accessToken != null) {
                    prepared = true;
                } else {
                    await MessageDialogHelper.ShowDialog("Would you share this video on YouTube", "Share clip on YouTube", new string[] { "OK", "Cancel" });
                }
            }
            return prepared;
        }

        private async Task<bool> PrepareUploadToInstagram() {
            bool prepared = false;
            if (ShareOnInstagram) {
                if (accessToken != null) {
                    prepared = true;
                } else {
                    await MessageDialogHelper.ShowDialog("Would you share this video on Instagram", "Share clip on Instagram", new string[] { "OK", "Cancel" });
                }
            }
            
            return prepared;
        }

        async Task SaveProject() {
            // The snapshot is both written to a temp XML file and kept in memory as the undo
            // point.
            dataToSaveForUndo = await movieMaker.SelectedClip.SaveXmlStringAsync<XmlElement>(await Utils.getTempFile("xml"));
        }

        private async Task AddUndo() {
            await SaveProject();
            UndoList.Add(dataToSaveForUndo);
        }

        private async void ButtonUndo_Click(object sender, RoutedEventArgs e) {
            if (UndoList.Count > 0) {
                // The current state is saved for redo before the undo entry is applied.
                await AddRedo();
                // A null entry on top of the list means there is nothing to restore; the button is
                // disabled while the notice shows so it cannot be pressed again.
                if ((XmlElement)UndoList[UndoList.Count - 1] == null) {
                    storeUndoListItems.IsEnabled = false;
                    await App.NotifyUserAsync("Nothing to do now!");
                    storeUndoListItems.IsEnabled = true;
                    return;
                }
                await movieMaker.OpenClipProjectToUndoAction((XmlElement)UndoList[UndoList.Count - 1]);
                // The entry is removed only after it has been applied, so a failed restore leaves
                // it on the list.
                UndoList.RemoveAt(UndoList.Count - 1);
                UpdateSelectedClipInEditor();
                RedoList.RemoveAt(RedoList.Count - 1);
            } else {
                // With an empty list the last saved snapshot, if any, is reloaded.
                if (dataToSaveForUndo == null)
                    return;
                await movieMaker.OpenClipProjectToUndoAction(dataToSaveForUndo);
                UpdateSelectedClipInEditor();
            }
            HideAll();
            Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIEditorStates.NormalState.ToString(), true);
        }

        private async void ButtonRedo_Click(object sender, RoutedEventArgs e) {
            if (RedoList.Count > 0) {
                // A null redo entry is treated like the empty case and only shows a notice.
                if ((XmlElement)RedoList[RedoList.Count - 1] == null) {
                    storeRedoListItems.IsEnabled = false;
                    await App.NotifyUserAsync("Nothing to do now!");
                    storeRedoListItems.IsEnabled = true;
                    return;
                }
                await movieMaker.OpenClipProjectToUndoAction((XmlElement)RedoList[RedoList.Count - 1]);
                RedoList.RemoveAt(RedoList.Count - 1);
                UpdateSelectedClipInEditor();
            }
            HideAll();
            Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIEditorStates.NormalState.ToString(), true);
        }

        private async void ButtonStartRecording_Tapped(object sender, TappedRoutedEventArgs e) {
            try {
                mediaPlayer.IsMuted = true;
                // The start position is kept so the player can return to it once the recording
                // file is set up.
                TimeSpan position = mediaPlayer.Position;
                soundfile = await Utils.getTempFile("mp3");
                sampleProvider = Utils.CreateSampleProvider(position);
                // The sample source starts at the current position and is written as 16-bit wave
                // data to the temp file.
                WaveFileWriter.CreateWaveFile16(soundfile.FullName, sampleProvider);

                ButtonStopRecording.Visibility = Visibility.Visible;
                ButtonStartRecording.Visibility = Visibility.Collapsed;
                isAudioInsert = false;

                // Playback restarts from where recording began, muted, so the voice is recorded
                // over the movie without its sound.
                mediaPlayer.Position = position;
                noChangeFlag = false;
                mediaPlayer.Play();
            } catch (Exception e2) {
                App.DisplayMessage(e2, "ButtonStartRecording_Tapped");
            }
        }

        private async void ButtonStopRecording_Tapped(object sender, TappedRoutedEventArgs e) {
            try {
                mediaPlayer.IsMuted = true;
                mediaPlayer.Pause();
                TimeSpan position = mediaPlayer.Position;
                ButtonStartRecording.Visibility = Visibility.Collapsed;
                // The recording is placed on the audio track at the position where playback was
                // paused.
                ToolBarAddNewAudioTrackClip(soundfile.FullName, position);
                ButtonStopRecording.Visibility = Visibility.Collapsed;
                mediaPlayer.Pause();
                // Sound comes back only after the track has been added.
                mediaPlayer.IsMuted = false;
                return;
            } catch (Exception e2) {
                App.DisplayMessage(e2, "ButtonStopRecording_Tapped");
            }
        }
    }
}

namespace MovieMaker
{
    // The first commit's body of TextBlockPageTitle_Tapped, a project-file wizard written for another design
    // (FilePickerFileWizardProperties, FileBrowserCommandEnum, movieMaker.OpenClipProject); the built handler calls
    // UnlockCode.
    public sealed partial class MainPage
    {
        private async void TextBlockPageTitle_Tapped(object sender, TappedRoutedEventArgs e) {
            FilePickerFileWizardProperties filePickerFileWizardProperties = new FilePickerFileWizardProperties("VideoMovieMaker", List2.ToList());
            var res = await filePickerFileWizardProperties.wait(this);
            // Each pass through this loop creates a folder in the first checked location and then
            // leaves, or shows the wizard again after an error.
            while (res.Command == FileBrowserCommandEnum.FolderAndFileCreationMode) {
                try {
                    filePickerFileWizardProperties.newFolder.FolderCreate = false;
                    var itemsFolderCreate = await filePickerFileWizardProperties.rowsListPayElementStack.GetAllWizardFilePickerItems();
                    for (int i = 0; i < itemsFolderCreate.Count; i++) {
                        if (filePickerFileWizardProperties.Tag1(filePickerFileWizardProperties.rowsListPayElementStack.Rows[i])) {

                            await((Windows.Storage.StorageFolder)filePickerFileWizardProperties.rowsListPayElementStack.Tag(filePickerFileWizardProperties.rowsListPayElementStack.Rows[i])).CreateFolderAsync(filePickerFileWizardProperties.newFolder.NameFolder);
                            return;
                        }
                    }
                } catch (Exception ex) {
                    App.DisplayMessage(ex, "TextBlockPageTitle_Tapped");

                }
                res = await filePickerFileWizardProperties.wait(this);
            }
            try {
                if (res.Command == FileBrowserCommandEnum.None) {
                    var items = await filePickerFileWizardProperties.rowsListPayElementStack.GetAllWizardFilePickerItems();

                    for (int i = 0; i < items.Count; i++) {
                        // Every checked row that holds a file is opened as a project, one after
                        // another.
                        if (filePickerFileWizardProperties.Tag1(filePickerFileWizardProperties.rowsListPayElementStack.Rows[i])) {
                            if (items[i].FileOrFileInfo is Windows.Storage.StorageFile) {
                                var f = filePickerFileWizardProperties.Tag(filePickerFileWizardProperties.rowsListPayElementStack.Rows[i]) as StorageFile;
                                await movieMaker.OpenClipProject(f);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "AppBarButtonRestart");
            }
        }
    }
}
