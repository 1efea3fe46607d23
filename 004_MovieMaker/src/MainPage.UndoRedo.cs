/*
 * Handles the Instagram upload checks, saving a project through the save picker, the undo and redo
 * buttons, and voice recording over the movie, all on the page's shared movieMaker. Undo and redo
 * share the lastMoviePositionChange timestamp as a one-second tap guard, and their button
 * opacities are recomputed from CurrentUndoLevel and MaxUndoLevel after each change. Saving only
 * collects a name and launches the picker, and the chosen file comes back later through the page's
 * save-picker continuation. Recording starts playback after the microphone starts, and stopping
 * hands the result to the accept handler.
 */
using MovieMaker.Microphone;
using Lumia.Imaging;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using System.Net.NetworkInformation;

namespace MovieMaker
{
    /// <summary>
    /// Pagina principale dell'applicazione
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Returns true only when there is at least one clip, the duration is between 3 and 15.1
        /// seconds, the network is up and the user picks OK to use the current frame as cover. Any
        /// failed check shows a message and returns false, and choosing "Change" also returns
        /// false.
        /// </summary>
        public async Task<bool> PrepareUploadToInstagram()
        {
            bool b = false;

            try
            {

                if (movieMaker.Clips.Count == 0)
                {

                    await App.DisplayMessage("A Movie must contains almost one track, please tap the '+ add media' button to add a video or an image track.", "", "ok");

                    return false;

                }

                if (movieMaker.Duration < TimeSpan.FromSeconds(3))
                {

                    await App.DisplayMessage("Min video length for Instagram is 3 seconds, just add a title, an image or a new video (max length is 15 sec.).", "", "ok");

                    return false;
                }

                // The 0.1 second margin lets a clip of 15.05 seconds pass, while one of 15.2
                // seconds is rejected.
                if (movieMaker.Duration.TotalSeconds > 15.1)
                {

                    await App.DisplayMessage("Max video length for Instagram is 15 seconds, please trim or crop your video.\r\n\r\nTip: click the 'tools' appbar icon, the select the 'all clips' merge icon for an easier selection.", "", "ok");

                    // Clears any overlay so the user can reach the trimming tools straight after
                    // the message.
                    VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), false);

                    return false;

                }

                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    await App.DisplayMessage("Please check your internet connection and retry.", "", "ok");

