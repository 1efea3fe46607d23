/*
 * Code-behind handlers for the main editor page. They step the playback position one frame at a
 * time, set up the shared file picker to open projects, media clips or audio tracks, and switch
 * the page into the voice recorder panel. They also preview the last voice recording, toggle mute,
 * and apply colours to a title. The pickers use the Windows Phone "AndContinue" calls, so each
 * picker handler only configures the shared fileOpenPicker and starts it. The picked files arrive
 * later through app activation, and the media pickers tag the request with an "Operation" entry in
 * ContinuationData. Most handlers catch exceptions and report them through App.DisplayMessage with
 * their own name.
 */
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
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Microsoft.WindowsAzure.MobileServices;
using Windows.UI.Popups;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.Xaml.Media.Imaging;
using System.Diagnostics;
using Windows.UI.Xaml.Shapes;
using Windows.Media.Transcoding;
using DayOfWeek = System.DayOfWeek;
using Lumia.Imaging.Transforms;



namespace MovieMaker
{
    public sealed partial class MainPage
    {

        /// <summary>
        /// Returns the length of one frame at the given composition position, falling back to 33 ms
        /// when no clip covers it. Clip bounds are inclusive at both ends, so at a boundary the
        /// earlier clip wins because FirstOrDefault takes the first match. Image clips take the
        /// frame rate of the composition's default encoding profile, and other clips take their own
        /// video frame rate. The division is integer arithmetic, so 30000/1001 gives 29 fps and
        /// then 1000/29 gives 34 ms.
        /// </summary>
        private TimeSpan GetFrameDuration(TimeSpan position) {
            try {
                var frameDuration = TimeSpan.FromMilliseconds(33);
                var clip = movieMaker.Clips.FirstOrDefault(x => x.StartTimeInComposition <= position && x.EndTimeInComposition >= position);
                if (clip != null) {
                    if (clip.MediaType() == MediaTypeEnum.Image) {
                        var p = movieMaker.GetComposition().CreateDefaultEncodingProfile().Video.FrameRate;
                        var frameRate = p.Numerator / p.Denominator;
                        frameDuration = TimeSpan.FromMilliseconds(1000 / frameRate);
                    } else {
                        var p = clip.GetVideoEncodingProperties().FrameRate;
                        uint frameRate = p.Numerator/p.Denominator;
                        frameDuration = TimeSpan.FromMilliseconds(1000 / frameRate);
                    }
                }
                return frameDuration;
            } catch (Exception ex) {
                App.DisplayMessage(ex, "GetFrameDuration");
                return TimeSpan.FromMilliseconds(33);
            }
        }


        /// <summary>
        /// Advances the player by one frame, with the step length taken from GetFrameDuration at
        /// the player's current position.
        /// </summary>
        private void ButtonNextFrame_Click(object sender, RoutedEventArgs e) {
            try {
                if (App.movieMaker.IsEmpty)
                    return;
                var frameDuration = GetFrameDuration(mediaPlayer.Position);
                // The new value is built from the slider value, not from the player position, and
                // is capped at the slider maximum so the last press stays at the end.
                var val = SliderRuler.Value + frameDuration.TotalMilliseconds;
                if (val >= SliderRuler.Maximum) val = SliderRuler.Maximum;
                var newPosition = TimeSpan.FromMilliseconds(val);
                // The toolbar is refreshed only when the capped value actually differs, so
                // pressing at the end does not repeat the update.
                if (SliderRuler.Value != val) UpdateToolbar(newPosition);
                mediaPlayer.Position = newPosition;
                textBlockPosition.Text = Utils.FormatTime(newPosition, true);

                // The flag is raised for this one assignment only and cleared at once, so the
                // slider change can be told apart from a user drag.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = val;
                skipSliderRuler_ValueChanged = false;
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ButtonNextFrame_Click");
                // Unlike most handlers here, this one reports the error and then rethrows it.
                throw;
            }
        }



        /// <summary>
        /// Looks up the toolbar entry titled "Paste". It yields null when there is none, and
        /// SingleOrDefault throws if two entries share that title.
        /// </summary>
        private ListBoxToolItem ToolboxItemPaste {
            get {
                return dataSourceToolbarItems.SingleOrDefault(x => x.Title == "Paste");
            }
        }





