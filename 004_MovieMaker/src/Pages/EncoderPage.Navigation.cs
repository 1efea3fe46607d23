/*
 * Prepares the encoder page for either audio or video output, depending on the navigation
 * parameter. It hooks the hardware back button while the page is shown and unhooks it on leaving.
 * It resolves a default save folder and keeps it in selectedFolder across visits. The IsMp3 flag
 * set here later routes EncodeMedia to the audio or video encoder.
 */
using System;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker.Pages {
    public sealed partial class EncoderPage : Page,IFolderPickerContinuable {
        protected override async void OnNavigatedTo(NavigationEventArgs e) {
            try {
                Windows.Phone.UI.Input.HardwareButtons.BackPressed += HardwareButtons_BackPressed;
                // Only the string "mp3" selects audio mode; a null or any other parameter falls
                // through to video setup.
                if( e.Parameter != null && (string)e.Parameter == "mp3" ) {
                    IsMp3 = true;
                    // The time-based name, for example 03_14_09_05_07, has no extension for audio,
                    // while the video branch appends ".mp4".
                    TextBoxFileName.Text = DateTime.Now.ToString("MM_dd_HH_mm_ss");
                    TextBlockTitle.Text = "save audio track";
                    // The folder is resolved only when none is held yet, so a folder picked during
                    // an earlier visit survives later navigations.
                    if( selectedFolder == null ) {
                        selectedFolder = await KnownFolders.MusicLibrary.CreateFolderAsync("MovieMaker", CreationCollisionOption.OpenIfExists);
                        // The library folder path is passed as the settings default, so a result
                        // equal to it means no other folder was stored.
                        var musicFolder = Utils.GetSettings("SaveMusicFolder",selectedFolder.Path, false);
                        // Like the video branch, a stored music folder that fails to open is
                        // ignored, so the Music library folder stays selected.
                        if (musicFolder != selectedFolder.Path) {
                            try {
                                selectedFolder = await StorageFolder.GetFolderFromPathAsync(musicFolder);
                            }
                            catch (Exception) {
                            }
                        }
                    }
                } else {
                    TextBoxFileName.Text = DateTime.Now.ToString("MM_dd_HH_mm_ss") + ".mp4";
                    // When FlagU2IG is set, the rate and fps controls are hidden; otherwise both
                    // are shown again.
                    if (App.FlagU2IG) {
                        ComboBoxRate.Visibility = Visibility.Collapsed;
                        SliderFps.Visibility = Visibility.Collapsed;
                    } else {
                        ComboBoxRate.Visibility = Visibility.Visible;
                        SliderFps.Visibility = Visibility.Visible;
                    }

                    if ( selectedFolder == null ) {
                        selectedFolder = await KnownFolders.PicturesLibrary.CreateFolderAsync("MovieMaker", CreationCollisionOption.OpenIfExists);
                        var videoFolder = Utils.GetSettings("SaveVideoFolder",selectedFolder.Path, false);
                        if (videoFolder != selectedFolder.Path) {
                            try {
                                selectedFolder = await StorageFolder.GetFolderFromPathAsync(videoFolder);
                            }
                            catch (Exception) {
                            }
                        }
                    }
                }
                // The label and Init run only after the folder await completes, so they see the
                // final folder.
                UpdateSelectedFolderTxt();
                Init();
            }
            catch (Exception ex) {
                App.DisplayMessage(ex, "Encoder.OnNavigateTo");
            }
        }

        protected override async void OnNavigatedFrom(NavigationEventArgs e) {
            try {
                // Unhooking here keeps this page's back handler from firing after navigation has
                // moved to another page.
                Windows.Phone.UI.Input.HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
                await App.HideStatusBar();
                OnLeftPage(e);
            }
            catch (Exception ex) {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }
        }

        /// <summary>
        /// Being async void, any exception from either encoder is not observed by the caller.
        /// </summary>
        private async void EncodeMedia() {
            if (IsMp3) {
                await EncodeAudio();
            }
            else {
                await EncodeVideo();
            }
        }
    }
}