                    return false;
                }

                var result = await App.OkCancelDialog("Use current frame as the cover of the video?\r\nIf not, click 'change' then move the cursor timeline to the desired frame.", "Instagram Upload", "OK", "Change", false);

                b = (result == Windows.UI.Xaml.Controls.ContentDialogResult.Primary);
            }

            catch (TaskCanceledException)
            {
                // A cancelled dialog or task ends quietly with false and shows no error.
                return false;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "PrepareUploadToInstagram");

                return false;
            }
            finally
            {

                // Runs on every exit, including the early returns for failed checks, so the
                // progress UI is always reset.
                HideProgressAndEnableAll(true);
            }

            return b;

        }

        /// <summary>
        /// save a project to the .mm format
        /// </summary>
        public async Task SaveProject()
        {
            try
            {

                // The default name is built from the month, day, hour and minute, so two saves in
                // the same minute suggest the same name.
                string defaultName = "Project_" + DateTime.Now.ToString("MMddHHmm") + ".mm";

                // Dims and blocks the player while the name prompt is open, and the finally block
                // restores both on every path.
                PanelMovieplayer.Opacity = 0.3;

                PanelMovieplayer.IsHitTestVisible = false;

                string s;

                s = await App.InputBox("Save project as: ", defaultName, InputScopeNameValue.AlphanumericFullWidth);

                defaultName = s;

                // An empty or cancelled name aborts the save without opening the picker.
                if (String.IsNullOrEmpty(defaultName))
                {
                    PanelMovieplayer.Opacity = 1;

                    PanelMovieplayer.IsHitTestVisible = true;

                    return;
                }
                else
                {
                    // The check is case-sensitive, so "clip" becomes "clip.mm", "clip.mm" is
                    // unchanged and "clip.MM" becomes "clip.MM.mm".
                    if (!defaultName.EndsWith(".mm"))
                        defaultName += ".mm";

                    PanelMovieplayer.Opacity = 1;

                    AppBarButtonSave.IsHitTestVisible = true;

                    savePicker.SuggestedFileName = defaultName;

                    // Specify the initial location

                    savePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;

                    // Dropdown of file types the user can save the file as

                    savePicker.DefaultFileExtension = ".mm";

                    // savePicker is reused across saves, so clearing it first keeps exactly one
                    // file type choice each time.
                    savePicker.FileTypeChoices.Clear();

                    savePicker.FileTypeChoices.Add("Movie Maker Project", new List<string>()
                    {
                        ".mm"
                    });

                    savePicker.CommitButtonText = "Save Project";

                    // Show the file picker to allow the user to select the output file
                    savePicker.PickSaveFileAndContinue();
                }
            }

            catch (Exception exc)
            {
                PanelMovieplayer.Opacity = 1;

                PanelMovieplayer.IsHitTestVisible = true;

                App.DisplayMessage(exc, "SaveProject");
            }
            finally
            {
                PanelMovieplayer.Opacity = 1;

                PanelMovieplayer.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Adds an element to the undo stack
        /// </summary>
        private async Task AddUndo()
        {
            try
            {
                // Stores a snapshot at level 0 before the buttons are updated from the new level.
                await movieMaker.AddUndo(0);

                // Opacity is only a visual cue: at level 1 or below the button looks disabled, but
                // the click handler refuses only at level 0.
                ButtonUndo.Opacity = movieMaker.CurrentUndoLevel <= 1 ? 0.3 : 1;

                // Redo always looks disabled after a new snapshot.
                ButtonRedo.Opacity = 0.3;

                //reset the encode status
                App.LastEncodedMoviePath = String.Empty;

                AppBarCleanTemp.IsEnabled = true;

            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "AddUndo");
            }
        }

        private async void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // A second tap within 1000 ms, for example 400 ms later, is ignored. Ignored taps
                // do not refresh the timestamp, so the window counts from the last accepted tap.
                if ((DateTime.Now.Subtract(lastMoviePositionChange)).TotalMilliseconds < 1000d)
                    return;

                lastMoviePositionChange = DateTime.Now;

                // Level 0 means there is nothing to undo, so the method only dims the button.
                if (movieMaker.CurrentUndoLevel == 0)
                {
                    ButtonUndo.Opacity = 0.3;

                    return;
                }

                await movieMaker.Undo(false);

                ButtonUndo.Opacity = movieMaker.CurrentUndoLevel <= 1 ? 0.3 : 1;

                // Redo looks enabled whenever the level is below MaxUndoLevel, for example level 2
                // of 4.
                ButtonRedo.Opacity = movieMaker.CurrentUndoLevel >= movieMaker.MaxUndoLevel ? 0.3 : 1;
            }

            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ButtonUndo_Click");
            }
        }

        private async void ButtonRedo_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Uses the same one-second guard and timestamp as undo, so a quick undo followed
                // by redo drops the redo.
                if ((DateTime.Now.Subtract(lastMoviePositionChange)).TotalMilliseconds < 1000d)
                    return;

                lastMoviePositionChange = DateTime.Now;

                // At the top level there is nothing to redo, so the method only dims the button.
                if (movieMaker.CurrentUndoLevel == movieMaker.MaxUndoLevel)
                {
                    ButtonRedo.Opacity = 0.3;

                    return;
                }

                await movieMaker.Redo();

                ButtonUndo.Opacity = movieMaker.CurrentUndoLevel <= 1 ? 0.3 : 1;

                ButtonRedo.Opacity = movieMaker.CurrentUndoLevel >= movieMaker.MaxUndoLevel ? 0.3 : 1;

            }

            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ButtonRedo_Click");
            }
        }

        //record the users voice
        private async void ButtonStartRecording_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {

                // Recording is refused on an empty movie or in its last 100 ms. For example, with
                // a 10 second movie a position of 9.95 seconds is rejected.
                if (movieMaker.IsEmpty || mediaPlayer.Position > mediaPlayer.NaturalDuration - TimeSpan.FromMilliseconds(100d))
                {
                    await App.DisplayMessage("Please move the recording start postion before the movie end.", "", "ok");

                    return;
                }

                // The recorder is created once and reused, so the duration handler is attached
                // only once and ticks are not doubled.
                if (mic == null)
                {
                    mic = new AudioRecorder();

                    mic.DurationChange += VoiceRecordTimer_Tick;
                }

                TextBlockVoiceRecordDuration.Text = Utils.FormatTime(TimeSpan.Zero, true);

                ButtonStartRecording.Visibility = Visibility.Collapsed;

                ButtonStopRecording.Visibility = Visibility.Visible;

                SBRecording.Begin();

                // The composition position is captured before recording starts, so the voice track
                // can be placed where recording began.
                voiceRecorderStartInComposition = App.currentPosition;

                await mic.StartRecord(false);

                // Playback begins only after the recorder has started, keeping the voice in step
                // with the movie.
                PlayMedia();

                noChangeFlag = false;

            }                           

            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ButtonStartRecording_Tapped");
            }
        }

        private async void ButtonStopRecording_Tapped(object sender, RoutedEventArgs e)
        {
            try
            {

                ButtonStartRecording.Visibility = Visibility.Visible;

                ButtonStopRecording.Visibility = Visibility.Collapsed;

                SBRecording.Stop();

                // The null check covers a stop tap when no recorder was ever created.
                if(mic != null)
                    await mic.StopRecord();

                // Passes null event arguments, so the accept handler must not rely on them.
                AppBarButtonAccept_Click(sender, null);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ButtonStopRecording_Tapped");
            }
        }

    }
}