        /// <summary>
        /// Copies the slider value into the image-duration text box and clears noChangeFlag to mark
        /// the duration as edited. The null checks let the handler run even while either control
        /// does not exist yet.
        /// </summary>
        private void SliderDuration_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            try {
                if (this.TextBoxImageDuration != null && this.SliderDuration != null) {
                    noChangeFlag = false;
                    this.TextBoxImageDuration.Text = this.SliderDuration.Value.ToString();

                }
            } catch (Exception ex) {
                App.DisplayMessage(ex, "SliderDuration_ValueChanged");
            }

        }



        private void TextBoxImageTitle_TextChanged(object sender, TextChangedEventArgs e) {
        }



        private void TextBlockPageTitle_Tapped(object sender, TappedRoutedEventArgs e) {
            // Taps on the page title count toward the unlock code hint.
            UnlockCode();
        }


        /// <summary>
        /// Configures the shared picker for a single ".mm" project file from the Documents library.
        /// Unlike the media pickers, it sets no "Operation" continuation entry.
        /// </summary>
        private void AppBarButtonLoadProject_Click(object sender, RoutedEventArgs e) {
            try {
                fileOpenPicker.CommitButtonText = "Open Movie Maker Project";
                fileOpenPicker.ViewMode = PickerViewMode.List;
                fileOpenPicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
                fileOpenPicker.FileTypeFilter.Clear();
                fileOpenPicker.FileTypeFilter.Add(".mm");
                fileOpenPicker.PickSingleFileAndContinue();
            } catch (Exception ex) {
                App.DisplayMessage(ex, "AppBarButtonLoadProject_Click");
            }
        }

        /// <summary>
        /// Opens the help page in the system browser; the launch result is not checked.
        /// </summary>
        private async void ButtonHelp_Click(object sender, RoutedEventArgs e) {
            var uri = new Uri("http://www.vendor.example/MovieMaker/index.htm");
            var success = await Windows.System.Launcher.LaunchUriAsync(uri);
        }

        /// <summary>
        /// Shows an about dialog whose secondary button opens the source code page in the browser.
        /// </summary>
        private async void ButtonAbout_Click(object sender, RoutedEventArgs e) {
            ContentDialog ctd = new ContentDialog();
            try {
                ctd.Title = "Movie Maker For Windows Phone 8.1";
                ctd.SecondaryButtonText = "Source Code";
                ctd.PrimaryButtonText = "OK";
                ctd.Content = "Alex Sample";
              
                // Only the secondary button leads anywhere; the primary button or dismissing the
                // dialog just closes it.
                if (await ctd.ShowAsync() == ContentDialogResult.Secondary)
                    await Windows.System.Launcher.LaunchUriAsync(new Uri("https://code.example/moviemaker"));
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ButtonAbout_Click");
            }
        }




        private void ToolBarAddNewClip_Tapped(object sender, TappedRoutedEventArgs e) {
            BrowseForNewClip();
        }

        /// <summary>
        /// Prepares the shared picker for several files at once in thumbnail view, starting in the
        /// Pictures library. Video, image and audio extensions are all allowed, so any of these can
        /// be added as a clip.
        /// </summary>
        private void BrowseForNewClip() {
            try {
                fileOpenPicker.CommitButtonText = "Add to movie";
                fileOpenPicker.ViewMode = PickerViewMode.Thumbnail;
                fileOpenPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                fileOpenPicker.FileTypeFilter.Clear();
                fileOpenPicker.FileTypeFilter.Add(".wmv");
                fileOpenPicker.FileTypeFilter.Add(".mp4");
                fileOpenPicker.FileTypeFilter.Add(".3gp");
                fileOpenPicker.FileTypeFilter.Add(".3g2");
                fileOpenPicker.FileTypeFilter.Add(".m4v");
                fileOpenPicker.FileTypeFilter.Add(".mov");

                fileOpenPicker.FileTypeFilter.Add(".jpg");
                fileOpenPicker.FileTypeFilter.Add(".bmp");
                fileOpenPicker.FileTypeFilter.Add(".png");
                fileOpenPicker.FileTypeFilter.Add(".gif");
                fileOpenPicker.FileTypeFilter.Add(".tiff");
                fileOpenPicker.FileTypeFilter.Add(".exif");
                fileOpenPicker.FileTypeFilter.Add(".ico");

                fileOpenPicker.FileTypeFilter.Add(".mp3");
                fileOpenPicker.FileTypeFilter.Add(".wma");
                fileOpenPicker.FileTypeFilter.Add(".wav");
                fileOpenPicker.FileTypeFilter.Add(".3g2");
                fileOpenPicker.FileTypeFilter.Add(".m4a");
                fileOpenPicker.FileTypeFilter.Add(".amr");
                fileOpenPicker.FileTypeFilter.Add(".aac");

                // "AddMedia" tells the continuation handling which operation the returned files
                // belong to.
                fileOpenPicker.ContinuationData["Operation"] = "AddMedia";
                fileOpenPicker.PickMultipleFilesAndContinue();
            } catch (Exception ex) {
                App.DisplayMessage(ex, "BrowseForNewClip");
            }
        }


