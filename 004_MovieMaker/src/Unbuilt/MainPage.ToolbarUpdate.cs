using Lumia.Imaging;
using MovieMaker.Common;
using MovieMaker.MovieMakerSync;
using MovieMaker.Models;
using MovieMaker.Views.Dialogs;
using MovieMaker.Views.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Contacts.Provider;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;


namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// This is an async void handler, so an exception after an await would reach the
        /// dispatcher. Every await sits inside this try, and failures go to App.DisplayMessage
        /// tagged with the handler name.
        /// </summary>
        private async void OverlayButtons_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // These are exact type checks. A subclass of AppBarButton or OverlayButton matches
                // neither branch, and its tap is ignored.
                if (sender.GetType() == typeof(AppBarButton))
                {
                    UpdateOverlayButtons(sender);
                }
                else if (sender.GetType() == typeof(OverlayButton))
                {
                    // The overlay is closed before the action starts, so any dialog or page it
                    // opens is not covered by the overlay.
                    Overlay_Tapped(null, null);

                    // This cast cannot fail, because the exact type was checked above.
                    OverlayButton ob = (OverlayButton)sender;

                    // Actions are dispatched by the button's Title text. Several titles are shared
                    // between buttons, such as "youtube", "all clips" and "browse".
                    switch (ob.Title)
                    {
                        // Titles match exactly and case-sensitively. A title not listed here does
                        // nothing, and "change" and "Settings" both open the settings control.
                        case "title":
                            App.engine.SendData("{$OBS-T:{effects}}");
                            AddTitleClip();
                            break;
                        case "mic":
                            ProcessVoiceNote();
                            break;
                        case "instagram":
                            OpenInstagramUpload();
                            break;
                        case "youtube":
                            // Both the primary Share menu and the secondary "pic/video" and
                            // "audio" menus use "youtube". If the button belongs to the secondary
                            // list it means search or download; otherwise it means upload.
                            if (dataSourceSecondaryButtonsItems.Contains(ob))
                            {
                                // Which list the button is in is decided by membership in
                                // dataSourceSecondaryButtonsItems, not by its title.
                                OpenYoutubeSearch();
                            }
                            else
                            {
                                OpenYouTubeUpload();
                            }
                            break;
                        case "save prj":
                            SaveProject(MovieMakerState.saveProject);
                            break;
                        case "wifi link":
                            OpenProjectConsole();
                            break;
                        case "all clips":
                            // The "merge all" and "mute all" buttons both have the title "all
                            // clips", so the text of the TextBlock actually tapped tells them
                            // apart. A tap on any other part of the button does nothing.
                            if (e.OriginalSource.GetType() == typeof(TextBlock) && ((TextBlock)e.OriginalSource).Text == "mute all clips")
                            {
                                await MuteAllClips();
                            }
                            else if (e.OriginalSource.GetType() == typeof(TextBlock) && ((TextBlock)e.OriginalSource).Text == "all clips")
                            {
                                // The label comparison is exact, so changing the visible text of
                                // either button disables it here.
                                await MergeAllClips();
                            }
                            break;
                        case "all images":
                            // TimeSpan ticks are 100 ns, so 10000 * 5000 ticks is 5 seconds, which
                            // is the duration offered to all images.
                            await AssignImageClipsNewDuration(new ImageClipDurationBoxData(new TimeSpan(10000 * 5000)));
                            break;
                        case "camera":
                            ShowCameraUI();
                            break;
                        case "save mp3":
                            await SaveMp3();
                            break;
                        case "save video":
                            // "save video" and "fb/mail/all" share ContinueEncoding and differ
                            // only in the flag passed.
                            await ContinueEncoding(false);
                            break;
                        case "fb/mail/all":
                            await ContinueEncoding(true);
                            break;
                        case "sound effects":
                            OpenEffectGenerator();
                            break;
                        case "ambient":
                            // The action runs only when the label text itself is tapped; a tap
                            // elsewhere on the button is ignored.
                            if (e.OriginalSource.GetType() == typeof(TextBlock) && ((TextBlock)e.OriginalSource).Text == "ambient")
                            {
                                App.engine.SendData("{$OBS-T:{tracklibrary}}");
                                SelectTrackDialog dialog = new SelectTrackDialog(TrackTypeEnum.TrackLibrary);
                                await dialog.ShowAsync();

                                // Only an explicit true adds a track. A dismissed dialog adds
                                // nothing.
                                if (dialog.DialogResult == true)
                                {
                                    // Each add gets a new Guid, so picking the same track twice
                                    // gives two different ids. new TimeSpan() is TimeSpan.Zero.
                                    await AddAudioTrack(new AudioTrackDialogData(dialog.Source.OriginalString, Guid.NewGuid(), new TimeSpan()));
                                }
                            }
                            break;
                        case "exclusive tracks":
                            if (e.OriginalSource.GetType() == typeof(TextBlock) && ((TextBlock)e.OriginalSource).Text == "exclusive tracks")
                            {
                                App.engine.SendData("{$OBS-T:{exclusivetracklibrary}}");
                                SelectTrackDialog dialog = new SelectTrackDialog(TrackTypeEnum.ExclusiveTrackLibrary);
                                await dialog.ShowAsync();

                                if (dialog.DialogResult == true)
                                {
                                    await AddAudioTrack(new AudioTrackDialogData(dialog.Source.OriginalString, Guid.NewGuid(), new TimeSpan()));
                                }
                            }
                            break;
                        case "browse":
                            OpenFilePicker();
                            break;
                        case "view prj":
                            OpenProjectSelector();
                            break;
                        case "change":
                            await ShowSettingsControl();
                            break;
                        case "new prj":
                            // The dialog's result is not read here.
                            NewProjectDialog newProjectDialog = new NewProjectDialog();
                            await newProjectDialog.ShowAsync();
                            break;
                        case "meta data":
                            await ShowProjectDetails();
                            break;
                        case "start over":
                            await ShowStartOver();
                            break;
                        case "publish prj":
                            PublishProject();
                            break;
                        case "Settings":
                            await ShowSettingsControl();
                            break;
                        case "buy":
                            await ShowBuyCoins();
                            break;
                        case "about":
                            SplashScreenInformationDialog splashDialog = new SplashScreenInformationDialog();
                            await splashDialog.ShowAsync();
                            break;
                        case "support":
                            await Launcher.LaunchUriAsync(new Uri("http://support.example/support-page/"));
                            break;
                        case "FAQ":
                            OpenFAQPage();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OverlayButtons_Tapped");
            }
        }

        /// <summary>
        /// This is async void and is called without await, so the caller's catch never sees its
        /// exceptions. It needs its own try.
        /// </summary>
        private async void ShowCameraUI()
        {
            try
            {
                // The page's capture session is stopped and disposed before navigating, presumably
                // so the camera is released for the camera page.
                if (currentMediaCapture != null)
                {
                    // Preview is stopped before Dispose, and both run only when a capture session
                    // exists.
                    await currentMediaCapture.StopPreviewAsync();
                    currentMediaCapture.Dispose();
                }

                (Window.Current.Content as Frame).Navigate(typeof(PhoneCameraPage), mediaPlayer.IsPlaying());
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowCameraUI");
            }
        }

        public async Task<bool> ShowImageEditor(ImageStream file)
        {
            try
            {
                RotateImageSettings settingsControl = new RotateImageSettings(this, file);
                // The dialog is stored in shared state rather than a local. Each call replaces it,
                // and nothing here clears it after the dialog closes.
                MovieMakerState.imageEditorDialog = new ImageEditorInputBox(settingsControl, "change image", 0, 0);
                await MovieMakerState.imageEditorDialog.ShowAsync();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowImageEditor");
            }

            // This always returns false, whatever the dialog does. Callers only learn that the
            // editor was closed.
            return false;
        }
    }
}
