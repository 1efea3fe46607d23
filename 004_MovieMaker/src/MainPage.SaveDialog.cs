/*
 * Part of MainPage that handles three things. It shows a save dialog for an audio track, built in
 * code, and hands the user's choices back through page fields. It prepares the title editor with
 * reset defaults and the current image as its background. It reacts to playback failures by
 * reporting the error and restoring the toolbars or the startup panel. It then either resets the
 * stream source or, when failures come within a second of each other, tries one undo and warns the
 * user.
 */
using MovieMaker.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Devices;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Media.SpeechSynthesis;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.System.Profile;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Graphics.Printing;
using Windows.Media.Transcoding;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Storage.FileProperties;
using Windows.UI.ViewManagement;
using Windows.System.Display;
using Windows.System.UserProfile;
using Windows.UI.Xaml.Input;

namespace MovieMaker
{
    public sealed partial class MainPage
    {
        /// <summary>
        /// Builds and awaits a save dialog for an audio track; results come back through fields,
        /// not a return value: selectedFileName, selectedEncodingQuality and
        /// selectedTrimmingPreferences are set only on ok, and filePickerStops is set to true on
        /// any other close.
        /// </summary>
        private async Task OkCancelFileDialog(string proposedFileName, bool hideBrowse = false)
        {
            try
            {
                var dialog = new ContentDialog();

                StackPanel outerStackPanel = new StackPanel { Orientation = Orientation.Vertical };

                var textBlock = new TextBlock { FontSize = 20, Margin = new Thickness(10d), Text = $"Save audio track as" };
                outerStackPanel.Children.Add(textBlock);

                TextBox txtFileName = new TextBox();
                txtFileName.Text = proposedFileName;
                txtFileName.Margin = new Thickness(10d);
                outerStackPanel.Children.Add(txtFileName);

                // The box starts checked only when the stored "chkDefaultAudioMediaPath" setting
                // equals "1", and "1" is the fallback when nothing is stored.
                CheckBox chkDefaultMediaPath = new CheckBox()
                {
                    IsChecked = Utils.GetSettings("chkDefaultAudioMediaPath", "1", false) == "1",
                    Margin = new Thickness(10),
                    Content = "Create destFile in Music folder"
                };
                chkDefaultMediaPath.Click += (sender, args) =>
                {
                };
                // Hiding the box does not change IsChecked, and the Closed handler still reads it,
                // so the saved setting can still trigger the message.
                if (hideBrowse) chkDefaultMediaPath.Visibility = Visibility.Collapsed;
                outerStackPanel.Children.Add(chkDefaultMediaPath);

                ComboBox cmbAudioEncodingQuality = new ComboBox();
                cmbAudioEncodingQuality.Margin = new Thickness(10);
                // Every AudioEncodingQuality value is listed in declaration order, and index 0
                // preselects the first, so SelectedItem holds an enum value from the start.
                cmbAudioEncodingQuality.ItemsSource = Enum.GetValues(typeof(AudioEncodingQuality)).Cast<AudioEncodingQuality>();
                cmbAudioEncodingQuality.SelectedIndex = 0;
                outerStackPanel.Children.Add(cmbAudioEncodingQuality);

                ComboBox cmbTrimmingPreferences = new ComboBox();
                cmbTrimmingPreferences.Margin = new Thickness(10);
                // OrderByDescending sorts by the enum's underlying value, so the value with the
                // highest number is listed first and preselected.
                cmbTrimmingPreferences.ItemsSource = Enum.GetValues(typeof(MediaTrimmingPreference)).Cast<MediaTrimmingPreference>().OrderByDescending(x=>x);
                cmbTrimmingPreferences.SelectedIndex = 0;
                outerStackPanel.Children.Add(cmbTrimmingPreferences);

                // Both button closures and the Closed handler capture this flag, which separates
                // an ok close from cancel or any other way of dismissing the dialog.
                bool buttonOkClicked = false;

                StackPanel okCancelPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 30, 0, 0)
                };

                Button okButton = new Button
                {
                    Content = "ok",
                    Margin = new Thickness(10d)
                };
                okButton.Click += (o, eventArgs) =>
                {
                    buttonOkClicked = true;
                    // The edited name goes to the Closed handler and, through selectedFileName,
                    // to the caller.
                    selectedFileName = proposedFileName = txtFileName.Text;
                    // The cast is valid because ItemsSource holds the boxed enum values
                    // themselves.
                    selectedEncodingQuality = (AudioEncodingQuality)cmbAudioEncodingQuality.SelectedItem;
                    selectedTrimmingPreferences = (MediaTrimmingPreference)cmbTrimmingPreferences.SelectedItem;
                    // Hiding the dialog raises Closed and then lets ShowAsync complete, so the
                    // fields are set before the caller resumes.
                    dialog.Hide();
                };
                okCancelPanel.Children.Add(okButton);