        private void ToolBarAddNewTrack_Tapped(object sender, TappedRoutedEventArgs e) {
            BrowseForNewTrack();
        }

        /// <summary>
        /// Same pattern as BrowseForNewClip, but limited to audio extensions, starting in the Music
        /// library, shown as a list and tagged "AddTrack".
        /// </summary>
        private void BrowseForNewTrack() {
            try {
                fileOpenPicker.CommitButtonText = "Add to movie";
                fileOpenPicker.ViewMode = PickerViewMode.List;
                fileOpenPicker.SuggestedStartLocation = PickerLocationId.MusicLibrary;
                fileOpenPicker.FileTypeFilter.Clear();
                fileOpenPicker.FileTypeFilter.Add(".mp3");
                fileOpenPicker.FileTypeFilter.Add(".wma");
                fileOpenPicker.FileTypeFilter.Add(".wav");
                fileOpenPicker.FileTypeFilter.Add(".3gp");
                fileOpenPicker.FileTypeFilter.Add(".3g2");
                fileOpenPicker.FileTypeFilter.Add(".m4a");
                fileOpenPicker.FileTypeFilter.Add(".amr");
                fileOpenPicker.FileTypeFilter.Add(".aac");

                fileOpenPicker.ContinuationData["Operation"] = "AddTrack";
                fileOpenPicker.PickMultipleFilesAndContinue();
            } catch (Exception ex) {
                App.DisplayMessage(ex, "BrowseForNewTrack");
            }
        }


        private void server_UploadComplete(object sender) {
        }





        /// <summary>
        /// Toggles the overlay for the add button. If that fails, the page is forced back to
        /// NoOverlayState before the error is shown.
        /// </summary>
        private void AppBarButtonAdd_Click(object sender, RoutedEventArgs e) {
            try {
                UpdateOverlayButtons(sender);
            } catch (Exception ex) {
                Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
                App.DisplayMessage(ex, "AppBarButtonAdd_Click");
            }

        }



        /// <summary>
        /// Toggles the overlay for the share button, without resetting the overlay state on
        /// failure.
        /// </summary>
        private void AppBarButtonShare_Click(object sender, RoutedEventArgs e) {
            try {
                UpdateOverlayButtons(sender);
            } catch (Exception ex) {
                App.DisplayMessage(ex, "AppBarButtonShare_Click");
            }
        }

  





        /// <summary>
        /// Switches the editor into the voice recorder. HideAll runs first, then the play button
        /// and the OK button are hidden, so Cancel is the only app button left.
        /// </summary>
        private void ShowVoiceRecorderPanel() {
            try {
                HideAll();
                ButtonPlayPause.Visibility = Visibility.Collapsed;
                ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);
                AppBarButtonOk.Visibility = Visibility.Collapsed;
                // Records the voice note as the current tool, so later toolbar and app-bar
                // handling knows which panel is open.
                currentToolboxItem = ToolBarItemEnum._Voice_Note;
                TextBlockPageTitle.Text = "MP3 VOICE RECORDER";
                Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
                // The slider's transition and external bar states are set before the editor state
                // changes to VoiceRecorderState.
                Windows.UI.Xaml.VisualStateManager.GoToState(SliderRuler, GUISliderTransitionStates.SliderNotInTransition.ToString(), true);
                Windows.UI.Xaml.VisualStateManager.GoToState(SliderRuler, GUISliderBarStates.ExternalBarHidden.ToString(), false);
                Windows.UI.Xaml.VisualStateManager.GoToState(this, GUIEditorStates.VoiceRecorderState.ToString(), true);

                // Resets the display to a fresh, idle recorder: a zero duration, only the start
                // button visible, and the recording storyboard stopped.
                TextBlockVoiceRecordDuration.Text = Utils.FormatTime(TimeSpan.Zero, true);
                ButtonStartRecording.Visibility = Visibility.Visible;
                ButtonStopRecording.Visibility = Visibility.Collapsed;
                SBRecording.Stop();
                // Mutes the movie player while the recorder panel is open.
                mediaPlayer.IsMuted = true;
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ToolBarClipAddNew_Tapped");
            }
        }




        /// <summary>
        /// A preview element is recognised as the first MediaElement child of the recorder panel,
        /// so there is at most one preview at a time.
        /// </summary>
        private async void ButtonPlayPausePreviewVoiceRecord_Tapped(object sender, TappedRoutedEventArgs e) {
            try {
                // Plays the last voice recording in an element of its own, so the movie player
                // stays as the recorder left it; a tap during the preview stops it.
                var preview = VoiceRecorderPanel.Children.OfType<MediaElement>().FirstOrDefault();
                if (preview != null) {
                    preview.Stop();
                    VoiceRecorderPanel.Children.Remove(preview);
                    return;
                }
                // Nothing plays while recording, before any recording exists, or without a
                // microphone object.
                if (mic == null || mic.IsRecording || String.IsNullOrEmpty(mic.LastRecordingFileName))
                    return;
                var file = await movieMaker.TemporaryFolder.GetFileAsync(mic.LastRecordingFileName);
                preview = new MediaElement() { AutoPlay = true };
                // The element removes itself when playback ends, so the next tap starts a new
                // preview rather than stopping an old one.
                preview.MediaEnded += (s, a) => VoiceRecorderPanel.Children.Remove(preview);
                VoiceRecorderPanel.Children.Add(preview);
                // The element is added to the panel before its source is set, so it is in the
                // visual tree when AutoPlay starts playback.
                preview.SetSource(await file.OpenReadAsync(), file.ContentType);
            } catch (Exception ex) {
                App.DisplayMessage(ex, "ButtonPlayPausePreviewVoiceRecord_Tapped");
            }
        }


        /// <summary>
        /// Toggles between silence and full volume; the level set before muting is not kept.
        /// </summary>
        private void IconMute_Click(object sender, RoutedEventArgs e) {
            try {
                if (SliderVolume.Value > 0.0)
                    SliderVolume.Value = 0.0;
                else
                    SliderVolume.Value = SliderVolume.Maximum;
            } catch (Exception ex) {
                App.DisplayMessage(ex, "IconMute_Click");
            }
        }

        private void Storyboard_Completed(object sender, object e) {
        }


        /// <summary>
        /// Marks that the next colour tap applies to the title background, and hides the command
        /// bar while the colour flyout is open.
        /// </summary>
        private void ButtonTitleBackground_Tapped(object sender, TappedRoutedEventArgs e) {
            titleColorPickerSelected = AddTitleColorPickerType.Background;
            commandBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Tapping the background swatch opens the background colour flyout over the page, with the
        /// same target and command-bar handling as the button.
        /// </summary>
        private void bgTitle_Tapped(object sender, TappedRoutedEventArgs e) {
            titleColorPickerSelected = AddTitleColorPickerType.Background;
            ButtonTitleBackground.Flyout.ShowAt(this);
            commandBar.Visibility = Visibility.Collapsed;
        }

        private void ButtonTitleForegroundColor_Tapped(object sender, TappedRoutedEventArgs e) {
            titleColorPickerSelected = AddTitleColorPickerType.Foreground;
            commandBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Applies the tapped rectangle's Fill brush to the title background or text, depending on
        /// which colour button was used last. Both flyouts are then closed and the command bar is
        /// shown again.
        /// </summary>
        private void ColorPicker_Tapped(object sender, TappedRoutedEventArgs e) {
            Rectangle r = (Rectangle)sender;
            if (titleColorPickerSelected ==AddTitleColorPickerType.Background)
                Title.BackgroundColor = r.Fill;
            else
                Title.Foreground = r.Fill;
            ButtonTitleBackground.Flyout.Hide();
            ButtonTitleForeground.Flyout.Hide();
            commandBar.Visibility = Visibility.Visible;
        }


    }
}