                Button cancelButton = new Button
                {
                    Content = "Cancel",
                    Margin = new Thickness(10d)
                };
                cancelButton.Click += (o, eventArgs) =>
                {
                    dialog.Hide();
                };
                okCancelPanel.Children.Add(cancelButton);

                outerStackPanel.Children.Add(okCancelPanel);

                // Closed runs on every close path, so filePickerStops is set for cancel and for
                // any dismissal other than ok. On ok, proposedFileName already holds the edited
                // text. Otherwise it still holds the name that was passed in.
                dialog.Closed += (sender, args) =>
                {
                    if (!buttonOkClicked) { filePickerStops = true; }
                    // The message is queued on the UI thread and not awaited, so the Closed
                    // handler returns without waiting for it.
                    if (chkDefaultMediaPath.IsChecked == true && proposedFileName.Contains($"{App.appName}"))
                        Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () => { await App.DisplayMessage($"File will be saved on Music Library", ""); });
                };

                dialog.Content = outerStackPanel;
                // Execution resumes here only after the dialog closes, and by then the result
                // fields reflect the user's choice.
                await dialog.ShowAsync();
            }
            catch (Exception ex)
            {
                // Errors are shown rather than rethrown, so the caller continues and reads the
                // fields as they were left.
                App.DisplayMessage(ex, "OkCancelDialog");
            }
        }

        // Add Title Dialog Event
        private async void ButtonAddTitle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                currentToolboxItem = ToolBarItemEnum._Add_Title;

                currentToolboxItem = ToolBarItemEnum._Add_Title;
                HideAll();
                ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);

                // Title is reset before its FontSize and FontFamily are read, so the editor
                // controls show the default values.
                Title.Reset();

                TextBoxTitleText.Text = "Title";
                SliderTitleDuration.Value = 4;
                SliderFontSize.Value = Title.FontSize;
                txtTitleText.FontFamily = Title.FontFamily;
                ButtonFontFamilyPicker.FontFamily = Title.FontFamily;
                ButtonFontFamilyPicker.Content = "Segoe UI";

                // The conversion is awaited before the background thumbnail and its remove button
                // are made visible.
                Title.BackgroundImage = await currentImageFile.ToImageSource();
                ImageTemp.Source = Title.BackgroundImage;
                bgTitleThumb.Visibility = Visibility.Visible;
                ButtonTitleRemoveImageBg.Visibility = Visibility.Visible;
                // The state name comes from the enum's ToString, so the enum member name must
                // match a visual state defined on the page.
                VisualStateManager.GoToState(this, GUIEditorStates.TitleState.ToString(), true);
                noChangeFlag = false;

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPrevBlock_Click");
            }
        }

        #region Handling Movieplayer state

        private async void Media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                // The error is turned into an HRESULT-based message and wrapped in a new Exception
                // so it goes through the usual error display.
                var exceptionMessage = GetHresultFromErrorMessage(e);
                var exception = new Exception(exceptionMessage);
                App.DisplayMessage(exception, "Media_MediaFailed");

                // With no clips there is nothing to play, so the page falls back to the startup
                // panel. Otherwise the default toolbars come back.
                if (movieMaker.Clips.Count == 0)
                {
                    HideAll();
                    PanelStartup.Visibility = Visibility.Collapsed;
                    PanelMovieplayer.Visibility = Visibility.Collapsed;
                    PanelStartup.Visibility = Visibility.Visible;
                }
                else
                    ShowDefaultToolbars(true, false);

                // last_MediaFailed moves only on the reset branch. Example: failures 3 seconds
                // apart each reset the stream. A second failure 0.4 seconds after a reset takes
                // the undo branch without moving the timestamp, so later rapid failures are still
                // measured from that reset.
                var secondsFromLastMediaFailed = (DateTime.Now - last_MediaFailed).TotalSeconds;
                if (secondsFromLastMediaFailed > 1)
                {
                    last_MediaFailed = DateTime.Now;
                    movieMaker.ResetStreamSource();
                }
                else
                {

                    // The undo runs only while recoveryUndoDone is false, and this block sets it
                    // to true first, so repeated rapid failures do not keep undoing.
                    if (!recoveryUndoDone)
                    {
                        recoveryUndoDone = true;
                        // Undo is called on App.movieMaker with true, not on the page's movieMaker
                        // field.
                        await App.movieMaker.Undo(true);
                    }
                    // The warning is awaited and appears on every rapid failure, even when the
                    // undo has already been used.
                    await App.DisplayMessage("Something went wrong, if the problem persists please try to close and restart the app.", "", "ok");
                }

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "Media_MediaFailed");
            }
        }


        #endregion
    }
}
